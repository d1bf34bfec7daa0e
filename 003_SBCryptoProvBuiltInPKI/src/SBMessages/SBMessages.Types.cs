using System.Collections;

namespace SBMessages
{
	public enum TSBMessageSignatureType
	{
		mstPublicKey,
		mstMAC
	}

	/// <summary>CertIDs holds the identifiers of the certificates the message names.</summary>
	public delegate void TSBCertIDsEvent(object Sender, ArrayList CertIDs);
}

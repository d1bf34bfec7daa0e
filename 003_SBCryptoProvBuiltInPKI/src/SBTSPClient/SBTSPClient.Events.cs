using System.IO;

namespace SBTSPClient
{
	/// <summary>Sends the request and fills the response; Success tells whether that was done.</summary>
	public delegate void TSBTimestampNeededEvent(object Sender, MemoryStream RequestStream, MemoryStream ReplyStream, ref bool Success);

	public delegate void TSBTSPErrorEvent(object Sender, int ResultCode);

	public delegate void TSBTSPBeforeSignEvent(object Sender, SBMessages.TElMessageSigner Signer);

	public delegate void TSBCertificateValidationEvent(object Sender, SBX509.TElX509Certificate Certificate, SBCustomCertStorage.TElCustomCertStorage AdditionalCertificates, ref SBX509.TSBCertificateValidity Validity, ref int Reason, ref bool DoContinue);
}

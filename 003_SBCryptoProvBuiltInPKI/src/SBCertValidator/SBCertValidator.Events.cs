/*
 * Delegate types for the certificate validator's callbacks. All of them pass the sender and the
 * certificate concerned, and most also pass its CA certificate. Parameters passed by ref are
 * values a handler can set or replace for the caller to read back. Other parameters only report to
 * the handler what was retrieved, used or failed.
 */
using SBX509;

namespace SBCertValidator
{
	/// <summary>
	/// The ref Retriever lets a handler hand back a different certificate retriever for Location.
	/// NameType gives the kind of general name Location was taken from.
	/// </summary>
	public delegate void TSBBeforeCertificateRetrieverUseEvent(object Sender, TElX509Certificate Certificate, SBX509Ext.TSBGeneralName NameType, string Location, ref SBCertRetriever.TElCustomCertificateRetriever Retriever);

	/// <summary>
	/// Same pattern as the certificate case, with a CRL retriever and the CA certificate added.
	/// </summary>
	public delegate void TSBBeforeCRLRetrieverUseEvent(object Sender, TElX509Certificate Certificate, TElX509Certificate CACertificate, SBX509Ext.TSBGeneralName NameType, string Location, ref SBCRLStorage.TElCustomCRLRetriever Retriever);

	public delegate void TSBBeforeOCSPClientUseEvent(object Sender, TElX509Certificate Certificate, TElX509Certificate CACertificate, string OCSPLocation, ref SBOCSPClient.TElOCSPClient OCSPClient);

	public delegate void TSBBeforeCertificateValidationEvent(object Sender, TElX509Certificate Certificate);

	/// <summary>
	/// Validity, Reason and DoContinue are all passed by ref, so a handler can change any of the
	/// three for the caller to read back.
	/// </summary>
	public delegate void TSBAfterCertificateValidationEvent(object Sender, TElX509Certificate Certificate, TElX509Certificate CACertificate, ref TSBCertificateValidity Validity, ref int Reason, ref bool DoContinue);

	/// <summary>
	/// CACertificate is ref; a handler may set it or leave it as passed in.
	/// </summary>
	public delegate void TSBCACertificateNeededEvent(object Sender, TElX509Certificate Certificate, ref TElX509Certificate CACertificate);

	/// <summary>
	/// The ref CRLs lets a handler supply a CRL storage for this certificate and CA pair.
	/// </summary>
	public delegate void TSBCRLNeededEvent(object Sender, TElX509Certificate Certificate, TElX509Certificate CACertificate, ref SBCRLStorage.TElCustomCRLStorage CRLs);

	public delegate void TSBCACertificateRetrievedEvent(object Sender, TElX509Certificate Certificate, SBX509Ext.TSBGeneralName NameType, string Location, TElX509Certificate CACertificate);

	public delegate void TSBCRLRetrievedEvent(object Sender, TElX509Certificate Certificate, TElX509Certificate CACertificate, SBX509Ext.TSBGeneralName NameType, string Location, SBCRL.TElCertificateRevocationList CRL);

	public delegate void TSBAfterCRLUseEvent(object Sender, TElX509Certificate Certificate, TElX509Certificate CACertificate, SBCRL.TElCertificateRevocationList CRL);

	public delegate void TSBAfterOCSPResponseUseEvent(object Sender, TElX509Certificate Certificate, TElX509Certificate CACertificate, SBOCSPClient.TElOCSPResponse Response);

	/// <summary>
	/// Unlike the retrieval events, the two error events carry no CA certificate. They carry only
	/// the location, the retriever or client involved, and an integer code.
	/// </summary>
	public delegate void TSBCertificateValidatorCRLErrorEvent(object Sender, TElX509Certificate Certificate, string Location, SBCRLStorage.TElCustomCRLRetriever Retriever, int ErrorCode);

	public delegate void TSBCertificateValidatorOCSPErrorEvent(object Sender, TElX509Certificate Certificate, string Location, SBOCSPClient.TElOCSPClient OCSPClient, int ErrorCode);

	/// <summary>
	/// SignerValid is ref, so a handler can give its own verdict on SignerCertificate for this
	/// response.
	/// </summary>
	public delegate void TSBOCSPResponseSignerValidEvent(object Sender, TElX509Certificate Certificate, TElX509Certificate CACertificate, SBOCSPClient.TElOCSPResponse Response, TElX509Certificate SignerCertificate, ref bool SignerValid);
}

/*
 * The certificate status a single OCSP response reports; csUnknown until loaded.
 */
namespace SBOCSPClient
{
	public enum TSBCertificateStatus
	{
		csGood,
		csRevoked,
		csUnknown
	}
}

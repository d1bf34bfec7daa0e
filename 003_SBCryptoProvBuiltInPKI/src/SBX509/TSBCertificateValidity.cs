/*
 * Result codes that a certificate validity check can report.
 */
namespace SBX509
{
	public enum TSBCertificateValidity
	{
		cvOk,
		cvSelfSigned,
		cvInvalid,
		cvStorageError,
		cvChainUnvalidated,
		cvNotValidated
	}
}

/*
 * Three options naming how CRL and OCSP revocation checks are combined.
 */
namespace SBCertValidator
{
	public enum TSBX509RevocationCheckPreference
	{
		rcpCheckBoth,
		rcpCheckOCSPFirst,
		rcpCheckCRLFirst
	}
}

/*
 * Content types of a PKCS#7 message, and the two ways a signer identifies its certificate's
 * issuer.
 */
namespace SBPKCS7
{
	public enum TSBPKCS7ContentType
	{
		ctData,
		ctSignedData,
		ctEnvelopedData,
		ctSignedAndEnvelopedData,
		ctDigestedData,
		ctEncryptedData,
		ctAuthenticatedData,
		ctCompressedData,
		ctTimestampedData,
		cctTimestampedData,
		ctUnknown
	}

	public enum TSBPKCS7IssuerType
	{
		itIssuerAndSerialNumber,
		itSubjectKeyIdentifier
	}
}

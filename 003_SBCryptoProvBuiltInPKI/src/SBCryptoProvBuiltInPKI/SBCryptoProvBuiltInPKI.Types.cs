/*
 * Enumerations of the public-key operations and RSA crypto types the built-in provider
 * distinguishes.
 */
namespace SBCryptoProvBuiltInPKI
{
	public enum TSBBuiltInPublicKeyOperation
	{
		pkoEncrypt,
		pkoDecrypt,
		pkoSign,
		pkoSignDetached,
		pkoVerify,
		pkoVerifyDetached,
		pkoKeyExchange
	}

	public enum TSBBuiltInRSAPublicKeyCryptoType
	{
		rsapktPKCS1,
		rsapktOAEP,
		rsapktPSS,
		rsapktSSL3
	}
}

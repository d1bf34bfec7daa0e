/*
 * Enumerations shared by the public-key classes: the operation a context runs, the outcome of a
 * verification, the RSA scheme and key format, the data encoding and key store format. A delegate
 * gives the callback signature for a finished asynchronous operation.
 */
namespace SBPublicKeyCrypto
{
	/// <summary>The kpo* names are the same operations as the pko* ones.</summary>
	public enum TSBPublicKeyOperation
	{
		pkoEncrypt,
		pkoDecrypt,
		pkoSign,
		pkoSignDetached,
		pkoVerify,
		pkoVerifyDetached,
		kpoEncrypt = pkoEncrypt,
		kpoDecrypt = pkoDecrypt,
		kpoSign = pkoSign,
		kpoSignDetached = pkoSignDetached,
		kpoVerify = pkoVerify,
		kpoVerifyDetached = pkoVerifyDetached
	}

	public enum TSBPublicKeyVerificationResult
	{
		pkvrSuccess,
		pkvrInvalidSignature,
		pkvrKeyNotFound,
		pkvrFailure
	}

	public enum TSBRSAPublicKeyCryptoType
	{
		rsapktPKCS1,
		rsapktOAEP,
		rsapktPSS
	}

	public enum TSBRSAKeyFormat
	{
		rkfPKCS1,
		rkfPSS
	}

	public enum TSBPublicKeyCryptoEncoding
	{
		pkeBinary
	}

	public enum TSBKeyStoreFormat
	{
		ksfRaw
	}

	public delegate void TSBAsyncOperationFinishedEvent(object Sender, bool Success);
}

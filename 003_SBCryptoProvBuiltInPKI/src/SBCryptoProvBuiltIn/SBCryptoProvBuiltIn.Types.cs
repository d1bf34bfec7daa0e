namespace SBCryptoProvBuiltIn
{
	public enum TSBBuiltInCryptoContextType
	{
		cctUndefined,
		cctSymCrypto,
		cctSymmetric,
		cctHash,
		cctPublicKey,
		cctPKICrypto
	}

	public enum TSBBuiltInCryptoContextOperation
	{
		ccoUndefined,
		ccoEncrypt,
		ccoDecrypt,
		ccoSign,
		ccoSignDetached,
		ccoVerify,
		ccoVerifyDetached,
		ccoHash
	}
}

namespace SBCryptoProvBuiltIn
{
	/// <summary>
	/// What a built-in context runs. The context names its kinds cctSymCrypto and cctPKICrypto,
	/// the provider cctSymmetric and cctPublicKey: the same two kinds.
	/// </summary>
	public enum TSBBuiltInCryptoContextType
	{
		cctUndefined,
		cctSymCrypto,
		cctHash,
		cctPKICrypto,
		cctSymmetric = cctSymCrypto,
		cctPublicKey = cctPKICrypto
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

namespace SBCryptoProvBuiltInSym
{
	/// <summary>
	/// The first seven members keep the order of SBSymmetricCrypto.TSBSymmetricCryptoMode. The
	/// cipher names its CFB mode cmCFB, the provider and the GOST cipher cmCFB8: one mode, CFB
	/// with whole-block feedback.
	/// </summary>
	public enum TSBBuiltInSymmetricCryptoMode
	{
		cmDefault,
		cmECB,
		cmCBC,
		cmCTR,
		cmCFB8,
		cmGCM,
		cmCCM,
		cmCFB = cmCFB8
	}

	public enum TSBBuiltInSymmetricCipherPadding
	{
		cpNone,
		cpPKCS5
	}

	public enum TSBBuiltInSymmetricCryptoOperation
	{
		coNone,
		coEncryption,
		coDecryption
	}

	/// <summary>Processes Size bytes of Buffer from InIndex into OutBuffer from OutIndex.</summary>
	public delegate void TSBSymmetricCryptoProcessingFunction(byte[] Buffer, int InIndex, ref byte[] OutBuffer, int OutIndex, int Size);
}

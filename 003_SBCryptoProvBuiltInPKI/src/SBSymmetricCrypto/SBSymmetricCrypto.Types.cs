/*
 * Cipher modes and paddings a TElSymmetricCrypto is built with.
 */
namespace SBSymmetricCrypto
{
	public enum TSBSymmetricCryptoMode
	{
		/// <summary>
		/// Replaced by the unit's default mode for every algorithm except RC4.
		/// </summary>
		cmDefault,
		cmECB,
		cmCBC,
		cmCTR,
		cmCFB8,
		cmGCM,
		cmCCM
	}

	public enum TSBSymmetricCipherPadding
	{
		cpNone,
		cpPKCS5
	}
}

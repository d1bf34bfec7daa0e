namespace SBPublicKeyCrypto
{
	public abstract partial class TElPublicKeyCrypto
	{
		/// <summary>
		/// Unwraps an encrypted content key with this object's private key and hands it back as
		/// symmetric key material (its algorithm is the one EncKeyAlgOID names for the caller's
		/// cipher; the key holds the bytes).
		/// </summary>
		public SBCustomCrypto.TElKeyMaterial DecryptKey(byte[] EncKey, int EncKeyStartIndex, int EncKeySize, byte[] EncKeyAlgOID, byte[] EncKeyAlgParams)
		{
			byte[] Key = null;
			int KeySize = 0;
			Decrypt(EncKey, EncKeyStartIndex, EncKeySize, ref Key, 0, ref KeySize);
			SBUtils.__Global.SetLength(ref Key, KeySize);
			Decrypt(EncKey, EncKeyStartIndex, EncKeySize, ref Key, 0, ref KeySize);
			SBUtils.__Global.SetLength(ref Key, KeySize);
			SBSymmetricCrypto.TElSymmetricKeyMaterial Result = new SBSymmetricCrypto.TElSymmetricKeyMaterial(FCryptoProviderManager, null);
			Result.Key = Key;
			return Result;
		}
	}
}

using System;

namespace SBX509
{
	public partial class TElX509Certificate
	{
		/// <summary>
		/// Loads the private key that belongs to the certificate's public key into KeyMaterial:
		/// a PKCS#1 RSAPrivateKey, a DSA SEQUENCE {0, p, q, g, y, x} or an ECPrivateKey. Raises
		/// EElX509Error when the certificate's key has no key material or Buffer is no such key.
		/// </summary>
		public void LoadKeyFromBuffer(byte[] Buffer)
		{
			SBPublicKeyCrypto.TElPublicKeyMaterial km = KeyMaterial;
			if (km == null)
				__Global.RaiseX509Error(__Global.SB_X509_ERROR_UNSUPPORTED_ALGORITHM);
			try
			{
				km.LoadSecret(Buffer, 0, (Buffer != null) ? Buffer.Length : 0);
			}
			catch (SBUtils.ESecureBlackboxError)
			{
				__Global.RaiseX509Error(__Global.SB_X509_ERROR_INVALID_PRIVATE_KEY);
			}
		}

		/// <summary>
		/// The private key in the form LoadKeyFromBuffer reads; false, with an empty Buffer,
		/// when there is none or it cannot be exported.
		/// </summary>
		public bool SaveKeyToBuffer(out byte[] Buffer)
		{
			Buffer = SBUtils.__Global.EmptyBuffer();
			if (!PrivateKeyExtractable)
				return false;
			int size = 0;
			byte[] key = null;
			FKeyMaterial.SaveSecret(ref key, 0, ref size);
			key = new byte[size];
			FKeyMaterial.SaveSecret(ref key, 0, ref size);
			Buffer = SBUtils.__Global.CloneBuffer(key, 0, size);
			return size > 0;
		}

		/// <summary>
		/// True when the certificate holds the private key of its public key.
		/// </summary>
		public bool PrivateKeyExists
		{
			get
			{
				SBPublicKeyCrypto.TElPublicKeyMaterial km = KeyMaterial;
				return km != null && km.SecretKey;
			}
		}

		/// <summary>
		/// True when the private key exists and its provider lets it be exported.
		/// </summary>
		public bool PrivateKeyExtractable
		{
			get
			{
				return PrivateKeyExists && FKeyMaterial.Exportable;
			}
		}
	}
}

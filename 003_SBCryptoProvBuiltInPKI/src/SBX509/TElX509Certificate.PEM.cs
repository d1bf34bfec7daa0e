using System;

namespace SBX509
{
	public partial class TElX509Certificate
	{
		/// <summary>
		/// Reads a PEM certificate through the library's SBPEM; the result is a
		/// PEM_DECODE_RESULT_* code, PEM_DECODE_RESULT_OK when the certificate was loaded.
		/// </summary>
		public int LoadFromBufferPEM(byte[] Buffer, int Offset, int Size, string Password)
		{
			byte[] pem = new byte[Size];
			Array.Copy(Buffer, Offset, pem, 0, Size);
			byte[] der = null;
			int derSize = 0;
			string header = "";
			// The first pass reports the size of the decoded data.
			int result = SBPEM.__Global.Decode(pem, ref der, Password, ref derSize, ref header);
			if (result == SBPEM.__Global.PEM_DECODE_RESULT_NOT_ENOUGH_SPACE)
			{
				der = new byte[derSize];
				result = SBPEM.__Global.Decode(pem, ref der, Password, ref derSize, ref header);
			}
			if (result == SBPEM.__Global.PEM_DECODE_RESULT_OK)
				LoadFromBuffer(der, 0, derSize);
			return result;
		}

		/// <summary>
		/// Writes the certificate as PEM ("CERTIFICATE"); a certificate is not encrypted, so
		/// Password is not used. As SaveToBuffer, a Buffer too small gets nothing, Size is set to
		/// the length needed and the result is false.
		/// </summary>
		public bool SaveToBufferPEM(ref byte[] Buffer, ref int Size, string Password)
		{
			return SBPEM.__Global.Encode(FCertificateBinary, ref Buffer, ref Size, "CERTIFICATE", false, "");
		}

		/// <summary>
		/// Writes the private key (as SaveKeyToBuffer gives it) as PEM, "RSA PRIVATE KEY",
		/// "DSA PRIVATE KEY" or "EC PRIVATE KEY", encrypted with EncryptionAlgorithm in
		/// EncryptionMode under Password; with an empty Password it is written unencrypted. The
		/// size protocol is SaveToBufferPEM's; false too when there is no extractable key.
		/// </summary>
		public bool SaveKeyToBufferPEM(ref byte[] Buffer, ref int Size, int EncryptionAlgorithm, SBSymmetricCrypto.TSBSymmetricCryptoMode EncryptionMode, string Password)
		{
			byte[] key;
			if (!SaveKeyToBuffer(out key))
			{
				Size = 0;
				return false;
			}
			string header;
			if (FKeyMaterial is SBPublicKeyCrypto.TElRSAKeyMaterial)
				header = "RSA PRIVATE KEY";
			else if (FKeyMaterial is SBPublicKeyCrypto.TElDSAKeyMaterial)
				header = "DSA PRIVATE KEY";
			else
				header = "EC PRIVATE KEY";
			if (string.IsNullOrEmpty(Password))
				return SBPEM.__Global.Encode(key, ref Buffer, ref Size, header, false, "");
			return SBPEM.__Global.EncodeEx(key, ref Buffer, ref Size, header, EncryptionAlgorithm, EncryptionMode, Password);
		}
	}
}

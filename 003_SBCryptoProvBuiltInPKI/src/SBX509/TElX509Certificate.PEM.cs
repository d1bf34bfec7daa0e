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
	}
}

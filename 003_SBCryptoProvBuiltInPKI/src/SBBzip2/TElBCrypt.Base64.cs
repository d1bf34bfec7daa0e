using System;

namespace SBBCrypt
{
	public partial class TElBCrypt
	{
		/// <summary>
		/// bcrypt's own Base64 alphabet ('.', '/', then A-Z, a-z, 0-9); no padding is written.
		/// </summary>
		private const string Base64Alphabet = "./ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";

		/// <summary>
		/// Each 3 bytes give 4 characters, a last 1 or 2 bytes give 2 or 3 (16 bytes give 22).
		/// </summary>
		protected static string Base64Encode(byte[] Data)
		{
			int len = Data != null ? Data.Length : 0;
			System.Text.StringBuilder sb = new System.Text.StringBuilder((len * 4 + 2) / 3);
			for (int i = 0; i < len; i += 3)
			{
				int n = Math.Min(3, len - i);
				int v = Data[i] << 16;
				if (n > 1)
					v |= Data[i + 1] << 8;
				if (n > 2)
					v |= Data[i + 2];
				for (int k = 0; k <= n; k++)
				{
					sb.Append(Base64Alphabet[(v >> (18 - 6 * k)) & 0x3F]);
				}
			}
			return sb.ToString();
		}

		/// <summary>
		/// The reverse of Base64Encode; a character outside the alphabet raises
		/// EElBCryptException.
		/// </summary>
		protected static byte[] Base64Decode(string Data)
		{
			int len = Data != null ? Data.Length : 0;
			byte[] result = new byte[len * 3 / 4];
			int pos = 0;
			for (int i = 0; i < len; i += 4)
			{
				int n = Math.Min(4, len - i);
				if (n == 1)
					throw new EElBCryptException("Invalid Base64 data");
				int v = 0;
				for (int k = 0; k < n; k++)
				{
					int c = Base64Alphabet.IndexOf(Data[i + k]);
					if (c < 0)
						throw new EElBCryptException("Invalid Base64 data");
					v |= c << (18 - 6 * k);
				}
				for (int k = 0; k < n - 1; k++)
				{
					result[pos++] = (byte)(v >> (16 - 8 * k));
				}
			}
			return result;
		}
	}
}

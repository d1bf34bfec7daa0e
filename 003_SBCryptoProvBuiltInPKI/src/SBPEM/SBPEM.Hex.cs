namespace SBPEM
{
	public partial class __Global
	{
		/// <summary>
		/// The byte written as the two hexadecimal digits Hi and Lo (either case); a character
		/// that is not a hexadecimal digit counts as 0.
		/// </summary>
		internal static byte jf(char Hi, char Lo)
		{
			return (byte)((HexDigit(Hi) << 4) | HexDigit(Lo));
		}

		private static int HexDigit(char C)
		{
			if (C >= '0' && C <= '9')
				return C - '0';
			if (C >= 'a' && C <= 'f')
				return C - 'a' + 10;
			if (C >= 'A' && C <= 'F')
				return C - 'A' + 10;
			return 0;
		}
	}
}

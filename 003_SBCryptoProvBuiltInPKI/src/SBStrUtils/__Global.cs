using System;
using System.Collections.Generic;
using System.Globalization;
using System.Numerics;
using System.Runtime.InteropServices;
using System.Text;

namespace SBStrUtils
{
	/// <summary>
	/// String and byte-string helpers. String positions follow the Pascal convention of the
	/// library's string functions (Copy and Pos count from 1, Pos gives 0 when not found);
	/// byte-array positions count from 0 (SBPos gives -1 when not found).
	/// </summary>
	[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
	public partial class __Global
	{
		public static readonly string EmptyString = String.Empty;

		private static TElStringConverter G_StringConverter;

		public static void SetGlobalConverter(TElStringConverter Converter)
		{
			G_StringConverter = Converter;
		}

		private static TElStringConverter GetConverter()
		{
			if (G_StringConverter == null)
				G_StringConverter = new TElStringConverter();
			return G_StringConverter;
		}

		public static byte[] StrToUTF8(string Source)
		{
			return GetConverter().StrToUtf8(Source);
		}

		public static string UTF8ToStr(byte[] Source)
		{
			return GetConverter().Utf8ToStr(Source);
		}

		/// <summary>The UTF-16LE bytes of the string.</summary>
		public static byte[] StrToWideStr(string Source)
		{
			return GetConverter().StrToWideStr(Source);
		}

		public static string WideStrToStr(byte[] Source)
		{
			return GetConverter().WideStrToStr(Source);
		}

		/// <summary>Swaps the two bytes of every UTF-16 code unit; an odd last byte is kept.</summary>
		public static byte[] LittleEndianToBigEndianUnicode(byte[] Source)
		{
			int Len = Source == null ? 0 : Source.Length;
			byte[] Result = new byte[Len];
			int i = 0;
			for (; i + 1 < Len; i += 2)
			{
				Result[i] = Source[i + 1];
				Result[i + 1] = Source[i];
			}
			if (i < Len)
				Result[i] = Source[i];
			return Result;
		}

		/// <summary>
		/// The dotted form of DER OID content bytes: the first subidentifier holds the first two
		/// arcs (40 * X + Y, X at most 2). Content that ends inside a subidentifier gives an
		/// empty string.
		/// </summary>
		public static string OIDToStr(byte[] OID)
		{
			int Len = OID == null ? 0 : OID.Length;
			StringBuilder Result = new StringBuilder();
			BigInteger Value = BigInteger.Zero;
			bool First = true;
			for (int i = 0; i < Len; i++)
			{
				Value = (Value << 7) | (OID[i] & 0x7F);
				if ((OID[i] & 0x80) != 0)
				{
					if (i == Len - 1)
						return String.Empty;
					continue;
				}
				if (First)
				{
					int X = Value < 40 ? 0 : (Value < 80 ? 1 : 2);
					Result.Append(X.ToString(CultureInfo.InvariantCulture));
					Result.Append('.');
					Result.Append((Value - 40 * X).ToString(CultureInfo.InvariantCulture));
					First = false;
				}
				else
				{
					Result.Append('.');
					Result.Append(Value.ToString(CultureInfo.InvariantCulture));
				}
				Value = BigInteger.Zero;
			}
			return Result.ToString();
		}

		/// <summary>
		/// DER OID content bytes of a dotted string; at least two arcs, the first 0, 1 or 2 and,
		/// below 2, the second under 40. Other text raises FormatException.
		/// </summary>
		public static byte[] StrToOID(string Str)
		{
			string[] Parts = (Str ?? String.Empty).Trim().Split('.');
			if (Parts.Length < 2)
				throw new FormatException("Invalid OID: " + Str);
			BigInteger[] Arcs = new BigInteger[Parts.Length];
			for (int i = 0; i < Parts.Length; i++)
			{
				if (Parts[i].Length == 0 || !BigInteger.TryParse(Parts[i], NumberStyles.None, CultureInfo.InvariantCulture, out Arcs[i]))
					throw new FormatException("Invalid OID: " + Str);
			}
			if (Arcs[0] > 2 || (Arcs[0] < 2 && Arcs[1] >= 40))
				throw new FormatException("Invalid OID: " + Str);
			List<byte> Result = new List<byte>();
			for (int i = 1; i < Arcs.Length; i++)
			{
				BigInteger Value = (i == 1) ? Arcs[0] * 40 + Arcs[1] : Arcs[i];
				List<byte> Sub = new List<byte>();
				Sub.Add((byte)(Value & 0x7F));
				Value >>= 7;
				while (Value > 0)
				{
					Sub.Insert(0, (byte)((Value & 0x7F) | 0x80));
					Value >>= 7;
				}
				Result.AddRange(Sub);
			}
			return Result.ToArray();
		}

		/// <summary>Count characters from the 1-based Index, cut at the end of S.</summary>
		public static string Copy(string S, int Index, int Count)
		{
			int Len = S == null ? 0 : S.Length;
			if (Index < 1)
				Index = 1;
			if (Index > Len || Count <= 0)
				return String.Empty;
			if (Count > Len - Index + 1)
				Count = Len - Index + 1;
			return S.Substring(Index - 1, Count);
		}

		/// <summary>Count bytes from the 0-based Index, cut at the end of Buffer.</summary>
		public static byte[] Copy(byte[] Buffer, int Index, int Count)
		{
			return SBCopy(Buffer, Index, Count);
		}

		public static byte[] SBCopy(byte[] Buffer)
		{
			return SBCopy(Buffer, 0, Buffer == null ? 0 : Buffer.Length);
		}

		public static byte[] SBCopy(byte[] Buffer, int Index, int Count)
		{
			int Len = Buffer == null ? 0 : Buffer.Length;
			if (Index < 0)
				Index = 0;
			if (Index >= Len || Count <= 0)
				return new byte[0];
			if (Count > Len - Index)
				Count = Len - Index;
			byte[] Result = new byte[Count];
			System.Buffer.BlockCopy(Buffer, Index, Result, 0, Count);
			return Result;
		}

		/// <summary>
		/// Count bytes of Src from Index go to the start of Dest when Dest holds them; otherwise
		/// Dest becomes a new array of exactly those bytes.
		/// </summary>
		public static void CopyOrCloneArray(byte[] Src, int Index, int Count, ref byte[] Dest)
		{
			if (Dest != null && Dest.Length >= Count && Count >= 0)
			{
				if (Count > 0)
					System.Buffer.BlockCopy(Src, Index, Dest, 0, Count);
			}
			else
				Dest = SBCopy(Src, Index, Count);
		}

		/// <summary>0-based position of SubP in P at or after StartPos, or -1.</summary>
		public static int SBPos(byte[] SubP, byte[] P, int StartPos)
		{
			int SubLen = SubP == null ? 0 : SubP.Length;
			int Len = P == null ? 0 : P.Length;
			if (SubLen == 0 || StartPos < 0)
				return -1;
			for (int i = StartPos; i <= Len - SubLen; i++)
			{
				int j = 0;
				while (j < SubLen && P[i + j] == SubP[j])
					j++;
				if (j == SubLen)
					return i;
			}
			return -1;
		}

		/// <summary>1-based position of SubStr in S, or 0.</summary>
		public static int Pos(string SubStr, string S)
		{
			if (String.IsNullOrEmpty(SubStr) || S == null)
				return 0;
			return S.IndexOf(SubStr, StringComparison.Ordinal) + 1;
		}

		public static bool StringIsEmpty(string S)
		{
			return String.IsNullOrEmpty(S);
		}

		public static bool StringEquals(string S1, string S2)
		{
			return String.Equals(S1 ?? String.Empty, S2 ?? String.Empty, StringComparison.Ordinal);
		}

		public static string IntToStr(int Value)
		{
			return Value.ToString(CultureInfo.InvariantCulture);
		}

		/// <summary>Decimal text, or a hexadecimal one prefixed "$" or "0x"; anything else raises FormatException.</summary>
		public static int StrToInt(string S)
		{
			int Result;
			if (!TryStrToInt(S, out Result))
				throw new FormatException(String.Format("'{0}' is not a valid integer value", S));
			return Result;
		}

		public static int StrToIntDef(string S, int Default)
		{
			int Result;
			return TryStrToInt(S, out Result) ? Result : Default;
		}

		private static bool TryStrToInt(string S, out int Value)
		{
			string T = (S ?? String.Empty).Trim();
			bool Negative = false;
			if (T.StartsWith("-", StringComparison.Ordinal))
			{
				Negative = true;
				T = T.Substring(1);
			}
			else if (T.StartsWith("+", StringComparison.Ordinal))
				T = T.Substring(1);
			long V;
			bool Ok;
			if (T.StartsWith("$", StringComparison.Ordinal))
				Ok = Int64.TryParse(T.Substring(1), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out V);
			else if (T.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
				Ok = Int64.TryParse(T.Substring(2), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out V);
			else
				Ok = Int64.TryParse(T, NumberStyles.None, CultureInfo.InvariantCulture, out V);
			if (Negative)
				V = -V;
			Ok = Ok && V >= Int32.MinValue && V <= Int32.MaxValue;
			Value = Ok ? (int)V : 0;
			return Ok;
		}

		public static string LowerCase(string S)
		{
			return S == null ? String.Empty : S.ToLowerInvariant();
		}

		public static string StringToLower(string S)
		{
			return LowerCase(S);
		}

		/// <summary>The bytes with ASCII letters a-z raised to A-Z.</summary>
		public static byte[] SBUppercase(byte[] Value)
		{
			int Len = Value == null ? 0 : Value.Length;
			byte[] Result = new byte[Len];
			for (int i = 0; i < Len; i++)
				Result[i] = (Value[i] >= (byte)'a' && Value[i] <= (byte)'z') ? (byte)(Value[i] - 32) : Value[i];
			return Result;
		}

		/// <summary>Removes characters up to and including the space (controls and blanks) at both ends.</summary>
		public static string Trim(string S)
		{
			if (S == null)
				return String.Empty;
			int First = 0, Last = S.Length - 1;
			while (First <= Last && S[First] <= ' ')
				First++;
			while (Last >= First && S[Last] <= ' ')
				Last--;
			return S.Substring(First, Last - First + 1);
		}

		public static string StringTrim(string S)
		{
			return Trim(S);
		}

		public static string[] StringSplit(string S, char Separator)
		{
			if (String.IsNullOrEmpty(S))
				return new string[0];
			return S.Split(Separator);
		}

		/// <summary>The buffer without its leading zero bytes; all zeros leave one zero byte.</summary>
		public static byte[] TrimLeadingZeros(byte[] V)
		{
			int Len = V == null ? 0 : V.Length;
			int i = 0;
			while (i < Len - 1 && V[i] == 0)
				i++;
			return SBCopy(V, i, Len - i);
		}

		/// <summary>
		/// Whether DomainName is covered by a certificate name, which may start with a "*" label
		/// standing for exactly one label of the domain. Case is ignored.
		/// </summary>
		public static bool DomainNameMatchesCertSN(string DomainName, string Match)
		{
			string D = LowerCase(Trim(DomainName)).TrimEnd('.');
			string M = LowerCase(Trim(Match)).TrimEnd('.');
			if (D.Length == 0 || M.Length == 0)
				return false;
			if (!M.StartsWith("*.", StringComparison.Ordinal))
				return String.Equals(D, M, StringComparison.Ordinal);
			int Dot = D.IndexOf('.');
			if (Dot <= 0)
				return false;
			return String.Equals(D.Substring(Dot + 1), M.Substring(2), StringComparison.Ordinal);
		}

		/// <summary>
		/// Whether Name fits Mask, in which "*" stands for any run of characters and "?" for one.
		/// </summary>
		public static bool FilenameMatchesMask(string Name, string Mask, bool CaseSensitive)
		{
			string N = Name ?? String.Empty, M = Mask ?? String.Empty;
			if (!CaseSensitive)
			{
				N = N.ToUpperInvariant();
				M = M.ToUpperInvariant();
			}
			int n = 0, m = 0, StarM = -1, StarN = 0;
			while (n < N.Length)
			{
				if (m < M.Length && (M[m] == '?' || M[m] == N[n]))
				{
					n++;
					m++;
				}
				else if (m < M.Length && M[m] == '*')
				{
					StarM = m++;
					StarN = n;
				}
				else if (StarM >= 0)
				{
					m = StarM + 1;
					n = ++StarN;
				}
				else
					return false;
			}
			while (m < M.Length && M[m] == '*')
				m++;
			return m == M.Length;
		}
	}
}

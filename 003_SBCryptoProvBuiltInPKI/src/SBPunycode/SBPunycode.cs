/*
 * Converts host names between Unicode and ACE form one label at a time. ToASCII splits on '.',
 * leaves labels with only ASCII characters as they are, and gives every other label the "xn--"
 * prefix followed by Encode's output. ToUnicode decodes labels that begin with the prefix in any
 * letter case, and keeps a label unchanged if Decode throws. Encode and Decode share the RFC 3492
 * constants and the bias function Adapt. ToCodePoints joins surrogate pairs, so a character
 * outside the BMP counts as one code point.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace SBPunycode
{
	/// <summary>
	/// Internationalized host names (RFC 3490 ToASCII/ToUnicode) over Punycode (RFC 3492), label
	/// by label. Labels are not mapped (no nameprep); a label that cannot be converted is kept as
	/// it is.
	/// </summary>
	[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
	public class __Global
	{
		public const string ACEPrefix = "xn--";

		private const int Base = 36, TMin = 1, TMax = 26, Skew = 38, Damp = 700, InitialBias = 72, InitialN = 128;

		/// <summary>
		/// Scales Delta down by 700 the first time and by 2 after, adds Delta/NumPoints, then
		/// divides by 35 while it exceeds 455, adding 36 to k each time. Example: Delta 700, first
		/// time, one point gives 1, then 2, and 36*2/(2+38) = 1.
		/// </summary>
		private static int Adapt(int Delta, int NumPoints, bool FirstTime)
		{
			Delta = FirstTime ? Delta / Damp : Delta / 2;
			Delta += Delta / NumPoints;
			int k = 0;
			while (Delta > ((Base - TMin) * TMax) / 2)
			{
				Delta /= Base - TMin;
				k += Base;
			}
			return k + (Base - TMin + 1) * Delta / (Delta + Skew);
		}

		private static char Digit(int D)
		{
			// Values 0 to 25 become 'a' to 'z' and 26 to 35 become '0' to '9'; for example, 27
			// gives '1'.
			return (char)(D < 26 ? 'a' + D : '0' + D - 26);
		}

		/// <summary>
		/// The Punycode form of Input (without the ACE prefix).
		/// </summary>
		public static string Encode(string Input)
		{
			int[] cps = ToCodePoints(Input);
			StringBuilder res = new StringBuilder();
			foreach (int c in cps)
				if (c < 128)
					res.Append((char)c);
			int b = res.Length, h = b;
			if (b > 0)
				res.Append('-');
			int n = InitialN, delta = 0, bias = InitialBias;
			while (h < cps.Length)
			{
				int m = int.MaxValue;
				foreach (int c in cps)
					if (c >= n && c < m)
						m = c;
				// checked makes an overflowing delta throw OverflowException instead of wrapping.
				checked { delta += (m - n) * (h + 1); }
				n = m;
				foreach (int c in cps)
				{
					if (c < n)
						checked { delta++; }
					if (c == n)
					{
						int q = delta;
						for (int k = Base; ; k += Base)
						{
							// The threshold t is k - bias, clamped to the range 1 to 26.
							int t = k <= bias ? TMin : k >= bias + TMax ? TMax : k - bias;
							if (q < t)
								break;
							res.Append(Digit(t + (q - t) % (Base - t)));
							q = (q - t) / (Base - t);
						}
						res.Append(Digit(q));
						bias = Adapt(delta, h + 1, h == b);
						delta = 0;
						h++;
					}
				}
				delta++;
				n++;
			}
			return res.ToString();
		}

		/// <summary>
		/// The text of Punycode Input (without the ACE prefix).
		/// </summary>
		public static string Decode(string Input)
		{
			// The last hyphen separates basic from encoded characters. A hyphen at index 0 is not
			// taken as a separator and then fails as a digit.
			int b = Input.LastIndexOf('-');
			System.Collections.Generic.List<int> output = new System.Collections.Generic.List<int>();
			for (int j = 0; j < Math.Max(b, 0); j++)
			{
				if (Input[j] >= 128)
					throw new FormatException("Bad Punycode input");
				output.Add(Input[j]);
			}
			int n = InitialN, i = 0, bias = InitialBias;
			for (int pos = b > 0 ? b + 1 : 0; pos < Input.Length; )
			{
				int oldi = i, w = 1;
				for (int k = Base; ; k += Base)
				{
					if (pos >= Input.Length)
						throw new FormatException("Bad Punycode input");
					char c = Input[pos++];
					// '0' to '9' map to 26 to 35 ('0' is 48 - 22 = 26), and both letter cases are
					// accepted.
					int digit = c >= '0' && c <= '9' ? c - 22 : c >= 'a' && c <= 'z' ? c - 'a' : c >= 'A' && c <= 'Z' ? c - 'A' : Base;
					if (digit >= Base)
						throw new FormatException("Bad Punycode input");
					checked { i += digit * w; }
					int t = k <= bias ? TMin : k >= bias + TMax ? TMax : k - bias;
					if (digit < t)
						break;
					checked { w *= Base - t; }
				}
				bias = Adapt(i - oldi, output.Count + 1, oldi == 0);
				checked { n += i / (output.Count + 1); }
				i %= output.Count + 1;
				// Values beyond the Unicode range are rejected here; ConvertFromUtf32 also throws
				// for surrogate values.
				if (n > 0x10FFFF)
					throw new FormatException("Bad Punycode input");
				output.Insert(i, n);
				i++;
			}
			StringBuilder res = new StringBuilder();
			foreach (int c in output)
				res.Append(char.ConvertFromUtf32(c));
			return res.ToString();
		}

		private static int[] ToCodePoints(string S)
		{
			System.Collections.Generic.List<int> res = new System.Collections.Generic.List<int>();
			for (int i = 0; i < S.Length; i++)
			{
				if (char.IsHighSurrogate(S[i]) && i + 1 < S.Length && char.IsLowSurrogate(S[i + 1]))
				{
					res.Add(char.ConvertToUtf32(S[i], S[i + 1]));
					i++;
				}
				else
					res.Add(S[i]);
			}
			return res.ToArray();
		}

		private static bool IsASCII(string S)
		{
			foreach (char c in S)
				if (c >= 128)
					return false;
			return true;
		}

		/// <summary>
		/// The host name with each non-ASCII label replaced by its ACE form ("xn--" + Punycode).
		/// </summary>
		public static string ToASCII(string Domain)
		{
			// Null or empty input is returned unchanged.
			if (string.IsNullOrEmpty(Domain))
				return Domain;
			string[] labels = Domain.Split('.');
			for (int i = 0; i < labels.Length; i++)
			{
				if (!IsASCII(labels[i]))
					labels[i] = ACEPrefix + Encode(labels[i]);
			}
			return string.Join(".", labels);
		}

		/// <summary>
		/// The host name with each ACE label replaced by the text it encodes.
		/// </summary>
		public static string ToUnicode(string Domain)
		{
			if (string.IsNullOrEmpty(Domain))
				return Domain;
			string[] labels = Domain.Split('.');
			for (int i = 0; i < labels.Length; i++)
			{
				if (labels[i].StartsWith(ACEPrefix, StringComparison.OrdinalIgnoreCase))
				{
					try
					{
						labels[i] = Decode(labels[i].Substring(ACEPrefix.Length));
					}
					catch (Exception)
					{
						// not Punycode: kept as it is
					}
				}
			}
			return string.Join(".", labels);
		}
	}
}

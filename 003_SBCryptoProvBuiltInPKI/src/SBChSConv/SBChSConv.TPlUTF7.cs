/*
 * Encodes and decodes UTF-7 one code point at a time through the converter's Buffer. The encoder
 * keeps no state between characters: each character outside the direct set opens and closes its
 * own Base64 run, so every call stands alone. The decoder keeps fInBase64, fBits and fBitCount
 * across calls, so a run opened in one call continues in the next; Reset clears all three. Outside
 * a run, a byte of 128 or above is refused, giving 65533 with a length of 0.
 */
using System;
using System.IO;
using System.Runtime;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using SBUtils;

namespace SBChSConv {
/// <summary>
/// UTF-7 (RFC 2152). Characters of the direct set are written as themselves, '+' as "+-", every
/// other one as its own "+...-" run of modified Base64 over its UTF-16 units.
/// </summary>
[StructLayout(LayoutKind.Auto, CharSet=CharSet.Auto)]
public class TPlUTF7 : TPlCustomUTF
{
	/// <summary>
	/// The standard Base64 alphabet; runs here use it without '=' padding.
	/// </summary>
	private const string cBase64 = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/";

	/// <summary>
	/// Any other ASCII character except '+' goes into a Base64 run.
	/// </summary>
	private const string cDirect = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789'(),-./:? \t\r\n";

	/// <summary>
	/// Decoder state: inside a Base64 run, the bits gathered and their count.
	/// </summary>
	private bool fInBase64;
	/// <summary>
	/// Between loop passes fBitCount stays below 16, because each full unit is taken out as soon as
	/// it is complete.
	/// </summary>
	private uint fBits;
	private int fBitCount;

	internal protected override void Reset()
	{
		base.Reset();
		fInBase64 = false;
		fBits = 0;
		fBitCount = 0;
	}

	internal protected override string GetAliases()
	{
		string result = "utf-7,utf7,unicode-1-1-utf-7,unicode-2-0-utf-7,x-unicode20utf7,65000";
		return result;
	}

	public override int ConvertFromUCS(uint Char)
	{
		if (Char > 1114111 || (Char >= 0xD800 && Char <= 0xDFFF))
			return -1;
		if (Char < 128 && cDirect.IndexOf((char)Char) >= 0) {
			Buffer.PutByte((byte)Char);
			return 1;
		}
		if (Char == '+') {
			Buffer.PutByte((byte)'+');
			Buffer.PutByte((byte)'-');
			return 2;
		}
		uint[] units;
		// Code points above 0xFFFF become a surrogate pair, so 32 bits are encoded in one run.
		if (Char > 0xFFFF)
			units = new uint[] { 0xD800 | ((Char - 0x10000) >> 10), 0xDC00 | ((Char - 0x10000) & 0x3FF) };
		else
			units = new uint[] { Char };
		// result counts the bytes written, starting at 1 for the opening '+'. The +1 at the return
		// is for the closing '-'.
		int result = 1;
		Buffer.PutByte((byte)'+');
		uint bits = 0;
		int count = 0;
		foreach (uint u in units) {
			bits = (bits << 16) | u;
			count += 16;
			// Example: U+00E9 gives the sextets 0 and 14 ('A', 'O'), leaving 4 bits, 1001. These
			// are padded to 100100 = 36 ('k'), so the output is "+AOk-", 5 bytes.
			while (count >= 6) {
				count -= 6;
				Buffer.PutByte((byte)cBase64[(int)((bits >> count) & 0x3F)]);
				result++;
			}
		}
		// Pads the final group on the right with zero bits.
		if (count > 0) {
			Buffer.PutByte((byte)cBase64[(int)((bits << (6 - count)) & 0x3F)]);
			result++;
		}
		Buffer.PutByte((byte)'-');
		return result + 1;
	}

	public override int ConvertToUCS(System.IO.Stream Stream, out uint Char)
	{
		bool Success = false;
		int result = 0;
		uint high = 0;
		Char = 65533;
		while (true) {
			byte b = Buffer.GetByte(Stream, ref Success);
			// At end of input, any bytes consumed in this call, such as a run's closing '-', are
			// reported as 65535, meaning no character.
			if (!Success) {
				if (result > 0)
					Char = 65535;
				return result;
			}
			result++;
			if (!fInBase64) {
				if (b == '+') {
					// Looks at the byte after '+'. "+-" is a literal '+'; any other byte is given
					// back and read as the run's first digit.
					byte n = Buffer.GetByte(Stream, ref Success);
					if (Success && n == '-') {
						Char = '+';
						return result + 1;
					}
					if (Success)
						Buffer.ReturnByte();
					fInBase64 = true;
					fBits = 0;
					fBitCount = 0;
					continue;
				}
				if (b >= 128) {
					Buffer.ReturnByte();
					Char = 65533;
					return 0;
				}
				Char = b;
				return result;
			}
			// Any byte outside the alphabet, '-' included, ends the run.
			int v = b < 128 ? cBase64.IndexOf((char)b) : -1;
			if (v < 0) {
				// The run ends; a '-' closing it is absorbed, any other byte is read again as a
				// character of its own. Leftover bits are dropped.
				fInBase64 = false;
				fBits = 0;
				fBitCount = 0;
				if (b != '-') {
					Buffer.ReturnByte();
					result--;
				}
				continue;
			}
			// Example: decoding "AOk" gives 12 bits after 'A' and 'O', then 18 after 'k'. The top
			// 16 bits are 0x00E9, and 2 zero bits remain.
			fBits = (fBits << 6) | (uint)v;
			fBitCount += 6;
			if (fBitCount >= 16) {
				fBitCount -= 16;
				uint unit = (fBits >> fBitCount) & 0xFFFF;
				// Keeps only the leftover bits, so fBits never holds more than 21 bits.
				fBits &= (uint)((1 << fBitCount) - 1);
				if (unit >= 0xD800 && unit <= 0xDBFF) {
					// The high surrogate is held in a local, and the loop continues to read the
					// low unit. It is not kept across calls.
					high = unit;
					continue;
				}
				if (high != 0 && unit >= 0xDC00 && unit <= 0xDFFF)
					Char = 0x10000 + ((high - 0xD800) << 10) + (unit - 0xDC00);
				else
					Char = unit;
				return result;
			}
		}
	}

	public override string GetDescription()
	{
		string result = "Unicode (UTF-7)";
		return result;
	}

	[StructLayout(LayoutKind.Auto, CharSet=CharSet.Auto)]
	public class MetaClass : TPlCustomUTF.MetaClass
	{
		/// <summary>
		/// The single metaclass instance, returned by Instance and GetMetaClass.
		/// </summary>
		internal static readonly TPlUTF7.MetaClass fInstance;

		public static TPlUTF7.MetaClass Instance
		{
			get
			{
				return TPlUTF7.MetaClass.fInstance;
			}
		}

		public MetaClass() : base()
		{
		}

		public override Type ActualType
		{
			get
			{
				Type result = typeof(TPlUTF7);
				return result;
			}
		}

		public override object @new()
		{
			object result = new TPlUTF7();
			return result;
		}

		public override object @new(int Shift)
		{
			object result = new TPlUTF7(Shift);
			return result;
		}

		public override object @new(bool NoInit)
		{
			object result = new TPlUTF7(NoInit);
			return result;
		}

		static MetaClass()
		{
			TPlUTF7.MetaClass.fInstance = new TPlUTF7.MetaClass();
		}
	}

	public override SBChSConvBase.TPlCharset.MetaClass GetMetaClass()
	{
		return TPlUTF7.MetaClass.fInstance;
	}

	public TPlUTF7() : base()
	{
	}

	public TPlUTF7(int Shift) : base(Shift)
	{
	}

	public TPlUTF7(bool NoInit) : base(NoInit)
	{
	}

	static TPlUTF7()
	{
		SBChSConvBase.__Global.RegisterCharset(TPlUTF7.MetaClass.Instance as SBChSConvBase.TPlCharset.MetaClass);
	}
}
}

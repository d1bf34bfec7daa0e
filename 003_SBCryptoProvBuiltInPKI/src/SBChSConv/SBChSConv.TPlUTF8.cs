/*
 * Encodes and decodes UTF-8 one code point at a time through the converter's Buffer. Encoding
 * refuses surrogates and values above 0x10FFFF with -1; otherwise it writes the one-to-four-byte
 * form and returns its length. Decoding reads the lead byte to learn the sequence length and the
 * lowest code point allowed for it, then gathers continuation bytes. On any failure, every byte
 * read is handed back to Buffer. The class registers its MetaClass from the static constructor.
 */
using System;
using System.IO;
using System.Runtime;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using SBUtils;

namespace SBChSConv {
/// <summary>
/// UTF-8 (RFC 3629): one to four bytes a code point; a decoded byte-order mark is consumed as
/// 65535.
/// </summary>
[StructLayout(LayoutKind.Auto, CharSet=CharSet.Auto)]
public class TPlUTF8 : TPlCustomUTF
{
	internal protected override uint WriteFileHeader()
	{
		// Writes the mark 0xFEFF as EF BB BF and reports 3.
		return (uint)ConvertFromUCS(65279);
	}

	internal protected override string GetAliases()
	{
		// 65001 is the UTF-8 code page number.
		string result = "utf-8,utf8,unicode-1-1-utf-8,unicode-2-0-utf-8,x-unicode20utf8,65001";
		return result;
	}

	public override int ConvertFromUCS(uint Char)
	{
		byte[] Buf = new byte[4];
		int result;
		if (Char > 1114111 || (Char >= 0xD800 && Char <= 0xDFFF)) {
			return -1;
		} else if (Char < 0x80) {
			Buf[0] = (byte)Char;
			result = 1;
		} else if (Char < 0x800) {
			// Example: U+00E9 gives C3 A9, that is, 0xC0|0x03 followed by 0x80|0x29.
			Buf[0] = (byte)(0xC0 | (Char >> 6));
			Buf[1] = (byte)(0x80 | (Char & 0x3F));
			result = 2;
		} else if (Char < 0x10000) {
			Buf[0] = (byte)(0xE0 | (Char >> 12));
			Buf[1] = (byte)(0x80 | ((Char >> 6) & 0x3F));
			Buf[2] = (byte)(0x80 | (Char & 0x3F));
			result = 3;
		} else {
			// Example: U+1F600 gives F0 9F 98 80.
			Buf[0] = (byte)(0xF0 | (Char >> 18));
			Buf[1] = (byte)(0x80 | ((Char >> 12) & 0x3F));
			Buf[2] = (byte)(0x80 | ((Char >> 6) & 0x3F));
			Buf[3] = (byte)(0x80 | (Char & 0x3F));
			result = 4;
		}
		Buffer.Put(Buf, 0, result);
		return result;
	}

	/// <summary>
	/// A malformed, overlong or cut sequence consumes nothing and reports 65533 with result 0.
	/// </summary>
	public override int ConvertToUCS(System.IO.Stream Stream, out uint Char)
	{
		bool Success = false;
		int len, i;
		uint min;
		byte b = Buffer.GetByte(Stream, ref Success);
		Char = 65533;
		if (!Success)
			return 0;
		if (b < 0x80) {
			Char = b;
			return 1;
		} else if (b >= 0xC2 && b <= 0xDF) {
			len = 2; Char = (uint)(b & 0x1F); min = 0x80;
		} else if (b >= 0xE0 && b <= 0xEF) {
			// min is the smallest code point that needs this length; anything below it is an
			// overlong form.
			len = 3; Char = (uint)(b & 0x0F); min = 0x800;
		} else if (b >= 0xF0 && b <= 0xF4) {
			len = 4; Char = (uint)(b & 0x07); min = 0x10000;
		} else {
			Buffer.ReturnByte();
			Char = 65533;
			return 0;
		}
		for (i = 1; i < len; i++) {
			b = Buffer.GetByte(Stream, ref Success);
			// i counts the lead byte and the continuation bytes read so far. A bad byte that was
			// actually read is counted as well, so every byte read is given back. Example: a bad
			// second byte gives back 2 bytes, and end of input there gives back 1.
			if (!Success || (b & 0xC0) != 0x80) {
				if (Success)
					i++;
				while (i-- > 0)
					Buffer.ReturnByte();
				Char = 65533;
				return 0;
			}
			Char = (Char << 6) | (uint)(b & 0x3F);
		}
		// Example: E0 80 80 decodes to 0, which is below 0x800, so it is refused as overlong. ED
		// A0 80 decodes to 0xD800, a surrogate, and is refused too.
		if (Char < min || Char > 1114111 || (Char >= 0xD800 && Char <= 0xDFFF)) {
			for (i = 0; i < len; i++)
				Buffer.ReturnByte();
			Char = 65533;
			return 0;
		}
		if (Char == 65279)
			Char = 65535;
		return len;
	}

	public override string GetDescription()
	{
		string result = "Unicode (UTF-8)";
		return result;
	}

	[StructLayout(LayoutKind.Auto, CharSet=CharSet.Auto)]
	public class MetaClass : TPlCustomUTF.MetaClass
	{
		/// <summary>
		/// The single metaclass instance, returned by Instance and GetMetaClass.
		/// </summary>
		internal static readonly TPlUTF8.MetaClass fInstance;

		public static TPlUTF8.MetaClass Instance
		{
			get
			{
				return TPlUTF8.MetaClass.fInstance;
			}
		}

		public MetaClass() : base()
		{
		}

		public override Type ActualType
		{
			get
			{
				Type result = typeof(TPlUTF8);
				return result;
			}
		}

		public override object @new()
		{
			object result = new TPlUTF8();
			return result;
		}

		public override object @new(int Shift)
		{
			object result = new TPlUTF8(Shift);
			return result;
		}

		public override object @new(bool NoInit)
		{
			object result = new TPlUTF8(NoInit);
			return result;
		}

		static MetaClass()
		{
			TPlUTF8.MetaClass.fInstance = new TPlUTF8.MetaClass();
		}
	}

	public override SBChSConvBase.TPlCharset.MetaClass GetMetaClass()
	{
		return TPlUTF8.MetaClass.fInstance;
	}

	public TPlUTF8() : base()
	{
	}

	public TPlUTF8(int Shift) : base(Shift)
	{
	}

	public TPlUTF8(bool NoInit) : base(NoInit)
	{
	}

	/// <summary>
	/// Registration runs once, when the type is first touched.
	/// </summary>
	static TPlUTF8()
	{
		SBChSConvBase.__Global.RegisterCharset(TPlUTF8.MetaClass.Instance as SBChSConvBase.TPlCharset.MetaClass);
	}
}
}

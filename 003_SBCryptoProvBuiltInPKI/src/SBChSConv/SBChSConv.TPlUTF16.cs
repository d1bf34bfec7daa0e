/*
 * Encodes and decodes UTF-16 one code point at a time through the converter's Buffer, using the
 * byte order held in fByteOrderBE. Writing splits code points above 0xFFFF into a high and a low
 * surrogate word, and reading joins such pairs back together. When a read cannot be decoded, the
 * bytes it read are given back to Buffer, and the result is 65533 with a length of 0. TPlUTF16BE
 * differs only in that it starts and resets to big-endian. Each class registers its MetaClass with
 * SBChSConvBase from a static constructor.
 */
using System;
using System.IO;
using System.Runtime;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using SBUtils;

namespace SBChSConv {
/// <summary>
/// UTF-16, little-endian unless a byte-order mark says otherwise. Code points above 0xFFFF are
/// written as surrogate pairs.
/// </summary>
[StructLayout(LayoutKind.Auto, CharSet=CharSet.Auto)]
public class TPlUTF16 : TPlCustomUTF
{
	/// <summary>
	/// Writes the mark 0xFEFF in the current byte order, so a reader can detect that order, and
	/// reports its 2 bytes.
	/// </summary>
	internal protected override uint WriteFileHeader()
	{
		WriteWord(65279);
		return 2;
	}

	/// <summary>
	/// Only the low 16 bits of Value are written. Example: 0x20AC gives AC 20 little-endian and 20
	/// AC big-endian.
	/// </summary>
	internal protected virtual void WriteWord(uint Value)
	{
		byte[] Buf = new byte[2];
		if (fByteOrderBE) {
			Buf[0] = (byte)((Value >> 8) & 255);
			Buf[1] = (byte)(Value & 255);
		} else {
			Buf[0] = (byte)(Value & 255);
			Buf[1] = (byte)((Value >> 8) & 255);
		}
		Buffer.Put(Buf, 0, 2);
	}

	/// <summary>
	/// Reads one 16-bit unit in the current byte order; false (nothing consumed) when fewer than
	/// two bytes are left.
	/// </summary>
	private bool ReadWord(Stream Stream, out uint Value)
	{
		bool Success = false;
		Value = 0;
		byte b1 = Buffer.GetByte(Stream, ref Success);
		if (!Success)
			return false;
		byte b2 = Buffer.GetByte(Stream, ref Success);
		if (!Success) {
			Buffer.ReturnByte();
			return false;
		}
		// Example: bytes FF FE give 0xFEFF when read little-endian and 0xFFFE when read
		// big-endian, which is why the swapped mark can flip the order.
		Value = fByteOrderBE ? (uint)((b1 << 8) | b2) : (uint)((b2 << 8) | b1);
		return true;
	}

	internal protected override string GetAliases()
	{
		// Comma-separated names that CreateCharset compares without regard to case; 1200 is the
		// UTF-16 little-endian code page number.
		string result = "utf-16,utf-16LE,utf16,unicode,ucs-2,1200";
		return result;
	}

	public override int ConvertFromUCS(uint Char)
	{
		int result;
		// Surrogate code points alone and values above 0x10FFFF cannot be encoded.
		if (Char > 1114111 || (Char >= 0xD800 && Char <= 0xDFFF)) {
			result = -1;
		} else if (Char > 0xFFFF) {
			// Example: U+1F600 minus 0x10000 is 0xF600. The high word is 0xD800|0x3D = 0xD83D and
			// the low word is 0xDC00|0x200 = 0xDE00.
			Char = Char - 0x10000;
			WriteWord(0xD800 | (Char >> 10));
			WriteWord(0xDC00 | (Char & 0x3FF));
			result = 4;
		} else {
			WriteWord(Char);
			result = 2;
		}
		return result;
	}

	public override int ConvertToUCS(System.IO.Stream Stream, out uint Char)
	{
		uint Low;
		// Fewer than two bytes remain, so nothing is consumed.
		if (!ReadWord(Stream, out Char)) {
			Char = 65533;
			return 0;
		}
		// A mark in the current order is consumed as 65535; the swapped mark flips the order.
		if (Char == 65279) {
			Char = 65535;
			return 2;
		}
		if (Char == 65534) {
			fByteOrderBE = !fByteOrderBE;
			Char = 65535;
			return 2;
		}
		if (Char >= 0xD800 && Char <= 0xDBFF) {
			bool got = ReadWord(Stream, out Low);
			if (got && Low >= 0xDC00 && Low <= 0xDFFF) {
				// Example: 0xD83D followed by 0xDE00 gives 0x10000 + (0x3D shl 10) + 0x200 =
				// 0x1F600.
				Char = 0x10000 + ((Char - 0xD800) << 10) + (Low - 0xDC00);
				return 4;
			}
			// An unpaired high surrogate: everything read is given back as undecodable.
			if (got) {
				Buffer.ReturnByte();
				Buffer.ReturnByte();
			}
			Buffer.ReturnByte();
			Buffer.ReturnByte();
			Char = 65533;
			return 0;
		}
		// A low surrogate with no high surrogate before it is refused and given back in the same
		// way.
		if (Char >= 0xDC00 && Char <= 0xDFFF) {
			Buffer.ReturnByte();
			Buffer.ReturnByte();
			Char = 65533;
			return 0;
		}
		return 2;
	}

	public override string GetDescription()
	{
		string result = "Unicode (UTF-16)";
		return result;
	}

	[StructLayout(LayoutKind.Auto, CharSet=CharSet.Auto)]
	public class MetaClass : TPlCustomUTF.MetaClass
	{
		/// <summary>
		/// The single metaclass instance, created by the static constructor below; GetMetaClass
		/// returns it.
		/// </summary>
		internal static readonly TPlUTF16.MetaClass fInstance;

		public static TPlUTF16.MetaClass Instance
		{
			get
			{
				return TPlUTF16.MetaClass.fInstance;
			}
		}

		public MetaClass() : base()
		{
		}

		public override Type ActualType
		{
			get
			{
				Type result = typeof(TPlUTF16);
				return result;
			}
		}

		public override object @new()
		{
			object result = new TPlUTF16();
			return result;
		}

		public override object @new(int Shift)
		{
			object result = new TPlUTF16(Shift);
			return result;
		}

		public override object @new(bool NoInit)
		{
			object result = new TPlUTF16(NoInit);
			return result;
		}

		static MetaClass()
		{
			TPlUTF16.MetaClass.fInstance = new TPlUTF16.MetaClass();
		}
	}

	public override SBChSConvBase.TPlCharset.MetaClass GetMetaClass()
	{
		return TPlUTF16.MetaClass.fInstance;
	}

	public TPlUTF16() : base()
	{
	}

	public TPlUTF16(int Shift) : base(Shift)
	{
	}

	public TPlUTF16(bool NoInit) : base(NoInit)
	{
	}

	/// <summary>
	/// Registration runs once, when the type is first touched.
	/// </summary>
	static TPlUTF16()
	{
		SBChSConvBase.__Global.RegisterCharset(TPlUTF16.MetaClass.Instance as SBChSConvBase.TPlCharset.MetaClass);
	}
}

/// <summary>
/// UTF-16 big-endian.
/// </summary>
[StructLayout(LayoutKind.Auto, CharSet=CharSet.Auto)]
public class TPlUTF16BE : TPlUTF16
{
	/// <summary>
	/// Whatever base.Reset sets, and whatever a swapped mark has flipped, decoding starts
	/// big-endian again.
	/// </summary>
	internal protected override void Reset()
	{
		base.Reset();
		fByteOrderBE = true;
	}

	internal protected override string GetAliases()
	{
		// 1201 is the UTF-16 big-endian code page number.
		string result = "utf-16BE,utf16BE,unicodeFFFE,1201";
		return result;
	}

	public override string GetDescription()
	{
		string result = "Unicode (UTF-16 Big Endian)";
		return result;
	}

	[StructLayout(LayoutKind.Auto, CharSet=CharSet.Auto)]
	public class MetaClass : TPlUTF16.MetaClass
	{
		internal static readonly TPlUTF16BE.MetaClass fInstance;

		public static TPlUTF16BE.MetaClass Instance
		{
			get
			{
				return TPlUTF16BE.MetaClass.fInstance;
			}
		}

		public MetaClass() : base()
		{
		}

		public override Type ActualType
		{
			get
			{
				Type result = typeof(TPlUTF16BE);
				return result;
			}
		}

		public override object @new()
		{
			object result = new TPlUTF16BE();
			return result;
		}

		public override object @new(int Shift)
		{
			object result = new TPlUTF16BE(Shift);
			return result;
		}

		public override object @new(bool NoInit)
		{
			object result = new TPlUTF16BE(NoInit);
			return result;
		}

		static MetaClass()
		{
			TPlUTF16BE.MetaClass.fInstance = new TPlUTF16BE.MetaClass();
		}
	}

	public override SBChSConvBase.TPlCharset.MetaClass GetMetaClass()
	{
		return TPlUTF16BE.MetaClass.fInstance;
	}

	public TPlUTF16BE() : base()
	{
		// Sets big-endian at construction as well as in Reset.
		fByteOrderBE = true;
	}

	public TPlUTF16BE(int Shift) : base(Shift)
	{
	}

	public TPlUTF16BE(bool NoInit) : base(NoInit)
	{
	}

	static TPlUTF16BE()
	{
		SBChSConvBase.__Global.RegisterCharset(TPlUTF16BE.MetaClass.Instance as SBChSConvBase.TPlCharset.MetaClass);
	}
}
}

/*
 * Encodes and decodes UTF-32 at four bytes per code point, writing least significant byte first.
 * Decoding reads a four-byte value; a byte order mark picks the order for the values that follow
 * and is returned as 65535. Later values are swapped when big-endian was seen. The static
 * constructor registers the charset's factory.
 */
using System;
using System.IO;
using System.Runtime;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using SBUtils;

namespace SBChSConv {
[StructLayout(LayoutKind.Auto, CharSet=CharSet.Auto)]
public class TPlUTF32 : TPlCustomUTF
{
	internal protected override uint WriteFileHeader()
	{
		uint result;

		// The header is the byte order mark written through the virtual WriteChar, so subclasses
		// control its byte order; the result is the four bytes written.
		WriteChar(65279);
		result = 4;
		return result;
	}

	internal protected virtual void WriteChar(uint Char)
	{
		// Least significant byte first: 128512 becomes 0, 246, 1, 0.
		byte[] Buf = new byte[4];
		Buf[0] = (byte)(Char & 255);
		Buf[1] = (byte)((Char >> 8) & 255);
		Buf[2] = (byte)((Char >> 16) & 255);
		Buf[3] = (byte)((Char >> 24) & 255);
		Buffer.Put(Buf, 0, 4);
	}

	internal protected override string GetAliases()
	{
		string result = "utf-32,utf-32LE,utf32";
		return result;
	}

	public override int ConvertFromUCS(uint Char)
	{
		int result;

		// Values above 1114111 lie outside Unicode and return -1, so the converter applies its
		// error options.
		if (Char > 1114111) {
			result = -1;
		} else {
			WriteChar(Char);
			result = 4;
		}
		return result;
	}

	public override int ConvertToUCS(System.IO.Stream Stream, out uint Char)
	{
		int result;

		bool Success = false;
		Char = Buffer.GetLong(Stream, ref Success);
		if (Success) {
		{
			result = 4;
			if (Char == 65279) {
				fByteOrderBE = false;
				Char = 65535;
			} else if (Char == 4294836224) {
				fByteOrderBE = true;
				Char = 65535;
			} else if (fByteOrderBE) {
				Char = SBChSConv.__Global.SwapLong(Char);
			}
	}

		} else {
		{
			// With fewer than four bytes left, the 65533 marker with a zero result tells the
			// converter to check for end of input.
			Char = 65533;
			result = 0;
	}

		}
		return result;
	}

	public override string GetDescription()
	{
		string result = "Unicode (UTF-32)";
		return result;
	}

	public override SBChSConvBase.TPlCharset.MetaClass GetMetaClass()
	{
		return TPlUTF32.MetaClass.fInstance;
	}

	public TPlUTF32() : base()
	{
	}

	public TPlUTF32(int Shift) : base(Shift)
	{
	}

	public TPlUTF32(bool NoInit) : base(NoInit)
	{
	}

	[StructLayout(LayoutKind.Auto, CharSet=CharSet.Auto)]
	public class MetaClass : TPlCustomUTF.MetaClass
	{
		internal static readonly TPlUTF32.MetaClass fInstance;

		public static TPlUTF32.MetaClass Instance
		{
			get	
			{
				return TPlUTF32.MetaClass.fInstance;
			}
		}

		public MetaClass() : base()
		{
		}

		public override Type ActualType
		{
			get	
			{
				Type result = typeof(TPlUTF32);
				return result;
			}
		}

		public override object @new()
		{
			object result = new TPlUTF32();
			return result;
		}

		public override object @new(int Shift)
		{
			object result = new TPlUTF32(Shift);
			return result;
		}

		public override object @new(bool NoInit)
		{
			object result = new TPlUTF32(NoInit);
			return result;
		}

		static MetaClass()
		{
			TPlUTF32.MetaClass.fInstance = new TPlUTF32.MetaClass();
		}
	}

	static TPlUTF32()
	{
		SBChSConvBase.__Global.RegisterCharset(TPlUTF32.MetaClass.Instance as SBChSConvBase.TPlCharset.MetaClass);
	}
}
}

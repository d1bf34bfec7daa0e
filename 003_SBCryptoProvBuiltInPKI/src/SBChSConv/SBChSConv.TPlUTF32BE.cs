/*
 * Big-endian UTF-32. It swaps each value before handing it to the little-endian writer, so output
 * is most significant byte first. It also keeps the byte order flag set, so inherited decoding
 * swaps input even without a byte order mark.
 */
using System;
using System.Runtime;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using SBUtils;

namespace SBChSConv {
[StructLayout(LayoutKind.Auto, CharSet=CharSet.Auto)]
public class TPlUTF32BE : TPlUTF32
{
	/// <summary>
	/// The base Reset clears the flag, so it is set again afterwards.
	/// </summary>
	internal protected override void Reset()
	{
		base.Reset();
		fByteOrderBE = true;
	}

	internal protected override void WriteChar(uint Char)
	{
		// The header goes through here too, giving bytes 0, 0, 254, 255 for 65279.
		base.WriteChar(SBChSConv.__Global.SwapLong(Char));
	}

	internal protected override string GetAliases()
	{
		string result = "utf-32BE,utf32BE";
		return result;
	}

	public TPlUTF32BE() : base()
	{
		// Sets the flag at construction so decoding starts big-endian before any Reset.
		fByteOrderBE = true;
	}

	public TPlUTF32BE(bool NoInit) : base(NoInit)
	{
	}

	public TPlUTF32BE(int Shift) : base(Shift)
	{
	}

	public override string GetDescription()
	{
		string result = "Unicode (UTF-32 Big Endian)";
		return result;
	}

	public override SBChSConvBase.TPlCharset.MetaClass GetMetaClass()
	{
		return TPlUTF32BE.MetaClass.fInstance;
	}

	[StructLayout(LayoutKind.Auto, CharSet=CharSet.Auto)]
	public class MetaClass : TPlUTF32.MetaClass
	{
		internal static readonly TPlUTF32BE.MetaClass fInstance;

		public static TPlUTF32BE.MetaClass Instance
		{
			get	
			{
				return TPlUTF32BE.MetaClass.fInstance;
			}
		}

		public MetaClass() : base()
		{
		}

		public override Type ActualType
		{
			get	
			{
				Type result = typeof(TPlUTF32BE);
				return result;
			}
		}

		public override object @new()
		{
			object result = new TPlUTF32BE();
			return result;
		}

		public override object @new(int Shift)
		{
			object result = new TPlUTF32BE(Shift);
			return result;
		}

		public override object @new(bool NoInit)
		{
			object result = new TPlUTF32BE(NoInit);
			return result;
		}

		static MetaClass()
		{
			TPlUTF32BE.MetaClass.fInstance = new TPlUTF32BE.MetaClass();
		}
	}

	static TPlUTF32BE()
	{
		SBChSConvBase.__Global.RegisterCharset(TPlUTF32BE.MetaClass.Instance as SBChSConvBase.TPlCharset.MetaClass);
	}
}
}

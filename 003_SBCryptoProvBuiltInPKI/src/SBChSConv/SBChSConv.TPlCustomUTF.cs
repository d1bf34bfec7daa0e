/*
 * Common base for the UTF charsets. It reports the Unicode category and carries the byte order
 * flag that Reset clears. Its nested MetaClass is a singleton factory that builds instances
 * through the matching constructor.
 */
using System;
using System.Runtime;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using SBUtils;
using SBChSConvBase;

namespace SBChSConv {
[StructLayout(LayoutKind.Auto, CharSet=CharSet.Auto)]
public class TPlCustomUTF : TPlCharset
{
	/// <summary>
	/// True when input is read as big-endian; subclasses set it when they see a byte order mark or
	/// by default.
	/// </summary>
	internal bool fByteOrderBE;
	internal protected override void Reset()
	{
		base.Reset();
		fByteOrderBE = false;
	}

	public override string GetCategory()
	{
		string result = "Unicode";
		return result;
	}

	public override TPlCharset.MetaClass GetMetaClass()
	{
		return TPlCustomUTF.MetaClass.fInstance;
	}

	public TPlCustomUTF() : base()
	{
	}

	public TPlCustomUTF(int Shift) : base(Shift)
	{
	}

	public TPlCustomUTF(bool NoInit) : base(NoInit)
	{
	}

	[StructLayout(LayoutKind.Auto, CharSet=CharSet.Auto)]
	public class MetaClass : TPlCharset.MetaClass
	{
		internal static readonly TPlCustomUTF.MetaClass fInstance;

		public static TPlCustomUTF.MetaClass Instance
		{
			get	
			{
				return TPlCustomUTF.MetaClass.fInstance;
			}
		}

		public MetaClass() : base()
		{
		}

		public override Type ActualType
		{
			get	
			{
				Type result = typeof(TPlCustomUTF);
				return result;
			}
		}

		public override object @new()
		{
			object result = new TPlCustomUTF();
			return result;
		}

		public override object @new(int Shift)
		{
			object result = new TPlCustomUTF(Shift);
			return result;
		}

		public override object @new(bool NoInit)
		{
			object result = new TPlCustomUTF(NoInit);
			return result;
		}

		static MetaClass()
		{
			TPlCustomUTF.MetaClass.fInstance = new TPlCustomUTF.MetaClass();
		}
	}
}
}

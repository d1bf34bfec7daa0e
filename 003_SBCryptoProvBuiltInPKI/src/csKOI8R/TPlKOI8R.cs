/*
 * Defines the Cyrillic KOI8-R charset on top of TPlASCII by supplying its aliases, category and
 * description, plus a nested MetaClass singleton that builds instances. The static constructor
 * registers that singleton through RegisterCharset when the type is first used. GetMetaClass
 * returns the same singleton that MetaClass.Instance exposes.
 */
namespace csKOI8R
{
	/// <summary>
	/// The TPlKOI8R type stores information about Cyrillic (KOI8-R) character set.
	/// </summary>
[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
public class TPlKOI8R : SBChSConvBase.TPlASCII
{
	/// <summary>
	/// Reading Instance first runs the MetaClass static constructor, so a non-null fInstance is
	/// registered; the as cast is an upcast to the base metaclass type.
	/// </summary>
	static TPlKOI8R()
	{SBChSConvBase.__Global.RegisterCharset(TPlKOI8R.MetaClass.Instance as SBChSConvBase.TPlCharset.MetaClass);}
	
	
	protected internal override string GetAliases()
	{string Result;
		// Comma-separated alias list with no spaces; the numeric entry is an alias kept as
		// written.
		Result = "koi8-r,csKOI8R,koi,koi8,koi8r,20866";
		return Result;
	}
	
	public override string GetCategory()
	{string Result;
		// The KOI8-RU, KOI8-T, KOI8-U and Mac Cyrillic classes return the same category string.
		Result = "Cyrillic";
		return Result;
	}
	
	public override string GetDescription()
	{string Result;
		Result = "Cyrillic (KOI8-R)";
		return Result;
	}
	
	public override SBChSConvBase.TPlCharset.MetaClass GetMetaClass()
	{SBChSConvBase.TPlCharset.MetaClass Result;
		Result = TPlKOI8R.MetaClass.fInstance;
		return Result;
	}
	
	/// <summary>
	/// Each constructor forwards its argument unchanged to TPlASCII.
	/// </summary>
	public TPlKOI8R() : base()
	{
	}
	
	public TPlKOI8R(int Shift) : base(Shift)
	{
	}
	
	public TPlKOI8R(bool NoInit) : base(NoInit)
	{
	}
	/// <summary>
	/// Hides TPlASCII.MetaClass; fInstance is readonly and is assigned once in the static
	/// constructor.
	/// </summary>
	[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
	public new class MetaClass : SBChSConvBase.TPlASCII.MetaClass
	{internal static readonly TPlKOI8R.MetaClass fInstance;
		public MetaClass() : base()
		{}

		public static MetaClass Instance
		{get {return fInstance;}}
		
		public override System.Type ActualType
		{get {return typeof(TPlKOI8R);}}
		
		static MetaClass()
		{
				fInstance = new TPlKOI8R.MetaClass();
		}
		
		public override object @new()
		{return new TPlKOI8R(); }
		
		public override object @new(int Shift)
		{return new TPlKOI8R(Shift); }
		
		public override object @new(bool NoInit)
		{return new TPlKOI8R(NoInit); }
	}
}

}

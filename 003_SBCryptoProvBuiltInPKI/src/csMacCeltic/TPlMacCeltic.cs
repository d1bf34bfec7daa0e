/*
 * Defines the Celtic (Mac) charset on top of TPlASCII by supplying its aliases, category and
 * description. A nested MetaClass singleton acts as the factory and is the object GetMetaClass
 * returns. The static constructor registers that same singleton through RegisterCharset when the
 * class is first used. C# static constructor rules guarantee the singleton exists before it is
 * registered.
 */
namespace csMacCeltic
{
	/// <summary>
	/// The TPlMacCeltic type stores information about Celtic (Mac) character set.
	/// </summary>
[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
public class TPlMacCeltic : SBChSConvBase.TPlASCII
{
	/// <summary>
	/// MetaClass.Instance triggers the MetaClass static constructor before its value is read, so
	/// fInstance is never null here; the as cast is an upcast.
	/// </summary>
	static TPlMacCeltic()
	{SBChSConvBase.__Global.RegisterCharset(TPlMacCeltic.MetaClass.Instance as SBChSConvBase.TPlCharset.MetaClass);}
	
	
	protected internal override string GetAliases()
	{string Result;
		// The aliases are separated by commas with no spaces.
		Result = "x-mac-celtic,macceltic";
		return Result;
	}
	
	public override string GetCategory()
	{string Result;
		// This category string is shared with the Mac Central European and Mac Croatian classes.
		Result = "Central European";
		return Result;
	}
	
	public override string GetDescription()
	{string Result;
		Result = "Celtic (Mac)";
		return Result;
	}
	
	public override SBChSConvBase.TPlCharset.MetaClass GetMetaClass()
	{SBChSConvBase.TPlCharset.MetaClass Result;
		Result = TPlMacCeltic.MetaClass.fInstance;
		return Result;
	}
	
	/// <summary>
	/// Each constructor passes its argument straight to TPlASCII.
	/// </summary>
	public TPlMacCeltic() : base()
	{
	}
	
	public TPlMacCeltic(int Shift) : base(Shift)
	{
	}
	
	public TPlMacCeltic(bool NoInit) : base(NoInit)
	{
	}
	[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
	public new class MetaClass : SBChSConvBase.TPlASCII.MetaClass
	{internal static readonly TPlMacCeltic.MetaClass fInstance;
		
		public MetaClass() : base()
		{}

		public static MetaClass Instance
		{get {return fInstance;}}
		
		public override System.Type ActualType
		{get {return typeof(TPlMacCeltic);}}
		
		static MetaClass()
		{
				// This runs once, before the first read of fInstance or Instance; readonly keeps
				// the field from being replaced afterwards.
				fInstance = new TPlMacCeltic.MetaClass();
		}
		
		public override object @new()
		{return new TPlMacCeltic(); }
		
		public override object @new(int Shift)
		{return new TPlMacCeltic(Shift); }
		
		public override object @new(bool NoInit)
		{return new TPlMacCeltic(NoInit); }
	}
}

}

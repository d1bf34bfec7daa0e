/*
 * Defines the Cyrillic (Mac) charset as a TPlASCII subclass that supplies its alias list, category
 * and description. Its alias list also carries the entries the other classes in this group do not
 * cover, such as the Mac Ukrainian names, so lookups by those names resolve to this class. A
 * nested MetaClass singleton serves as its factory, and the static constructor registers that
 * singleton through RegisterCharset on first use of the class.
 */
namespace csMacCyrillic
{
	/// <summary>
	/// The TPlMacCyrillic type stores information about Cyrillic (Mac) character set.
	/// </summary>
[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
public class TPlMacCyrillic : SBChSConvBase.TPlASCII
{
	/// <summary>
	/// Instance is read before the call, which runs the MetaClass static constructor, so the
	/// registered object is non-null.
	/// </summary>
	static TPlMacCyrillic()
	{SBChSConvBase.__Global.RegisterCharset(TPlMacCyrillic.MetaClass.Instance as SBChSConvBase.TPlCharset.MetaClass);}
	
	
	protected internal override string GetAliases()
	{string Result;
		// Eight comma-separated aliases with no spaces, which cover both the Mac Cyrillic and the
		// Mac Ukrainian names. Two of these entries are numeric and are kept as written.
		Result = "x-mac-cyrillic,10007,maccyrillic,maccyr,x-mac-ukraine,10017,macukraine,macukr";
		return Result;
	}
	
	public override string GetCategory()
	{string Result;
		Result = "Cyrillic";
		return Result;
	}
	
	public override string GetDescription()
	{string Result;
		Result = "Cyrillic (Mac)";
		return Result;
	}
	
	public override SBChSConvBase.TPlCharset.MetaClass GetMetaClass()
	{SBChSConvBase.TPlCharset.MetaClass Result;
		Result = TPlMacCyrillic.MetaClass.fInstance;
		return Result;
	}
	
	/// <summary>
	/// The constructors pass their argument unchanged to TPlASCII.
	/// </summary>
	public TPlMacCyrillic() : base()
	{
	}
	
	public TPlMacCyrillic(int Shift) : base(Shift)
	{
	}
	
	public TPlMacCyrillic(bool NoInit) : base(NoInit)
	{
	}
	/// <summary>
	/// The new modifier hides the inherited metaclass, giving TPlMacCyrillic its own singleton.
	/// </summary>
	[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
	public new class MetaClass : SBChSConvBase.TPlASCII.MetaClass
	{internal static readonly TPlMacCyrillic.MetaClass fInstance;
		public MetaClass() : base()
		{}

		public static MetaClass Instance
		{get {return fInstance;}}
		
		public override System.Type ActualType
		{get {return typeof(TPlMacCyrillic);}}
		
		static MetaClass()
		{
				fInstance = new TPlMacCyrillic.MetaClass();
		}
		
		public override object @new()
		{return new TPlMacCyrillic(); }
		
		public override object @new(int Shift)
		{return new TPlMacCyrillic(Shift); }
		
		public override object @new(bool NoInit)
		{return new TPlMacCyrillic(NoInit); }
	}
}

}

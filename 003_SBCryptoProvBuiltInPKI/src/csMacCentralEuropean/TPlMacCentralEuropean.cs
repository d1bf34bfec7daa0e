/*
 * Defines the Central European (Mac) charset as a TPlASCII subclass that supplies its alias list,
 * category and description strings. A nested MetaClass singleton creates instances through its
 * @new overloads and reports TPlMacCentralEuropean as ActualType. The static constructor hands the
 * singleton to RegisterCharset on first use of the class, and GetMetaClass returns the same
 * object, so the registered metaclass and an instance's metaclass match.
 */
namespace csMacCentralEuropean
{
	/// <summary>
	/// The TPlMacCentralEuropean type stores information about Central European (Mac) character set.
	/// </summary>
[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
public class TPlMacCentralEuropean : SBChSConvBase.TPlASCII
{
	/// <summary>
	/// Reading Instance first runs the MetaClass static constructor, so the registered singleton is
	/// already built.
	/// </summary>
	static TPlMacCentralEuropean()
	{SBChSConvBase.__Global.RegisterCharset(TPlMacCentralEuropean.MetaClass.Instance as SBChSConvBase.TPlCharset.MetaClass);}
	
	
	protected internal override string GetAliases()
	{string Result;
		// The alias string is the longest in this group, with eight comma-separated entries and no
		// spaces. Of these entries, one is numeric and kept as written.
		Result = "x-mac-ce,mac-ce,x-mac-centeuro,cmac,macce,maccentraleurope,10029,x-mac-latin2";
		return Result;
	}
	
	public override string GetCategory()
	{string Result;
		// The category string matches the one used by the Mac Celtic and Mac Croatian classes.
		Result = "Central European";
		return Result;
	}
	
	public override string GetDescription()
	{string Result;
		Result = "Central European (Mac)";
		return Result;
	}
	
	public override SBChSConvBase.TPlCharset.MetaClass GetMetaClass()
	{SBChSConvBase.TPlCharset.MetaClass Result;
		Result = TPlMacCentralEuropean.MetaClass.fInstance;
		return Result;
	}
	
	/// <summary>
	/// The constructors forward their argument unchanged to TPlASCII.
	/// </summary>
	public TPlMacCentralEuropean() : base()
	{
	}
	
	public TPlMacCentralEuropean(int Shift) : base(Shift)
	{
	}
	
	public TPlMacCentralEuropean(bool NoInit) : base(NoInit)
	{
	}
	/// <summary>
	/// The new modifier hides the inherited MetaClass so that this class has its own readonly
	/// singleton.
	/// </summary>
	[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
	public new class MetaClass : SBChSConvBase.TPlASCII.MetaClass
	{internal static readonly TPlMacCentralEuropean.MetaClass fInstance;
		public MetaClass() : base()
		{}

		public static MetaClass Instance
		{get {return fInstance;}}
		
		public override System.Type ActualType
		{get {return typeof(TPlMacCentralEuropean);}}
		
		static MetaClass()
		{
				fInstance = new TPlMacCentralEuropean.MetaClass();
		}
		
		/// <summary>
		/// Each overload calls the matching constructor, passing Shift or NoInit through unchanged.
		/// </summary>
		public override object @new()
		{return new TPlMacCentralEuropean(); }
		
		public override object @new(int Shift)
		{return new TPlMacCentralEuropean(Shift); }
		
		public override object @new(bool NoInit)
		{return new TPlMacCentralEuropean(NoInit); }
	}
}

}

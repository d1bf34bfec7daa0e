/*
 * Defines the Cyrillic/Russian-Belarusian-Ukrainian KOI8-RU charset as a TPlASCII subclass that
 * supplies its own alias list, category and description. A nested MetaClass keeps one shared
 * instance, and that instance is both what GetMetaClass returns and what the static constructor
 * passes to RegisterCharset. Because that is a static constructor, the registration runs on the
 * first use of TPlKOI8RU.
 */
namespace csKOI8RU
{
	/// <summary>
	/// The TPlKOI8RU type stores information about Cyrillic/Russian-Belarusian-Ukrainian (KOI8-RU) character set.
	/// </summary>
[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
public class TPlKOI8RU : SBChSConvBase.TPlASCII
{
	/// <summary>
	/// Instance is evaluated first, which runs the MetaClass static constructor, so the registered
	/// object is already built.
	/// </summary>
	static TPlKOI8RU()
	{SBChSConvBase.__Global.RegisterCharset(TPlKOI8RU.MetaClass.Instance as SBChSConvBase.TPlCharset.MetaClass);}
	
	
	protected internal override string GetAliases()
	{string Result;
		// Comma-separated aliases with no spaces between entries; this list shares no entry with
		// the KOI8-R or KOI8-U lists.
		Result = "koi8-ru,csKOI8RU,koi8ru";
		return Result;
	}
	
	public override string GetCategory()
	{string Result;
		Result = "Cyrillic";
		return Result;
	}
	
	public override string GetDescription()
	{string Result;
		// The description is a display string; the slashes and hyphens in it are not parsed by any
		// code here.
		Result = "Cyrillic/Russian-Belarusian-Ukrainian (KOI8-RU)";
		return Result;
	}
	
	public override SBChSConvBase.TPlCharset.MetaClass GetMetaClass()
	{SBChSConvBase.TPlCharset.MetaClass Result;
		Result = TPlKOI8RU.MetaClass.fInstance;
		return Result;
	}
	
	/// <summary>
	/// The constructors do nothing beyond passing their argument to TPlASCII.
	/// </summary>
	public TPlKOI8RU() : base()
	{
	}
	
	public TPlKOI8RU(int Shift) : base(Shift)
	{
	}
	
	public TPlKOI8RU(bool NoInit) : base(NoInit)
	{
	}
	/// <summary>
	/// The new modifier hides the inherited MetaClass so that this nested type supplies its own
	/// singleton and factory overrides.
	/// </summary>
	[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
	public new class MetaClass : SBChSConvBase.TPlASCII.MetaClass
	{internal static readonly TPlKOI8RU.MetaClass fInstance;
		public MetaClass() : base()
		{}

		public static MetaClass Instance
		{get {return fInstance;}}
		
		public override System.Type ActualType
		{get {return typeof(TPlKOI8RU);}}
		
		static MetaClass()
		{
				fInstance = new TPlKOI8RU.MetaClass();
		}
		
		public override object @new()
		{return new TPlKOI8RU(); }
		
		public override object @new(int Shift)
		{return new TPlKOI8RU(Shift); }
		
		public override object @new(bool NoInit)
		{return new TPlKOI8RU(NoInit); }
	}
}

}

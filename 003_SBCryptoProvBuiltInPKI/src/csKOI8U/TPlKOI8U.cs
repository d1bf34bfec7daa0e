/*
 * Defines the Cyrillic/Ukrainian KOI8-U charset as a TPlASCII subclass that supplies its alias
 * list, category and description. A nested MetaClass singleton serves as its factory and type
 * descriptor, and GetMetaClass returns that singleton. The static constructor passes the singleton
 * to RegisterCharset when the class is first used, so an instance and the registration refer to
 * one metaclass object.
 */
namespace csKOI8U
{
	/// <summary>
	/// The TPlKOI8U type stores information about Cyrillic/Ukrainian (KOI8-U) character set.
	/// </summary>
[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
public class TPlKOI8U : SBChSConvBase.TPlASCII
{
	/// <summary>
	/// Accessing Instance first runs the MetaClass static constructor, so fInstance is set before
	/// it is registered.
	/// </summary>
	static TPlKOI8U()
	{SBChSConvBase.__Global.RegisterCharset(TPlKOI8U.MetaClass.Instance as SBChSConvBase.TPlCharset.MetaClass);}
	
	
	protected internal override string GetAliases()
	{string Result;
		// Comma-separated aliases with no spaces; the numeric entry is kept as written.
		Result = "koi8-u,csKOI8U,koi8u,21866";
		return Result;
	}
	
	public override string GetCategory()
	{string Result;
		Result = "Cyrillic";
		return Result;
	}
	
	public override string GetDescription()
	{string Result;
		Result = "Cyrillic/Ukrainian (KOI8-U)";
		return Result;
	}
	
	public override SBChSConvBase.TPlCharset.MetaClass GetMetaClass()
	{SBChSConvBase.TPlCharset.MetaClass Result;
		Result = TPlKOI8U.MetaClass.fInstance;
		return Result;
	}
	
	/// <summary>
	/// The constructors forward their argument to TPlASCII and add no state.
	/// </summary>
	public TPlKOI8U() : base()
	{
	}
	
	public TPlKOI8U(int Shift) : base(Shift)
	{
	}
	
	public TPlKOI8U(bool NoInit) : base(NoInit)
	{
	}
	/// <summary>
	/// The new modifier hides the base MetaClass, giving this class its own singleton.
	/// </summary>
	[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
	public new class MetaClass : SBChSConvBase.TPlASCII.MetaClass
	{internal static readonly TPlKOI8U.MetaClass fInstance;
		public MetaClass() : base()
		{}

		public static MetaClass Instance
		{get {return fInstance;}}
		
		public override System.Type ActualType
		{get {return typeof(TPlKOI8U);}}
		
		static MetaClass()
		{
				fInstance = new TPlKOI8U.MetaClass();
		}
		
		public override object @new()
		{return new TPlKOI8U(); }
		
		public override object @new(int Shift)
		{return new TPlKOI8U(Shift); }
		
		public override object @new(bool NoInit)
		{return new TPlKOI8U(NoInit); }
	}
}

}

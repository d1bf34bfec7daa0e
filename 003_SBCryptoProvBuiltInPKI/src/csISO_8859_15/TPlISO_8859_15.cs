/*
 * Defines the Western European (ISO-8859-15) charset on top of TPlASCII by supplying its alias
 * list, category and description strings, plus a nested MetaClass singleton that builds instances.
 * The static constructor passes that singleton to RegisterCharset. C# runs a static constructor
 * only on first use of the type, so registration happens when the class is first touched.
 * GetMetaClass and MetaClass.Instance return the same object, so lookups by type and by instance
 * agree.
 */
namespace csISO_8859_15
{
	/// <summary>
	/// The TPlISO_8859_15 type stores information about Western European (ISO-8859-15) character set.
	/// </summary>
[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
public class TPlISO_8859_15 : SBChSConvBase.TPlASCII
{
	/// <summary>
	/// Reading MetaClass.Instance first runs the MetaClass static constructor, so fInstance is
	/// already set when it is registered; the as cast is only an upcast to the base metaclass type.
	/// </summary>
	static TPlISO_8859_15()
	{SBChSConvBase.__Global.RegisterCharset(TPlISO_8859_15.MetaClass.Instance as SBChSConvBase.TPlCharset.MetaClass);}
	
	
	protected internal override string GetAliases()
	{string Result;
		// The aliases are one comma-separated string with no spaces between entries.
		Result = "iso-8859-15,iso_8859-15:1998,iso_8859-15,latin9,l9,Latin-9";
		return Result;
	}
	
	public override string GetCategory()
	{string Result;
		Result = "Western European";
		return Result;
	}
	
	public override string GetDescription()
	{string Result;
		Result = "Western European (ISO-8859-15)";
		return Result;
	}
	
	public override SBChSConvBase.TPlCharset.MetaClass GetMetaClass()
	{SBChSConvBase.TPlCharset.MetaClass Result;
		Result = TPlISO_8859_15.MetaClass.fInstance;
		return Result;
	}
	
	public TPlISO_8859_15() : base()
	{
	}
	
	public TPlISO_8859_15(int Shift) : base(Shift)
	{
	}
	
	public TPlISO_8859_15(bool NoInit) : base(NoInit)
	{
	}
	/// <summary>
	/// Hides the inherited MetaClass with new, so TPlISO_8859_15.MetaClass names this factory
	/// rather than the TPlASCII one.
	/// </summary>
	[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
	public new class MetaClass : SBChSConvBase.TPlASCII.MetaClass
	{internal static readonly TPlISO_8859_15.MetaClass fInstance;
		public MetaClass() : base()
		{}

		public static MetaClass Instance
		{get {return fInstance;}}
		
		public override System.Type ActualType
		{get {return typeof(TPlISO_8859_15);}}
		
		/// <summary>
		/// This runs once per application domain before fInstance or Instance is first read, which
		/// makes fInstance the only metaclass object this class creates.
		/// </summary>
		static MetaClass()
		{
				fInstance = new TPlISO_8859_15.MetaClass();
		}
		
		public override object @new()
		{return new TPlISO_8859_15(); }
		
		public override object @new(int Shift)
		{return new TPlISO_8859_15(Shift); }
		
		public override object @new(bool NoInit)
		{return new TPlISO_8859_15(NoInit); }
	}
}

}

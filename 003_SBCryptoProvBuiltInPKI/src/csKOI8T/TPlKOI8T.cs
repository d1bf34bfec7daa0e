/*
 * Defines the Cyrillic/Tajik KOI8-T charset on top of TPlASCII, supplying a single alias, a
 * category and a description. A nested MetaClass singleton builds instances through its @new
 * overloads, and GetMetaClass returns the same singleton. The static constructor registers that
 * singleton through RegisterCharset on first use of the class.
 */
namespace csKOI8T
{
	/// <summary>
	/// The TPlKOI8T type stores information about Cyrillic/Tajik (KOI8-T) character set.
	/// </summary>
[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
public class TPlKOI8T : SBChSConvBase.TPlASCII
{
	/// <summary>
	/// Reading Instance runs the MetaClass static constructor first, so the object registered here
	/// is non-null.
	/// </summary>
	static TPlKOI8T()
	{SBChSConvBase.__Global.RegisterCharset(TPlKOI8T.MetaClass.Instance as SBChSConvBase.TPlCharset.MetaClass);}
	
	
	protected internal override string GetAliases()
	{string Result;
		// The alias list has just one entry, so it contains no comma.
		Result = "koi8-t";
		return Result;
	}
	
	public override string GetCategory()
	{string Result;
		Result = "Cyrillic";
		return Result;
	}
	
	public override string GetDescription()
	{string Result;
		Result = "Cyrillic/Tajik (KOI8-T)";
		return Result;
	}
	
	public override SBChSConvBase.TPlCharset.MetaClass GetMetaClass()
	{SBChSConvBase.TPlCharset.MetaClass Result;
		Result = TPlKOI8T.MetaClass.fInstance;
		return Result;
	}
	
	/// <summary>
	/// Each constructor forwards its argument unchanged to TPlASCII.
	/// </summary>
	public TPlKOI8T() : base()
	{
	}
	
	public TPlKOI8T(int Shift) : base(Shift)
	{
	}
	
	public TPlKOI8T(bool NoInit) : base(NoInit)
	{
	}
	/// <summary>
	/// Hides TPlASCII.MetaClass; readonly fInstance is assigned only in the static constructor
	/// below.
	/// </summary>
	[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
	public new class MetaClass : SBChSConvBase.TPlASCII.MetaClass
	{internal static readonly TPlKOI8T.MetaClass fInstance;
		
		public MetaClass() : base()
		{}

		public static MetaClass Instance
		{get {return fInstance;}}
		
		/// <summary>
		/// Reports TPlKOI8T as the class that this metaclass creates.
		/// </summary>
		public override System.Type ActualType
		{get {return typeof(TPlKOI8T);}}
		
		static MetaClass()
		{
				fInstance = new TPlKOI8T.MetaClass();
		}
		
		/// <summary>
		/// The three overloads mirror the three constructors.
		/// </summary>
		public override object @new()
		{return new TPlKOI8T(); }
		
		public override object @new(int Shift)
		{return new TPlKOI8T(Shift); }
		
		public override object @new(bool NoInit)
		{return new TPlKOI8T(NoInit); }
	}
}

}

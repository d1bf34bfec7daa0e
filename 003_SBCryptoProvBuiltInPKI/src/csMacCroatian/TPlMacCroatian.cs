/*
 * Defines the Croatian (Mac) charset on top of TPlASCII by supplying its aliases, category and
 * description. A nested MetaClass singleton builds instances and is what GetMetaClass returns. The
 * class static constructor registers that singleton through RegisterCharset the first time
 * TPlMacCroatian is used, and the MetaClass static constructor has already run by then because the
 * registration reads Instance.
 */
namespace csMacCroatian
{
	/// <summary>
	/// The TPlMacCroatian type stores information about Croatian (Mac) character set.
	/// </summary>
[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
public class TPlMacCroatian : SBChSConvBase.TPlASCII
{
	/// <summary>
	/// The as cast converts the singleton to the base metaclass type that RegisterCharset takes; as
	/// an upcast it always succeeds.
	/// </summary>
	static TPlMacCroatian()
	{SBChSConvBase.__Global.RegisterCharset(TPlMacCroatian.MetaClass.Instance as SBChSConvBase.TPlCharset.MetaClass);}
	
	
	protected internal override string GetAliases()
	{string Result;
		// Three comma-separated aliases with no spaces, including one numeric entry kept as
		// written.
		Result = "x-mac-croatian,10082,maccroatian";
		return Result;
	}
	
	public override string GetCategory()
	{string Result;
		Result = "Central European";
		return Result;
	}
	
	public override string GetDescription()
	{string Result;
		Result = "Croatian (Mac)";
		return Result;
	}
	
	public override SBChSConvBase.TPlCharset.MetaClass GetMetaClass()
	{SBChSConvBase.TPlCharset.MetaClass Result;
		Result = TPlMacCroatian.MetaClass.fInstance;
		return Result;
	}
	
	/// <summary>
	/// Each constructor forwards its argument to TPlASCII without adding state.
	/// </summary>
	public TPlMacCroatian() : base()
	{
	}
	
	public TPlMacCroatian(int Shift) : base(Shift)
	{
	}
	
	public TPlMacCroatian(bool NoInit) : base(NoInit)
	{
	}
	/// <summary>
	/// Hides TPlASCII.MetaClass; fInstance is readonly and assigned once.
	/// </summary>
	[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
	public new class MetaClass : SBChSConvBase.TPlASCII.MetaClass
	{internal static readonly TPlMacCroatian.MetaClass fInstance;
		
		public MetaClass() : base()
		{}

		public static MetaClass Instance
		{get {return fInstance;}}
		
		/// <summary>
		/// Reports TPlMacCroatian as the type this metaclass creates.
		/// </summary>
		public override System.Type ActualType
		{get {return typeof(TPlMacCroatian);}}
		
		static MetaClass()
		{
				fInstance = new TPlMacCroatian.MetaClass();
		}
		
		/// <summary>
		/// The three overloads mirror the three constructors.
		/// </summary>
		public override object @new()
		{return new TPlMacCroatian(); }
		
		public override object @new(int Shift)
		{return new TPlMacCroatian(Shift); }
		
		public override object @new(bool NoInit)
		{return new TPlMacCroatian(NoInit); }
	}
}

}

/*
 * Declares the Japanese JIS X 0201 charset class on top of TPlASCII, with a nested MetaClass
 * singleton that creates instances through its @new overloads. It has no static constructor and
 * does not call RegisterCharset. It also overrides no alias, category or description member, so
 * those come from TPlASCII.
 */
namespace csJIS_0201
{
	/// <summary>
	/// The TPlJIS_0201 type stores information about Japanese character set.
	/// </summary>
[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
public class TPlJIS_0201 : SBChSConvBase.TPlASCII
{
	
	
	/// <summary>
	/// Returns the singleton that is built in the MetaClass static constructor.
	/// </summary>
	public override SBChSConvBase.TPlCharset.MetaClass GetMetaClass()
	{SBChSConvBase.TPlCharset.MetaClass Result;
		Result = TPlJIS_0201.MetaClass.fInstance;
		return Result;
	}
	
	/// <summary>
	/// Each constructor passes its argument unchanged to TPlASCII.
	/// </summary>
	public TPlJIS_0201() : base()
	{
	}
	
	public TPlJIS_0201(int Shift) : base(Shift)
	{
	}
	
	public TPlJIS_0201(bool NoInit) : base(NoInit)
	{
	}
	[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
	public new class MetaClass : SBChSConvBase.TPlASCII.MetaClass
	{internal static readonly TPlJIS_0201.MetaClass fInstance;
		public MetaClass() : base()
		{}

		public static MetaClass Instance
		{get {return fInstance;}}
		
		public override System.Type ActualType
		{get {return typeof(TPlJIS_0201);}}
		
		static MetaClass()
		{
				fInstance = new TPlJIS_0201.MetaClass();
		}
		
		/// <summary>
		/// The overloads mirror the three constructors one for one.
		/// </summary>
		public override object @new()
		{return new TPlJIS_0201(); }
		
		public override object @new(int Shift)
		{return new TPlJIS_0201(Shift); }
		
		public override object @new(bool NoInit)
		{return new TPlJIS_0201(NoInit); }
	}
}

}

/*
 * Defines a table-based charset type and its metaclass. Every instance reports the same shared
 * MetaClass object, and that metaclass creates new instances through @new overloads that match the
 * type's three constructors.
 */
namespace csJIS_0212
{
	/// <summary>
	/// The TPlJIS_0212 type stores information about the Japanese supplementary character set (JIS X 0212).
	/// </summary>
[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
public class TPlJIS_0212 : SBChSConvBase.TPlTableCharset
{
	
	
	public override SBChSConvBase.TPlCharset.MetaClass GetMetaClass()
	{SBChSConvBase.TPlCharset.MetaClass Result;
		Result = TPlJIS_0212.MetaClass.fInstance;
		return Result;
	}
	
	public TPlJIS_0212() : base()
	{
	}
	
	public TPlJIS_0212(int Shift) : base(Shift)
	{
	}
	
	public TPlJIS_0212(bool NoInit) : base(NoInit)
	{
	}
	[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
	public new class MetaClass : SBChSConvBase.TPlTableCharset.MetaClass
	{internal static readonly TPlJIS_0212.MetaClass fInstance;
		public MetaClass() : base()
		{}

		public static MetaClass Instance
		{get {return fInstance;}}
		
		public override System.Type ActualType
		{get {return typeof(TPlJIS_0212);}}
		
		/// <summary>
		/// Runs before fInstance is first read, through Instance or GetMetaClass, so neither
		/// returns null.
		/// </summary>
		static MetaClass()
		{
				fInstance = new TPlJIS_0212.MetaClass();
		}
		
		public override object @new()
		{return new TPlJIS_0212(); }
		
		public override object @new(int Shift)
		{return new TPlJIS_0212(Shift); }
		
		public override object @new(bool NoInit)
		{return new TPlJIS_0212(NoInit); }
	}
}

}

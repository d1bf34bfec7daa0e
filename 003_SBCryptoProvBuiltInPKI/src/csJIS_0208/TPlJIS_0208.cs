/*
 * Declares the Japanese JIS X 0208 charset class as a TPlTableCharset subclass, with a nested
 * MetaClass singleton that builds instances. It has no static constructor and does not call
 * RegisterCharset, and it overrides no alias, category or description member, so those come from
 * TPlTableCharset.
 */
namespace csJIS_0208
{
	/// <summary>
	/// The TPlJIS_0208 type stores information about Japanese character set.
	/// </summary>
[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
public class TPlJIS_0208 : SBChSConvBase.TPlTableCharset
{
	
	
	/// <summary>
	/// Returns the same object as MetaClass.Instance.
	/// </summary>
	public override SBChSConvBase.TPlCharset.MetaClass GetMetaClass()
	{SBChSConvBase.TPlCharset.MetaClass Result;
		Result = TPlJIS_0208.MetaClass.fInstance;
		return Result;
	}
	
	/// <summary>
	/// The constructors only forward their argument to the TPlTableCharset constructor with the
	/// same signature.
	/// </summary>
	public TPlJIS_0208() : base()
	{
	}
	
	public TPlJIS_0208(int Shift) : base(Shift)
	{
	}
	
	public TPlJIS_0208(bool NoInit) : base(NoInit)
	{
	}
	/// <summary>
	/// The new modifier hides the base metaclass so this class gets its own singleton.
	/// </summary>
	[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
	public new class MetaClass : SBChSConvBase.TPlTableCharset.MetaClass
	{internal static readonly TPlJIS_0208.MetaClass fInstance;
		public MetaClass() : base()
		{}

		public static MetaClass Instance
		{get {return fInstance;}}
		
		public override System.Type ActualType
		{get {return typeof(TPlJIS_0208);}}
		
		static MetaClass()
		{
				fInstance = new TPlJIS_0208.MetaClass();
		}
		
		public override object @new()
		{return new TPlJIS_0208(); }
		
		public override object @new(int Shift)
		{return new TPlJIS_0208(Shift); }
		
		public override object @new(bool NoInit)
		{return new TPlJIS_0208(NoInit); }
	}
}

}

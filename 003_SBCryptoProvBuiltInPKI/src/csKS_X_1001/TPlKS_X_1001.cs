/*
 * Declares the Korean KS X 1001 charset class as a TPlTableCharset subclass, with a nested
 * MetaClass singleton that builds instances. It has no static constructor and does not call
 * RegisterCharset, and it overrides no alias, category or description member, so those come from
 * TPlTableCharset.
 */
namespace csKS_X_1001
{
	/// <summary>
	/// The TPlKS_X_1001 type stores information about Korean character set.
	/// </summary>
[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
public class TPlKS_X_1001 : SBChSConvBase.TPlTableCharset
{
	
	
	/// <summary>
	/// Returns the same singleton that MetaClass.Instance exposes.
	/// </summary>
	public override SBChSConvBase.TPlCharset.MetaClass GetMetaClass()
	{SBChSConvBase.TPlCharset.MetaClass Result;
		Result = TPlKS_X_1001.MetaClass.fInstance;
		return Result;
	}
	
	/// <summary>
	/// The constructors forward their argument unchanged to TPlTableCharset.
	/// </summary>
	public TPlKS_X_1001() : base()
	{
	}
	
	public TPlKS_X_1001(int Shift) : base(Shift)
	{
	}
	
	public TPlKS_X_1001(bool NoInit) : base(NoInit)
	{
	}
	/// <summary>
	/// Hides the inherited metaclass; fInstance is created once in the static constructor.
	/// </summary>
	[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
	public new class MetaClass : SBChSConvBase.TPlTableCharset.MetaClass
	{internal static readonly TPlKS_X_1001.MetaClass fInstance;
		public MetaClass() : base()
		{}

		public static MetaClass Instance
		{get {return fInstance;}}
		
		public override System.Type ActualType
		{get {return typeof(TPlKS_X_1001);}}
		
		static MetaClass()
		{
				fInstance = new TPlKS_X_1001.MetaClass();
		}
		
		public override object @new()
		{return new TPlKS_X_1001(); }
		
		public override object @new(int Shift)
		{return new TPlKS_X_1001(Shift); }
		
		public override object @new(bool NoInit)
		{return new TPlKS_X_1001(NoInit); }
	}
}

}

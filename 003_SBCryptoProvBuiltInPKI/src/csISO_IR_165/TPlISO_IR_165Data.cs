/*
 * Declares the Chinese Simplified (ISO-IR-165) data class as a TPlTableCharset subclass with a
 * nested MetaClass singleton that builds instances. It has no static constructor and overrides no
 * alias, category or description member, so it does not register itself and inherits those members
 * from TPlTableCharset.
 */
namespace csISO_IR_165
{
	/// <summary>
	/// The TPlISO_IR_165Data type stores information about Chinese Simplified (ISO-IR-165) character set.
	/// </summary>
[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
public class TPlISO_IR_165Data : SBChSConvBase.TPlTableCharset
{
	
	
	/// <summary>
	/// Returns the same fInstance that MetaClass.Instance exposes.
	/// </summary>
	public override SBChSConvBase.TPlCharset.MetaClass GetMetaClass()
	{SBChSConvBase.TPlCharset.MetaClass Result;
		Result = TPlISO_IR_165Data.MetaClass.fInstance;
		return Result;
	}
	
	/// <summary>
	/// The constructors forward their argument unchanged to TPlTableCharset.
	/// </summary>
	public TPlISO_IR_165Data() : base()
	{
	}
	
	public TPlISO_IR_165Data(int Shift) : base(Shift)
	{
	}
	
	public TPlISO_IR_165Data(bool NoInit) : base(NoInit)
	{
	}
	[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
	public new class MetaClass : SBChSConvBase.TPlTableCharset.MetaClass
	{internal static readonly TPlISO_IR_165Data.MetaClass fInstance;
		public MetaClass() : base()
		{}

		public static MetaClass Instance
		{get {return fInstance;}}
		
		public override System.Type ActualType
		{get {return typeof(TPlISO_IR_165Data);}}
		
		static MetaClass()
		{
				fInstance = new TPlISO_IR_165Data.MetaClass();
		}
		
		public override object @new()
		{return new TPlISO_IR_165Data(); }
		
		public override object @new(int Shift)
		{return new TPlISO_IR_165Data(Shift); }
		
		public override object @new(bool NoInit)
		{return new TPlISO_IR_165Data(NoInit); }
	}
}

}

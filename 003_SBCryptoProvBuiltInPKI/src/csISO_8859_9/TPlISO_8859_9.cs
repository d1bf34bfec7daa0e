/*
 * Defines the Turkish (ISO-8859-9) charset as a TPlASCII subclass that supplies its alias list,
 * category and description. A nested MetaClass singleton acts as this charset's factory and type
 * descriptor. The static constructor registers that singleton through RegisterCharset when the
 * class is first used. GetMetaClass hands back the same singleton, so an instance and its type
 * resolve to one metaclass object.
 */
namespace csISO_8859_9
{
	/// <summary>
	/// The TPlISO_8859_9 type stores information about Turkish (ISO-8859-9) character set.
	/// </summary>
[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
public class TPlISO_8859_9 : SBChSConvBase.TPlASCII
{
	/// <summary>
	/// Touching MetaClass.Instance runs MetaClass's static constructor before this call, so
	/// fInstance is set at registration time.
	/// </summary>
	static TPlISO_8859_9()
	{SBChSConvBase.__Global.RegisterCharset(TPlISO_8859_9.MetaClass.Instance as SBChSConvBase.TPlCharset.MetaClass);}
	
	
	protected internal override string GetAliases()
	{string Result;
		// Comma-separated aliases with no spaces; the list mixes textual names with a purely
		// numeric entry, kept as written.
		Result = "iso-8859-9,csISOLatin5,ISO_8859-9,ISO_8859-9:1989,iso-ir-148,l5,latin5,28599";
		return Result;
	}
	
	public override string GetCategory()
	{string Result;
		Result = "South European";
		return Result;
	}
	
	public override string GetDescription()
	{string Result;
		Result = "Turkish (ISO-8859-9)";
		return Result;
	}
	
	public override SBChSConvBase.TPlCharset.MetaClass GetMetaClass()
	{SBChSConvBase.TPlCharset.MetaClass Result;
		Result = TPlISO_8859_9.MetaClass.fInstance;
		return Result;
	}
	
	/// <summary>
	/// Each constructor passes its argument straight to TPlASCII and does no other work.
	/// </summary>
	public TPlISO_8859_9() : base()
	{
	}
	
	public TPlISO_8859_9(int Shift) : base(Shift)
	{
	}
	
	public TPlISO_8859_9(bool NoInit) : base(NoInit)
	{
	}
	/// <summary>
	/// Hides the inherited MetaClass; fInstance is readonly and assigned only in the static
	/// constructor below.
	/// </summary>
	[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
	public new class MetaClass : SBChSConvBase.TPlASCII.MetaClass
	{internal static readonly TPlISO_8859_9.MetaClass fInstance;
		
		public MetaClass() : base()
		{}

		public static MetaClass Instance
		{get {return fInstance;}}
		
		/// <summary>
		/// Names the concrete class that this metaclass builds.
		/// </summary>
		public override System.Type ActualType
		{get {return typeof(TPlISO_8859_9);}}
		
		static MetaClass()
		{
				fInstance = new TPlISO_8859_9.MetaClass();
		}
		
		public override object @new()
		{return new TPlISO_8859_9(); }
		
		public override object @new(int Shift)
		{return new TPlISO_8859_9(Shift); }
		
		public override object @new(bool NoInit)
		{return new TPlISO_8859_9(NoInit); }
	}
}

}

/*
 * Defines the Romanian (ISO-8859-16) charset as a TPlASCII subclass that overrides only the alias,
 * category and description strings and the metaclass lookup. A nested MetaClass keeps one shared
 * instance and creates charset objects through its @new overloads. The class static constructor
 * hands that instance to RegisterCharset the first time the type is used. GetMetaClass returns the
 * same fInstance that Instance exposes.
 */
namespace csISO_8859_16
{
	/// <summary>
	/// The TPlISO_8859_16 type stores information about Romanian (ISO-8859-16) character set.
	/// </summary>
[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
public class TPlISO_8859_16 : SBChSConvBase.TPlASCII
{
	/// <summary>
	/// Instance is read before registration, which runs the MetaClass static constructor first, so
	/// the object passed in is never null.
	/// </summary>
	static TPlISO_8859_16()
	{SBChSConvBase.__Global.RegisterCharset(TPlISO_8859_16.MetaClass.Instance as SBChSConvBase.TPlCharset.MetaClass);}
	
	
	protected internal override string GetAliases()
	{string Result;
		// Comma-separated alias list with no spaces between entries.
		Result = "iso-8859-16,iso_8859-16:2001,iso_8859-16,latin10,l10,iso-ir-226";
		return Result;
	}
	
	public override string GetCategory()
	{string Result;
		// This category string is the same one the Turkish ISO-8859-9 class returns.
		Result = "South European";
		return Result;
	}
	
	public override string GetDescription()
	{string Result;
		Result = "Romanian (ISO-8859-16)";
		return Result;
	}
	
	public override SBChSConvBase.TPlCharset.MetaClass GetMetaClass()
	{SBChSConvBase.TPlCharset.MetaClass Result;
		Result = TPlISO_8859_16.MetaClass.fInstance;
		return Result;
	}
	
	/// <summary>
	/// The constructors add nothing of their own; each one forwards to the TPlASCII constructor
	/// with the same signature.
	/// </summary>
	public TPlISO_8859_16() : base()
	{
	}
	
	public TPlISO_8859_16(int Shift) : base(Shift)
	{
	}
	
	public TPlISO_8859_16(bool NoInit) : base(NoInit)
	{
	}
	/// <summary>
	/// The new modifier hides TPlASCII.MetaClass, so this nested type gets its own singleton and
	/// its own factory overrides.
	/// </summary>
	[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
	public new class MetaClass : SBChSConvBase.TPlASCII.MetaClass
	{internal static readonly TPlISO_8859_16.MetaClass fInstance;
		
		public MetaClass() : base()
		{}

		public static MetaClass Instance
		{get {return fInstance;}}
		
		public override System.Type ActualType
		{get {return typeof(TPlISO_8859_16);}}
		
		static MetaClass()
		{
				fInstance = new TPlISO_8859_16.MetaClass();
		}
		
		/// <summary>
		/// Mirrors the parameterless constructor; the two overloads below mirror the Shift and
		/// NoInit constructors.
		/// </summary>
		public override object @new()
		{return new TPlISO_8859_16(); }
		
		public override object @new(int Shift)
		{return new TPlISO_8859_16(Shift); }
		
		public override object @new(bool NoInit)
		{return new TPlISO_8859_16(NoInit); }
	}
}

}

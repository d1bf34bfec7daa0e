/*
 * Defines the Mac Icelandic charset by subclassing TPlASCII and overriding only aliases, category,
 * description and metaclass, so no conversion logic differs from TPlASCII. A nested MetaClass
 * singleton acts as the factory, and the static constructor hands it to the global registry.
 */
namespace csMacIcelandic
{
	using System;
	
	using SBChSConvBase;
	
	public class TPlMacIcelandic : TPlASCII
	{
		protected internal override string GetAliases()
		{
			string result = "x-mac-icelandic,10079,maciceland";
			return result;
		}
		
		public override string GetCategory()
		{
			string result = "Central European";
			return result;
		}
		
		public override string GetDescription()
		{
			string result = "Icelandic (Mac)";
			return result;
		}
		
		public override TPlCharset.MetaClass GetMetaClass()
		{
			return MetaClass.fInstance;
		}
		
		public TPlMacIcelandic() : base()
		{
		}
		
		public TPlMacIcelandic(int Shift) : base(Shift)
		{
		}
		
		public TPlMacIcelandic(bool NoInit) : base(NoInit)
		{
		}
		
		public new class MetaClass : TPlASCII.MetaClass
		{
			public MetaClass() : base()
			{
			}
			
			public static MetaClass Instance
			{
				get
				{
					return fInstance;
				}
			}
			
			public override Type ActualType
			{
				get
				{
					return typeof(TPlMacIcelandic);
				}
			}
			
			public override object @new()
			{
				object result = new TPlMacIcelandic();
				return result;
			}
			
			public override object @new(int Shift)
			{
				object result = new TPlMacIcelandic(Shift);
				return result;
			}
			
			public override object @new(bool NoInit)
			{
				object result = new TPlMacIcelandic(NoInit);
				return result;
			}
			
			internal static readonly MetaClass fInstance;
			
			static MetaClass()
			{
				fInstance = new MetaClass();
			}
		}
		
		/// <summary>
		/// The C# runtime runs this once, on first use of TPlMacIcelandic; reading
		/// TPlMacIcelandic.MetaClass.Instance alone does not cause registration.
		/// </summary>
		static TPlMacIcelandic()
		{
			SBChSConvBase.__Global.RegisterCharset(TPlMacIcelandic.MetaClass.Instance);
		}
	}
}

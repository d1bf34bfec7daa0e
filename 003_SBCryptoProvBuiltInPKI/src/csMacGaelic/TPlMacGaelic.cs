/*
 * Defines a charset named x-mac-gaelic or macgaelic that overrides only its names, category,
 * description and metaclass, so every byte conversion is exactly what TPlASCII does. The nested
 * MetaClass is the type's factory, and the static constructor adds it to the global charset
 * registry.
 */
namespace csMacGaelic
{
	using System;
	
	using SBChSConvBase;
	
	public class TPlMacGaelic : TPlASCII
	{
		protected internal override string GetAliases()
		{
			string result = "x-mac-gaelic,macgaelic";
			return result;
		}
		
		public override string GetCategory()
		{
			string result = "North European";
			return result;
		}
		
		public override string GetDescription()
		{
			string result = "Gaelic (Mac)";
			return result;
		}
		
		public override TPlCharset.MetaClass GetMetaClass()
		{
			return MetaClass.fInstance;
		}
		
		public TPlMacGaelic() : base()
		{
		}
		
		public TPlMacGaelic(int Shift) : base(Shift)
		{
		}
		
		public TPlMacGaelic(bool NoInit) : base(NoInit)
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
					return typeof(TPlMacGaelic);
				}
			}
			
			public override object @new()
			{
				object result = new TPlMacGaelic();
				return result;
			}
			
			public override object @new(int Shift)
			{
				object result = new TPlMacGaelic(Shift);
				return result;
			}
			
			public override object @new(bool NoInit)
			{
				object result = new TPlMacGaelic(NoInit);
				return result;
			}
			
			internal static readonly MetaClass fInstance;
			
			static MetaClass()
			{
				fInstance = new MetaClass();
			}
		}
		
		/// <summary>
		/// Runs on first use of TPlMacGaelic itself; reading only MetaClass.Instance does not
		/// trigger it, so the charset is not registered by that alone.
		/// </summary>
		static TPlMacGaelic()
		{
			SBChSConvBase.__Global.RegisterCharset(TPlMacGaelic.MetaClass.Instance);
		}
	}
}

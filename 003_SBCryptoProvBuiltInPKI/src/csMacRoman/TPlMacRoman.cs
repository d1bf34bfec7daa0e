/*
 * Defines the Mac Roman charset, whose aliases include macintosh and 10000, as a TPlASCII subclass
 * that overrides only names, category, description and metaclass. Conversion is therefore exactly
 * TPlASCII's. The nested MetaClass singleton is the factory, and the static constructor registers
 * it globally.
 */
namespace csMacRoman
{
	using System;
	
	using SBChSConvBase;
	
	public class TPlMacRoman : TPlASCII
	{
		protected internal override string GetAliases()
		{
			string result = "macintosh,x-mac-roman,csMacintosh,mac,macroman,applemac,10000";
			return result;
		}
		
		public override string GetCategory()
		{
			string result = "Western European";
			return result;
		}
		
		public override string GetDescription()
		{
			string result = "Roman (Mac)";
			return result;
		}
		
		public override TPlCharset.MetaClass GetMetaClass()
		{
			return MetaClass.fInstance;
		}
		
		public TPlMacRoman() : base()
		{
		}
		
		public TPlMacRoman(int Shift) : base(Shift)
		{
		}
		
		public TPlMacRoman(bool NoInit) : base(NoInit)
		{
		}
		
		/// <summary>
		/// Hides TPlASCII.MetaClass with new; the singleton held in fInstance is what GetMetaClass
		/// returns and what is registered below.
		/// </summary>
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
					return typeof(TPlMacRoman);
				}
			}
			
			public override object @new()
			{
				object result = new TPlMacRoman();
				return result;
			}
			
			public override object @new(int Shift)
			{
				object result = new TPlMacRoman(Shift);
				return result;
			}
			
			public override object @new(bool NoInit)
			{
				object result = new TPlMacRoman(NoInit);
				return result;
			}
			
			internal static readonly MetaClass fInstance;
			
			static MetaClass()
			{
				fInstance = new MetaClass();
			}
		}
		
		/// <summary>
		/// Executes on first use of TPlMacRoman itself, not on first use of the nested MetaClass,
		/// so only the former causes registration.
		/// </summary>
		static TPlMacRoman()
		{
			SBChSConvBase.__Global.RegisterCharset(TPlMacRoman.MetaClass.Instance);
		}
	}
}

/*
 * Defines the Mac Hebrew charset as TPlASCII with its own aliases, category, description and
 * metaclass, so encoding and decoding behave exactly as in TPlASCII. Its nested MetaClass
 * singleton serves as the factory, and the static constructor registers it globally.
 */
namespace csMacHebrew
{
	using System;
	
	using SBChSConvBase;
	
	public class TPlMacHebrew : TPlASCII
	{
		protected internal override string GetAliases()
		{
			string result = "x-mac-hebrew,10005,machebrew";
			return result;
		}
		
		public override string GetCategory()
		{
			string result = "Hebrew";
			return result;
		}
		
		public override string GetDescription()
		{
			string result = "Hebrew (Mac)";
			return result;
		}
		
		public override TPlCharset.MetaClass GetMetaClass()
		{
			return MetaClass.fInstance;
		}
		
		public TPlMacHebrew() : base()
		{
		}
		
		public TPlMacHebrew(int Shift) : base(Shift)
		{
		}
		
		public TPlMacHebrew(bool NoInit) : base(NoInit)
		{
		}
		
		/// <summary>
		/// Hides TPlASCII.MetaClass through the new modifier; GetMetaClass returns this type's
		/// fInstance, so callers get a factory for TPlMacHebrew rather than for plain ASCII.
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
					return typeof(TPlMacHebrew);
				}
			}
			
			public override object @new()
			{
				object result = new TPlMacHebrew();
				return result;
			}
			
			public override object @new(int Shift)
			{
				object result = new TPlMacHebrew(Shift);
				return result;
			}
			
			public override object @new(bool NoInit)
			{
				object result = new TPlMacHebrew(NoInit);
				return result;
			}
			
			internal static readonly MetaClass fInstance;
			
			static MetaClass()
			{
				fInstance = new MetaClass();
			}
		}
		
		/// <summary>
		/// Runs once, on first use of TPlMacHebrew; accessing only the nested MetaClass leaves the
		/// charset unregistered.
		/// </summary>
		static TPlMacHebrew()
		{
			SBChSConvBase.__Global.RegisterCharset(TPlMacHebrew.MetaClass.Instance);
		}
	}
}

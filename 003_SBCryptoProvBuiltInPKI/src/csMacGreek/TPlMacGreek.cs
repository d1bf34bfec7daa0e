/*
 * Defines the Mac Greek charset, which changes only its aliases, category, description and
 * metaclass; all conversion is inherited unchanged from TPlASCII. A nested MetaClass singleton
 * creates instances, and the static constructor registers that singleton with the global charset
 * list.
 */
namespace csMacGreek
{
	using System;
	
	using SBChSConvBase;
	
	public class TPlMacGreek : TPlASCII
	{
		protected internal override string GetAliases()
		{
			string result = "x-mac-greek,10006,macgreek";
			return result;
		}
		
		public override string GetCategory()
		{
			string result = "South European";
			return result;
		}
		
		public override string GetDescription()
		{
			string result = "Greek (Mac)";
			return result;
		}
		
		public override TPlCharset.MetaClass GetMetaClass()
		{
			return MetaClass.fInstance;
		}
		
		public TPlMacGreek() : base()
		{
		}
		
		public TPlMacGreek(int Shift) : base(Shift)
		{
		}
		
		public TPlMacGreek(bool NoInit) : base(NoInit)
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
					return typeof(TPlMacGreek);
				}
			}
			
			public override object @new()
			{
				object result = new TPlMacGreek();
				return result;
			}
			
			public override object @new(int Shift)
			{
				object result = new TPlMacGreek(Shift);
				return result;
			}
			
			public override object @new(bool NoInit)
			{
				object result = new TPlMacGreek(NoInit);
				return result;
			}
			
			internal static readonly MetaClass fInstance;
			
			static MetaClass()
			{
				fInstance = new MetaClass();
			}
		}
		
		/// <summary>
		/// Triggered by the first use of TPlMacGreek, such as creating an instance; the nested
		/// type's own static constructor does not run it.
		/// </summary>
		static TPlMacGreek()
		{
			SBChSConvBase.__Global.RegisterCharset(TPlMacGreek.MetaClass.Instance);
		}
	}
}

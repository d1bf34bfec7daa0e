/*
 * Defines the Mac Thai charset as TPlASCII with its own aliases, category, description and
 * metaclass, leaving every conversion step to TPlASCII. A nested MetaClass singleton is the
 * factory, and the static constructor registers it with the global charset list.
 */
namespace csMacThai
{
	using System;
	
	using SBChSConvBase;
	
	public class TPlMacThai : TPlASCII
	{
		protected internal override string GetAliases()
		{
			string result = "x-mac-thai,10021,macthai";
			return result;
		}
		
		public override string GetCategory()
		{
			string result = "South-West Asian";
			return result;
		}
		
		public override string GetDescription()
		{
			string result = "Thai (Mac)";
			return result;
		}
		
		public override TPlCharset.MetaClass GetMetaClass()
		{
			return MetaClass.fInstance;
		}
		
		public TPlMacThai() : base()
		{
		}
		
		public TPlMacThai(int Shift) : base(Shift)
		{
		}
		
		public TPlMacThai(bool NoInit) : base(NoInit)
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
					return typeof(TPlMacThai);
				}
			}
			
			public override object @new()
			{
				object result = new TPlMacThai();
				return result;
			}
			
			public override object @new(int Shift)
			{
				object result = new TPlMacThai(Shift);
				return result;
			}
			
			public override object @new(bool NoInit)
			{
				object result = new TPlMacThai(NoInit);
				return result;
			}
			
			internal static readonly MetaClass fInstance;
			
			static MetaClass()
			{
				fInstance = new MetaClass();
			}
		}
		
		/// <summary>
		/// Triggered by the first use of TPlMacThai, for example creating one; the nested
		/// MetaClass's static constructor does not reach it.
		/// </summary>
		static TPlMacThai()
		{
			SBChSConvBase.__Global.RegisterCharset(TPlMacThai.MetaClass.Instance);
		}
	}
}

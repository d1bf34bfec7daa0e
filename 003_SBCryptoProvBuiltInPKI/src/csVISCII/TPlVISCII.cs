/*
 * Defines the VISCII charset as a TPlTableCharset subclass that supplies only aliases, category,
 * description and metaclass, so all mapping behaviour comes from TPlTableCharset. The nested
 * MetaClass singleton is the factory, and the static constructor registers it with the global
 * charset list.
 */
namespace csVISCII
{
	using System;
	
	using SBChSConvBase;
	
	public class TPlVISCII : TPlTableCharset
	{
		protected internal override string GetAliases()
		{
			string result = "viscii,csVISCII,viscii1.1-1";
			return result;
		}
		
		public override string GetCategory()
		{
			string result = "South-West Asian";
			return result;
		}
		
		public override string GetDescription()
		{
			string result = "Vietnamese (VISCII)";
			return result;
		}
		
		public override TPlCharset.MetaClass GetMetaClass()
		{
			return MetaClass.fInstance;
		}
		
		public TPlVISCII() : base()
		{
		}
		
		public TPlVISCII(int Shift) : base(Shift)
		{
		}
		
		public TPlVISCII(bool NoInit) : base(NoInit)
		{
		}
		
		public new class MetaClass : TPlTableCharset.MetaClass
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
					return typeof(TPlVISCII);
				}
			}
			
			public override object @new()
			{
				object result = new TPlVISCII();
				return result;
			}
			
			public override object @new(int Shift)
			{
				object result = new TPlVISCII(Shift);
				return result;
			}
			
			public override object @new(bool NoInit)
			{
				object result = new TPlVISCII(NoInit);
				return result;
			}
			
			internal static readonly MetaClass fInstance;
			
			static MetaClass()
			{
				fInstance = new MetaClass();
			}
		}
		
		/// <summary>
		/// Runs once, on first use of TPlVISCII; using only the nested MetaClass does not register
		/// the charset.
		/// </summary>
		static TPlVISCII()
		{
			SBChSConvBase.__Global.RegisterCharset(TPlVISCII.MetaClass.Instance);
		}
	}
}

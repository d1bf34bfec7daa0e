/*
 * Gives the IBM-437 charset its names, category and description on top of the TPlASCII behaviour,
 * and pairs it with a nested singleton metaclass. When TPlCP437 is first used, its static
 * constructor reads MetaClass.Instance. That read runs the metaclass static constructor first, so
 * RegisterCharset always receives a built object.
 */
namespace csCP437 {
	using SBUtils;
	using System;
	using System.Runtime.InteropServices;
	using System.Resources;
	using SBChSConvBase;

	[StructLayout(LayoutKind.Auto, CharSet=CharSet.Auto)] 
	public class TPlCP437 : TPlASCII
	{
		static TPlCP437()
		{
			SBChSConvBase.__Global.RegisterCharset(MetaClass.Instance);
		}

		protected internal override string GetAliases()
		{
			string result;
			// Seven comma-joined names in one string, with their mixed case kept as written.
			result = "ibm437,ibm-437,cp437,cspc8,codepage437,csPC8CodePage437,437";
			return result;
		}
		
		public override string GetCategory()
		{
			string result;
			result = "United States";
			return result;
		}
		
		public override string GetDescription()
		{
			string result;
			result = "United States (IBM-437)";
			return result;
		}
		
		public override TPlCharset.MetaClass GetMetaClass()
		{
			return TPlCP437.MetaClass.Instance;
		}
		
		public TPlCP437() : base()
		{
		}
		
		public TPlCP437(int Shift) : base(Shift)
		{
		}
		
		public TPlCP437(bool NoInit) : base(NoInit)
		{
		}

		[StructLayout(LayoutKind.Auto, CharSet=CharSet.Auto)] 
		public new class MetaClass : SBChSConvBase.TPlASCII.MetaClass
		{
			internal static readonly MetaClass fInstance;
			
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
			
			public override System.Type ActualType
			{
				get
				{
					return typeof(TPlCP437);
				}
			}
			
			static MetaClass()
			{
				fInstance = new MetaClass();
			}
			
			public override object @new()
			{
				return new TPlCP437();
			}
			
			public override object @new(int Shift)
			{
				return new TPlCP437(Shift);
			}
			
			public override object @new(bool NoInit)
			{
				return new TPlCP437(NoInit);
			}

		}

	}

}

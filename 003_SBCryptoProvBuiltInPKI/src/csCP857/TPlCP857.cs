/*
 * Builds the IBM-857 charset out of TPlASCII by overriding its names, category and description,
 * and links it to a nested singleton metaclass. The metaclass acts as a factory: ActualType
 * reports TPlCP857, and the three @new overloads mirror the three constructors. The outer static
 * constructor hands the singleton to RegisterCharset once.
 */
namespace csCP857 {
	using SBUtils;
	using System;
	using System.Runtime.InteropServices;
	using System.Resources;
	using SBChSConvBase;

	[StructLayout(LayoutKind.Auto, CharSet=CharSet.Auto)] 
	public class TPlCP857 : TPlASCII
	{
		static TPlCP857()
		{
			SBChSConvBase.__Global.RegisterCharset(MetaClass.Instance);
		}

		protected internal override string GetAliases()
		{
			string result;
			// Five comma-joined names, ending with csIBM857.
			result = "ibm857,ibm-857,cp857,857,csIBM857";
			return result;
		}
		
		public override string GetCategory()
		{
			string result;
			result = "South European";
			return result;
		}
		
		public override string GetDescription()
		{
			string result;
			result = "Turkish (IBM-857)";
			return result;
		}
		
		public override TPlCharset.MetaClass GetMetaClass()
		{
			return TPlCP857.MetaClass.Instance;
		}
		
		public TPlCP857() : base()
		{
		}
		
		/// <summary>
		/// Passes Shift on unchanged; only the base constructor reads it.
		/// </summary>
		public TPlCP857(int Shift) : base(Shift)
		{
		}
		
		public TPlCP857(bool NoInit) : base(NoInit)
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
					return typeof(TPlCP857);
				}
			}
			
			static MetaClass()
			{
				fInstance = new MetaClass();
			}
			
			public override object @new()
			{
				return new TPlCP857();
			}
			
			public override object @new(int Shift)
			{
				return new TPlCP857(Shift);
			}
			
			public override object @new(bool NoInit)
			{
				return new TPlCP857(NoInit);
			}

		}

	}

}

/*
 * Provides the IBM-856 charset as a TPlASCII subclass with its own aliases, category and
 * description, and a nested metaclass singleton. The static constructor registers that singleton.
 * Because it first reads MetaClass.Instance, the metaclass static constructor runs beforehand, and
 * the value passed is a built object.
 */
namespace csCP856 {
	using SBUtils;
	using System;
	using System.Runtime.InteropServices;
	using System.Resources;
	using SBChSConvBase;

	[StructLayout(LayoutKind.Auto, CharSet=CharSet.Auto)] 
	public class TPlCP856 : TPlASCII
	{
		static TPlCP856()
		{
			SBChSConvBase.__Global.RegisterCharset(MetaClass.Instance);
		}

		protected internal override string GetAliases()
		{
			string result;
			// Four comma-joined names, the shortest forms being cp856 and 856.
			result = "ibm856,ibm-856,cp856,856";
			return result;
		}
		
		public override string GetCategory()
		{
			string result;
			result = "Hebrew";
			return result;
		}
		
		public override string GetDescription()
		{
			string result;
			result = "Hebrew (IBM-856)";
			return result;
		}
		
		/// <summary>
		/// Returns the same singleton that the static constructor registers.
		/// </summary>
		public override TPlCharset.MetaClass GetMetaClass()
		{
			return TPlCP856.MetaClass.Instance;
		}
		
		public TPlCP856() : base()
		{
		}
		
		public TPlCP856(int Shift) : base(Shift)
		{
		}
		
		public TPlCP856(bool NoInit) : base(NoInit)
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
					return typeof(TPlCP856);
				}
			}
			
			static MetaClass()
			{
				fInstance = new MetaClass();
			}
			
			public override object @new()
			{
				return new TPlCP856();
			}
			
			public override object @new(int Shift)
			{
				return new TPlCP856(Shift);
			}
			
			public override object @new(bool NoInit)
			{
				return new TPlCP856(NoInit);
			}

		}

	}

}

/*
 * Supplies the names, category and description for the IBM-737 charset, while conversion itself
 * comes from TPlASCII. A nested metaclass keeps one shared instance, which the outer static
 * constructor registers. The metaclass builds new charset objects through its @new overloads, each
 * of which matches one constructor.
 */
namespace csCP737 {
	using SBUtils;
	using System;
	using System.Runtime.InteropServices;
	using System.Resources;
	using SBChSConvBase;

	[StructLayout(LayoutKind.Auto, CharSet=CharSet.Auto)] 
	public class TPlCP737 : TPlASCII
	{
		static TPlCP737()
		{
			SBChSConvBase.__Global.RegisterCharset(MetaClass.Instance);
		}

		protected internal override string GetAliases()
		{
			string result;
			// Four names joined by commas: ibm737, ibm-737, cp737 and 737.
			result = "ibm737,ibm-737,cp737,737";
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
			result = "Greek (IBM-737)";
			return result;
		}
		
		/// <summary>
		/// Returns the singleton typed as the base TPlCharset.MetaClass, so callers need only the
		/// base metaclass type.
		/// </summary>
		public override TPlCharset.MetaClass GetMetaClass()
		{
			return TPlCP737.MetaClass.Instance;
		}
		
		public TPlCP737() : base()
		{
		}
		
		public TPlCP737(int Shift) : base(Shift)
		{
		}
		
		public TPlCP737(bool NoInit) : base(NoInit)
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
					return typeof(TPlCP737);
				}
			}
			
			static MetaClass()
			{
				fInstance = new MetaClass();
			}
			
			public override object @new()
			{
				return new TPlCP737();
			}
			
			public override object @new(int Shift)
			{
				return new TPlCP737(Shift);
			}
			
			public override object @new(bool NoInit)
			{
				return new TPlCP737(NoInit);
			}

		}

	}

}

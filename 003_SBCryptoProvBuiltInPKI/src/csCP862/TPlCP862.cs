/*
 * Presents TPlASCII as the IBM-862 charset with its own alias list, category and description, and
 * a nested singleton metaclass. Touching TPlCP862 for the first time runs its static constructor.
 * Reading MetaClass.Instance there forces the metaclass static constructor to run first, so
 * registration never sees an unset fInstance.
 */
namespace csCP862 {
	using SBUtils;
	using System;
	using System.Runtime.InteropServices;
	using System.Resources;
	using SBChSConvBase;

	[StructLayout(LayoutKind.Auto, CharSet=CharSet.Auto)] 
	public class TPlCP862 : TPlASCII
	{
		static TPlCP862()
		{
			SBChSConvBase.__Global.RegisterCharset(MetaClass.Instance);
		}

		protected internal override string GetAliases()
		{
			string result;
			// Five comma-joined names, starting with dos-862 and ending with csPC862LatinHebrew.
			result = "dos-862,ibm862,cp862,862,csPC862LatinHebrew";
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
			result = "Hebrew (IBM-862)";
			return result;
		}
		
		public override TPlCharset.MetaClass GetMetaClass()
		{
			return TPlCP862.MetaClass.Instance;
		}
		
		public TPlCP862() : base()
		{
		}
		
		public TPlCP862(int Shift) : base(Shift)
		{
		}
		
		public TPlCP862(bool NoInit) : base(NoInit)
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
					// Names the outer class as the type this metaclass builds.
					return typeof(TPlCP862);
				}
			}
			
			static MetaClass()
			{
				fInstance = new MetaClass();
			}
			
			public override object @new()
			{
				return new TPlCP862();
			}
			
			public override object @new(int Shift)
			{
				return new TPlCP862(Shift);
			}
			
			/// <summary>
			/// Mirrors the NoInit constructor and returns a new object on each call.
			/// </summary>
			public override object @new(bool NoInit)
			{
				return new TPlCP862(NoInit);
			}

		}

	}

}

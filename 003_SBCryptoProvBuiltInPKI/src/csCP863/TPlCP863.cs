/*
 * Sets up the IBM-863 charset as a TPlASCII subclass whose only additions are its alias list,
 * category and description, plus a nested metaclass singleton. The static constructor registers
 * that singleton when TPlCP863 is first used. The metaclass then serves as a factory through its
 * @new overloads and ActualType.
 */
namespace csCP863 {
	using SBUtils;
	using System;
	using System.Runtime.InteropServices;
	using System.Resources;
	using SBChSConvBase;

	[StructLayout(LayoutKind.Auto, CharSet=CharSet.Auto)] 
	public class TPlCP863 : TPlASCII
	{
		static TPlCP863()
		{
			SBChSConvBase.__Global.RegisterCharset(MetaClass.Instance);
		}

		protected internal override string GetAliases()
		{
			string result;
			// Five comma-joined names, starting with dos-863.
			result = "dos-863,ibm863,csIBM863,cp863,863";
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
			result = "DOS Canada F (IBM-863)";
			return result;
		}
		
		public override TPlCharset.MetaClass GetMetaClass()
		{
			return TPlCP863.MetaClass.Instance;
		}
		
		public TPlCP863() : base()
		{
		}
		
		/// <summary>
		/// Shift is passed on unchanged; only the base constructor reads it.
		/// </summary>
		public TPlCP863(int Shift) : base(Shift)
		{
		}
		
		public TPlCP863(bool NoInit) : base(NoInit)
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
					return typeof(TPlCP863);
				}
			}
			
			static MetaClass()
			{
				fInstance = new MetaClass();
			}
			
			/// <summary>
			/// Returns a new TPlCP863 on every call rather than a shared one.
			/// </summary>
			public override object @new()
			{
				return new TPlCP863();
			}
			
			public override object @new(int Shift)
			{
				return new TPlCP863(Shift);
			}
			
			public override object @new(bool NoInit)
			{
				return new TPlCP863(NoInit);
			}

		}

	}

}

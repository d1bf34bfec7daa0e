/*
 * Declares the IBM-860 charset over TPlASCII, supplying alias, category and description strings,
 * plus a nested singleton metaclass. Registration happens lazily. The static constructor runs on
 * first use of TPlCP860 and reads MetaClass.Instance, which in turn builds the singleton; it then
 * passes that singleton to RegisterCharset.
 */
namespace csCP860 {
	using SBUtils;
	using System;
	using System.Runtime.InteropServices;
	using System.Resources;
	using SBChSConvBase;

	[StructLayout(LayoutKind.Auto, CharSet=CharSet.Auto)] 
	public class TPlCP860 : TPlASCII
	{
		static TPlCP860()
		{
			SBChSConvBase.__Global.RegisterCharset(MetaClass.Instance);
		}

		protected internal override string GetAliases()
		{
			string result;
			// Five comma-joined names, including csIBM860.
			result = "ibm860,ibm-860,cp860,860,csIBM860";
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
			result = "DOS Portuguese (IBM-860)";
			return result;
		}
		
		public override TPlCharset.MetaClass GetMetaClass()
		{
			return TPlCP860.MetaClass.Instance;
		}
		
		public TPlCP860() : base()
		{
		}
		
		public TPlCP860(int Shift) : base(Shift)
		{
		}
		
		public TPlCP860(bool NoInit) : base(NoInit)
		{
		}

		[StructLayout(LayoutKind.Auto, CharSet=CharSet.Auto)] 
		public new class MetaClass : SBChSConvBase.TPlASCII.MetaClass
		{
			/// <summary>
			/// Readonly and set only in the static constructor, so it is never null once Instance
			/// is readable.
			/// </summary>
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
					return typeof(TPlCP860);
				}
			}
			
			static MetaClass()
			{
				fInstance = new MetaClass();
			}
			
			public override object @new()
			{
				return new TPlCP860();
			}
			
			public override object @new(int Shift)
			{
				return new TPlCP860(Shift);
			}
			
			public override object @new(bool NoInit)
			{
				return new TPlCP860(NoInit);
			}

		}

	}

}

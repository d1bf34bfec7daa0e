/*
 * Names the IBM-850 charset on top of TPlASCII and ties it to a nested singleton metaclass.
 * Reading MetaClass.Instance inside the static constructor first runs the metaclass static
 * constructor, so fInstance is set before RegisterCharset receives it. The metaclass can later
 * build TPlCP850 objects through @new and report that type through ActualType.
 */
namespace csCP850 {
	using SBUtils;
	using System;
	using System.Runtime.InteropServices;
	using System.Resources;
	using SBChSConvBase;

	[StructLayout(LayoutKind.Auto, CharSet=CharSet.Auto)] 
	public class TPlCP850 : TPlASCII
	{
		static TPlCP850()
		{
			SBChSConvBase.__Global.RegisterCharset(MetaClass.Instance);
		}

		protected internal override string GetAliases()
		{
			string result;
			// Five comma-joined names; csPC850Multilingual comes last, after the bare number.
			result = "ibm850,ibm-850,cp850,850,csPC850Multilingual";
			return result;
		}
		
		public override string GetCategory()
		{
			string result;
			result = "Western European";
			return result;
		}
		
		public override string GetDescription()
		{
			string result;
			result = "Western European (IBM-850)";
			return result;
		}
		
		public override TPlCharset.MetaClass GetMetaClass()
		{
			return TPlCP850.MetaClass.Instance;
		}
		
		public TPlCP850() : base()
		{
		}
		
		public TPlCP850(int Shift) : base(Shift)
		{
		}
		
		public TPlCP850(bool NoInit) : base(NoInit)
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
					return typeof(TPlCP850);
				}
			}
			
			static MetaClass()
			{
				fInstance = new MetaClass();
			}
			
			/// <summary>
			/// Returns a new object on each call, never the shared metaclass instance.
			/// </summary>
			public override object @new()
			{
				return new TPlCP850();
			}
			
			public override object @new(int Shift)
			{
				return new TPlCP850(Shift);
			}
			
			public override object @new(bool NoInit)
			{
				return new TPlCP850(NoInit);
			}

		}

	}

}

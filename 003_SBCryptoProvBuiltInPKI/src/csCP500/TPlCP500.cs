/*
 * Describes the IBM-500 charset on top of TPlTableCharset and exposes it through a nested
 * singleton metaclass. Registration happens in the static constructor. It therefore occurs at most
 * once, and only after the class is first touched by creating an instance or reading a static
 * member.
 */
namespace csCP500 {
	using SBUtils;
	using System;
	using System.Runtime.InteropServices;
	using System.Resources;
	using SBChSConvBase;

	[StructLayout(LayoutKind.Auto, CharSet=CharSet.Auto)] 
	public class TPlCP500 : TPlTableCharset
	{
		static TPlCP500()
		{
			SBChSConvBase.__Global.RegisterCharset(MetaClass.Instance);
		}

		protected internal override string GetAliases()
		{
			string result;
			// One string of seven comma-joined names, from ibm500 through 500.
			result = "ibm500,ebcdic-cp-be,ebcdic-cp-ch,ibm-500,cp500,csIBM500,500";
			return result;
		}
		
		public override string GetCategory()
		{
			string result;
			result = "Central European";
			return result;
		}
		
		public override string GetDescription()
		{
			string result;
			result = "Baltic (IBM-500)";
			return result;
		}
		
		public override TPlCharset.MetaClass GetMetaClass()
		{
			return TPlCP500.MetaClass.Instance;
		}
		
		public TPlCP500() : base()
		{
		}
		
		public TPlCP500(int Shift) : base(Shift)
		{
		}
		
		public TPlCP500(bool NoInit) : base(NoInit)
		{
		}

		[StructLayout(LayoutKind.Auto, CharSet=CharSet.Auto)] 
		public new class MetaClass : SBChSConvBase.TPlTableCharset.MetaClass
		{
			/// <summary>
			/// Assigned once in the static constructor and readonly afterwards, so Instance and
			/// GetMetaClass hand out the same object every time.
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
					return typeof(TPlCP500);
				}
			}
			
			static MetaClass()
			{
				fInstance = new MetaClass();
			}
			
			public override object @new()
			{
				return new TPlCP500();
			}
			
			public override object @new(int Shift)
			{
				return new TPlCP500(Shift);
			}
			
			public override object @new(bool NoInit)
			{
				return new TPlCP500(NoInit);
			}

		}

	}

}

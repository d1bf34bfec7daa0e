/*
 * Wraps TPlASCII as the IBM-775 charset, adding its alias list, category and description. A nested
 * singleton metaclass is passed to RegisterCharset by the static constructor. That metaclass
 * reports TPlCP775 as its ActualType and creates instances through three @new overloads, which
 * forward the same arguments as the three constructors.
 */
namespace csCP775 {
	using SBUtils;
	using System;
	using System.Runtime.InteropServices;
	using System.Resources;
	using SBChSConvBase;

	[StructLayout(LayoutKind.Auto, CharSet=CharSet.Auto)] 
	public class TPlCP775 : TPlASCII
	{
		static TPlCP775()
		{
			SBChSConvBase.__Global.RegisterCharset(MetaClass.Instance);
		}

		protected internal override string GetAliases()
		{
			string result;
			// Five comma-joined names, ending with csPC775Baltic and 775.
			result = "ibm775,ibm-775,cp775,csPC775Baltic,775";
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
			result = "Baltic (IBM-775)";
			return result;
		}
		
		public override TPlCharset.MetaClass GetMetaClass()
		{
			return TPlCP775.MetaClass.Instance;
		}
		
		public TPlCP775() : base()
		{
		}
		
		/// <summary>
		/// Hands Shift unchanged to the base constructor; no range check is made here.
		/// </summary>
		public TPlCP775(int Shift) : base(Shift)
		{
		}
		
		public TPlCP775(bool NoInit) : base(NoInit)
		{
		}

		/// <summary>
		/// The new modifier hides the inherited nested MetaClass, so TPlCP775.MetaClass names this
		/// subclass.
		/// </summary>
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
					return typeof(TPlCP775);
				}
			}
			
			static MetaClass()
			{
				fInstance = new MetaClass();
			}
			
			public override object @new()
			{
				return new TPlCP775();
			}
			
			public override object @new(int Shift)
			{
				return new TPlCP775(Shift);
			}
			
			public override object @new(bool NoInit)
			{
				return new TPlCP775(NoInit);
			}

		}

	}

}

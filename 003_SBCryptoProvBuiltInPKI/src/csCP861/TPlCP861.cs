/*
 * Adds the IBM-861 names, category and description to the TPlASCII behaviour, and keeps one nested
 * metaclass instance for registration and object creation. The outer static constructor registers
 * that instance on first use of TPlCP861. GetMetaClass later returns the same object, so the two
 * always match.
 */
namespace csCP861 {
	using SBUtils;
	using System;
	using System.Runtime.InteropServices;
	using System.Resources;
	using SBChSConvBase;

	[StructLayout(LayoutKind.Auto, CharSet=CharSet.Auto)] 
	public class TPlCP861 : TPlASCII
	{
		static TPlCP861()
		{
			SBChSConvBase.__Global.RegisterCharset(MetaClass.Instance);
		}

		protected internal override string GetAliases()
		{
			string result;
			// Six comma-joined names, including the short form cp-is.
			result = "ibm861,cp-is,ibm-861,cp861,861,csIBM861";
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
			result = "Icelandic (IBM-861)";
			return result;
		}
		
		public override TPlCharset.MetaClass GetMetaClass()
		{
			return TPlCP861.MetaClass.Instance;
		}
		
		public TPlCP861() : base()
		{
		}
		
		public TPlCP861(int Shift) : base(Shift)
		{
		}
		
		/// <summary>
		/// Forwards NoInit to the base constructor; nothing else happens here.
		/// </summary>
		public TPlCP861(bool NoInit) : base(NoInit)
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
					return typeof(TPlCP861);
				}
			}
			
			static MetaClass()
			{
				fInstance = new MetaClass();
			}
			
			/// <summary>
			/// Each overload returns a new TPlCP861 from the matching constructor.
			/// </summary>
			public override object @new()
			{
				return new TPlCP861();
			}
			
			public override object @new(int Shift)
			{
				return new TPlCP861(Shift);
			}
			
			public override object @new(bool NoInit)
			{
				return new TPlCP861(NoInit);
			}

		}

	}

}

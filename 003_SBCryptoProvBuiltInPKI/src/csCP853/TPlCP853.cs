/*
 * Gives TPlASCII an IBM-853 identity: an alias list, a category and a description, exposed through
 * a nested metaclass singleton. The metaclass static constructor creates that singleton, and
 * GetMetaClass returns it. It is also handed to RegisterCharset when TPlCP853 is first used, so
 * registration and lookup share one object.
 */
namespace csCP853 {
	using SBUtils;
	using System;
	using System.Runtime.InteropServices;
	using System.Resources;
	using SBChSConvBase;

	[StructLayout(LayoutKind.Auto, CharSet=CharSet.Auto)] 
	public class TPlCP853 : TPlASCII
	{
		static TPlCP853()
		{
			SBChSConvBase.__Global.RegisterCharset(MetaClass.Instance);
		}

		protected internal override string GetAliases()
		{
			string result;
			// Five comma-joined names, with both the ibm-853 and dos-853 spellings.
			result = "ibm853,ibm-853,dos-853,cp853,853";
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
			result = "DOS Multilingual Latin (IBM-853)";
			return result;
		}
		
		public override TPlCharset.MetaClass GetMetaClass()
		{
			return TPlCP853.MetaClass.Instance;
		}
		
		public TPlCP853() : base()
		{
		}
		
		public TPlCP853(int Shift) : base(Shift)
		{
		}
		
		public TPlCP853(bool NoInit) : base(NoInit)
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
			
			/// <summary>
			/// Reports TPlCP853, so code holding only the metaclass can learn the concrete class.
			/// </summary>
			public override System.Type ActualType
			{
				get
				{
					return typeof(TPlCP853);
				}
			}
			
			static MetaClass()
			{
				fInstance = new MetaClass();
			}
			
			/// <summary>
			/// Mirrors the parameterless constructor and returns a new TPlCP853 on each call.
			/// </summary>
			public override object @new()
			{
				return new TPlCP853();
			}
			
			public override object @new(int Shift)
			{
				return new TPlCP853(Shift);
			}
			
			public override object @new(bool NoInit)
			{
				return new TPlCP853(NoInit);
			}

		}

	}

}

/*
 * Defines the IBM-855 charset by layering its aliases, category and description over TPlASCII,
 * with a nested singleton metaclass for registration and creation. Every @new overload forwards to
 * the matching constructor, and each constructor forwards to the base one. All setup therefore
 * happens in TPlASCII and its ancestors.
 */
namespace csCP855 {
	using SBUtils;
	using System;
	using System.Runtime.InteropServices;
	using System.Resources;
	using SBChSConvBase;

	[StructLayout(LayoutKind.Auto, CharSet=CharSet.Auto)] 
	public class TPlCP855 : TPlASCII
	{
		static TPlCP855()
		{
			SBChSConvBase.__Global.RegisterCharset(MetaClass.Instance);
		}

		protected internal override string GetAliases()
		{
			string result;
			// Six comma-joined names, ending with csIBM855.
			result = "ibm855,ibm-855,dos-855,cp855,855,csIBM855";
			return result;
		}
		
		public override string GetCategory()
		{
			string result;
			result = "Cyrillic";
			return result;
		}
		
		public override string GetDescription()
		{
			string result;
			result = "DOS Cyrillic (IBM-855)";
			return result;
		}
		
		public override TPlCharset.MetaClass GetMetaClass()
		{
			return TPlCP855.MetaClass.Instance;
		}
		
		public TPlCP855() : base()
		{
		}
		
		public TPlCP855(int Shift) : base(Shift)
		{
		}
		
		public TPlCP855(bool NoInit) : base(NoInit)
		{
		}

		[StructLayout(LayoutKind.Auto, CharSet=CharSet.Auto)] 
		public new class MetaClass : SBChSConvBase.TPlASCII.MetaClass
		{
			/// <summary>
			/// Set once in the static constructor; readonly keeps it from being replaced later.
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
					// Returns the outer class, so the metaclass can say which type it builds.
					return typeof(TPlCP855);
				}
			}
			
			static MetaClass()
			{
				fInstance = new MetaClass();
			}
			
			public override object @new()
			{
				return new TPlCP855();
			}
			
			public override object @new(int Shift)
			{
				return new TPlCP855(Shift);
			}
			
			public override object @new(bool NoInit)
			{
				return new TPlCP855(NoInit);
			}

		}

	}

}

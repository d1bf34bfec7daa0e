/*
 * Turns TPlASCII into the IBM-852 charset by overriding its alias list, category and description,
 * and pairs it with a nested singleton metaclass. The class registers itself once, from its static
 * constructor, the first time it is used. Merely loading the assembly does not run that
 * constructor.
 */
namespace csCP852 {
	using SBUtils;
	using System;
	using System.Runtime.InteropServices;
	using System.Resources;
	using SBChSConvBase;

	[StructLayout(LayoutKind.Auto, CharSet=CharSet.Auto)] 
	public class TPlCP852 : TPlASCII
	{
		static TPlCP852()
		{
			SBChSConvBase.__Global.RegisterCharset(MetaClass.Instance);
		}

		protected internal override string GetAliases()
		{
			string result;
			// Six comma-joined names, including the dos-852 form.
			result = "ibm852,ibm-852,dos-852,cp852,852,csPCp852";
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
			result = "DOS Latin-2 (IBM-852)";
			return result;
		}
		
		public override TPlCharset.MetaClass GetMetaClass()
		{
			return TPlCP852.MetaClass.Instance;
		}
		
		public TPlCP852() : base()
		{
		}
		
		public TPlCP852(int Shift) : base(Shift)
		{
		}
		
		/// <summary>
		/// Passes NoInit straight to the base constructor; this class adds no setup of its own.
		/// </summary>
		public TPlCP852(bool NoInit) : base(NoInit)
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
					return typeof(TPlCP852);
				}
			}
			
			static MetaClass()
			{
				fInstance = new MetaClass();
			}
			
			public override object @new()
			{
				return new TPlCP852();
			}
			
			public override object @new(int Shift)
			{
				return new TPlCP852(Shift);
			}
			
			public override object @new(bool NoInit)
			{
				return new TPlCP852(NoInit);
			}

		}

	}

}

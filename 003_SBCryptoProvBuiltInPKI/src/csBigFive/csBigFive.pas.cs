/*
 * Defines a table-based charset class that gives four aliases, a category and a description. It
 * registers itself with the charset registry through its single MetaClass object.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
namespace csBigFive
{
	
	[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
	public class TPlBigFive : SBChSConvBase.TPlTableCharset
	{
		/// <summary>
		/// Runs once, before the first instance or static member of this class is used, and
		/// registers the shared MetaClass. Touching only the nested MetaClass does not run it.
		/// </summary>
		static TPlBigFive()
		{
			SBChSConvBase.__Global.RegisterCharset(csBigFive.TPlBigFive.MetaClass.Instance as SBChSConvBase.TPlCharset.MetaClass);
		}
		
		protected internal override string GetAliases()
		{
			string result = "big5,csBig5,cn-big5,x-x-big5";
			return result;
		}
		
		public override string GetCategory()
		{
			string result = "Chinese";
			return result;
		}
		
		public override string GetDescription()
		{
			string result = "Chinese Traditional (Big5)";
			return result;
		}
		
		public override SBChSConvBase.TPlCharset.MetaClass GetMetaClass()
		{
			return csBigFive.TPlBigFive.MetaClass.fInstance;
		}
		
		public TPlBigFive() : base()
		{
		}
		
		public TPlBigFive(int Shift) : base(Shift)
		{
		}
		
		public TPlBigFive(bool NoInit) : base(NoInit)
		{
		}
		
		[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
		public class MetaClass : SBChSConvBase.TPlTableCharset.MetaClass
		{
			internal static readonly csBigFive.TPlBigFive.MetaClass fInstance = new MetaClass();

			public MetaClass()
			{
			}
			
			public static csBigFive.TPlBigFive.MetaClass Instance
			{
				get
				{
					return fInstance;
				}
			}
			
			public override Type ActualType
			{
				get
				{
					return typeof(csBigFive.TPlBigFive);
				}
			}
			
			public override object @new()
			{
				return new csBigFive.TPlBigFive();
			}
			
			public override object @new(int Shift)
			{
				return new csBigFive.TPlBigFive(Shift);
			}
			
			public override object @new(bool NoInit)
			{
				return new csBigFive.TPlBigFive(NoInit);
			}
		}
	}
}

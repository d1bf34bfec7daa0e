/*
 * Defines a charset class built on the ASCII charset that gives four aliases, a category and a
 * description. It registers itself with the charset registry through its single MetaClass object.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
namespace csCP1255
{
	
	[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
	public class TPlCP1255 : SBChSConvBase.TPlASCII
	{
		/// <summary>
		/// Runs once, before this class is first instantiated or any of its statics are used, and
		/// passes the MetaClass singleton to RegisterCharset. Using only MetaClass does not trigger
		/// it.
		/// </summary>
		static TPlCP1255()
		{
			SBChSConvBase.__Global.RegisterCharset(csCP1255.TPlCP1255.MetaClass.Instance as SBChSConvBase.TPlCharset.MetaClass);
		}
		
		protected internal override string GetAliases()
		{
			string result = "windows-1255,x-cp1255,cp1255,1255";
			return result;
		}
		
		public override string GetCategory()
		{
			string result = "Hebrew";
			return result;
		}
		
		public override string GetDescription()
		{
			string result = "Hebrew (Windows-1255)";
			return result;
		}
		
		public override SBChSConvBase.TPlCharset.MetaClass GetMetaClass()
		{
			return csCP1255.TPlCP1255.MetaClass.fInstance;
		}
		
		public TPlCP1255() : base()
		{
		}
		
		public TPlCP1255(int Shift) : base(Shift)
		{
		}
		
		public TPlCP1255(bool NoInit) : base(NoInit)
		{
		}
		
		[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
		public class MetaClass : SBChSConvBase.TPlASCII.MetaClass
		{
			internal static readonly csCP1255.TPlCP1255.MetaClass fInstance = new MetaClass();

			public MetaClass()
			{
			}
			
			public static csCP1255.TPlCP1255.MetaClass Instance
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
					return typeof(csCP1255.TPlCP1255);
				}
			}
			
			public override object @new()
			{
				return new csCP1255.TPlCP1255();
			}
			
			public override object @new(int Shift)
			{
				return new csCP1255.TPlCP1255(Shift);
			}
			
			public override object @new(bool NoInit)
			{
				return new csCP1255.TPlCP1255(NoInit);
			}
		}
	}
}

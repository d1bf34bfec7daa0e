/*
 * Defines a charset class built on the ASCII charset that gives four aliases, a category and a
 * description. It registers itself with the charset registry through its single MetaClass object.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
namespace csCP1256
{
	
	[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
	public class TPlCP1256 : SBChSConvBase.TPlASCII
	{
		/// <summary>
		/// Runs once, before the first instance or static member of this class is used, and hands
		/// the shared MetaClass to RegisterCharset. Accessing only the nested MetaClass does not
		/// run it.
		/// </summary>
		static TPlCP1256()
		{
			SBChSConvBase.__Global.RegisterCharset(csCP1256.TPlCP1256.MetaClass.Instance as SBChSConvBase.TPlCharset.MetaClass);
		}
		
		protected internal override string GetAliases()
		{
			string result = "windows-1256,x-cp1256,cp1256,1256";
			return result;
		}
		
		public override string GetCategory()
		{
			string result = "Arabic";
			return result;
		}
		
		public override string GetDescription()
		{
			string result = "Arabic (Windows-1256)";
			return result;
		}
		
		public override SBChSConvBase.TPlCharset.MetaClass GetMetaClass()
		{
			return csCP1256.TPlCP1256.MetaClass.fInstance;
		}
		
		public TPlCP1256() : base()
		{
		}
		
		public TPlCP1256(int Shift) : base(Shift)
		{
		}
		
		public TPlCP1256(bool NoInit) : base(NoInit)
		{
		}
		
		[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
		public class MetaClass : SBChSConvBase.TPlASCII.MetaClass
		{
			internal static readonly csCP1256.TPlCP1256.MetaClass fInstance = new MetaClass();

			public MetaClass()
			{
			}
			
			public static csCP1256.TPlCP1256.MetaClass Instance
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
					return typeof(csCP1256.TPlCP1256);
				}
			}
			
			public override object @new()
			{
				return new csCP1256.TPlCP1256();
			}
			
			public override object @new(int Shift)
			{
				return new csCP1256.TPlCP1256(Shift);
			}
			
			public override object @new(bool NoInit)
			{
				return new csCP1256.TPlCP1256(NoInit);
			}
		}
	}
}

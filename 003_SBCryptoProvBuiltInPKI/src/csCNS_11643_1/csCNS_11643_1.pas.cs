/*
 * Defines a table-based charset class with only constructors and a MetaClass. It gives no aliases,
 * category or description of its own, and with no static constructor it makes no RegisterCharset
 * call, so it is reached through its MetaClass or by direct construction.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
namespace csCNS_11643_1
{
	
	[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
	public class TPlCNS_11643_1 : SBChSConvBase.TPlTableCharset
	{
		public override SBChSConvBase.TPlCharset.MetaClass GetMetaClass()
		{
			return csCNS_11643_1.TPlCNS_11643_1.MetaClass.fInstance;
		}
		
		public TPlCNS_11643_1() : base()
		{
		}
		
		public TPlCNS_11643_1(int Shift) : base(Shift)
		{
		}
		
		public TPlCNS_11643_1(bool NoInit) : base(NoInit)
		{
		}
		
		[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
		public class MetaClass : SBChSConvBase.TPlTableCharset.MetaClass
		{
			internal static readonly csCNS_11643_1.TPlCNS_11643_1.MetaClass fInstance = new MetaClass();

			public MetaClass()
			{
			}
			
			public static csCNS_11643_1.TPlCNS_11643_1.MetaClass Instance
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
					return typeof(csCNS_11643_1.TPlCNS_11643_1);
				}
			}
			
			public override object @new()
			{
				return new csCNS_11643_1.TPlCNS_11643_1();
			}
			
			public override object @new(int Shift)
			{
				return new csCNS_11643_1.TPlCNS_11643_1(Shift);
			}
			
			public override object @new(bool NoInit)
			{
				return new csCNS_11643_1.TPlCNS_11643_1(NoInit);
			}
		}
	}
}

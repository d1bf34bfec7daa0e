/*
 * Defines a table-based charset class holding only constructors and a MetaClass. No aliases,
 * category or description are set, and without a static constructor no RegisterCharset call is
 * made, so it is reached through its MetaClass or by direct construction.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
namespace csCNS_11643_6
{
	
	[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
	public class TPlCNS_11643_6 : SBChSConvBase.TPlTableCharset
	{
		public override SBChSConvBase.TPlCharset.MetaClass GetMetaClass()
		{
			return csCNS_11643_6.TPlCNS_11643_6.MetaClass.fInstance;
		}
		
		public TPlCNS_11643_6() : base()
		{
		}
		
		public TPlCNS_11643_6(int Shift) : base(Shift)
		{
		}
		
		public TPlCNS_11643_6(bool NoInit) : base(NoInit)
		{
		}
		
		[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
		public class MetaClass : SBChSConvBase.TPlTableCharset.MetaClass
		{
			internal static readonly csCNS_11643_6.TPlCNS_11643_6.MetaClass fInstance = new MetaClass();

			public MetaClass()
			{
			}
			
			public static csCNS_11643_6.TPlCNS_11643_6.MetaClass Instance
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
					return typeof(csCNS_11643_6.TPlCNS_11643_6);
				}
			}
			
			public override object @new()
			{
				return new csCNS_11643_6.TPlCNS_11643_6();
			}
			
			public override object @new(int Shift)
			{
				return new csCNS_11643_6.TPlCNS_11643_6(Shift);
			}
			
			public override object @new(bool NoInit)
			{
				return new csCNS_11643_6.TPlCNS_11643_6(NoInit);
			}
		}
	}
}

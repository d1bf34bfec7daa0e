/*
 * Defines a table-based charset class consisting of constructors and a MetaClass. It sets no
 * aliases, category or description, and with no static constructor it makes no RegisterCharset
 * call, so it is reached through its MetaClass or by direct construction.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
namespace csCNS_11643_F
{
	
	[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
	public class TPlCNS_11643_F : SBChSConvBase.TPlTableCharset
	{
		public override SBChSConvBase.TPlCharset.MetaClass GetMetaClass()
		{
			return csCNS_11643_F.TPlCNS_11643_F.MetaClass.fInstance;
		}
		
		public TPlCNS_11643_F() : base()
		{
		}
		
		public TPlCNS_11643_F(int Shift) : base(Shift)
		{
		}
		
		public TPlCNS_11643_F(bool NoInit) : base(NoInit)
		{
		}
		
		[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
		public class MetaClass : SBChSConvBase.TPlTableCharset.MetaClass
		{
			internal static readonly csCNS_11643_F.TPlCNS_11643_F.MetaClass fInstance = new MetaClass();

			public MetaClass()
			{
			}
			
			public static csCNS_11643_F.TPlCNS_11643_F.MetaClass Instance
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
					return typeof(csCNS_11643_F.TPlCNS_11643_F);
				}
			}
			
			public override object @new()
			{
				return new csCNS_11643_F.TPlCNS_11643_F();
			}
			
			public override object @new(int Shift)
			{
				return new csCNS_11643_F.TPlCNS_11643_F(Shift);
			}
			
			public override object @new(bool NoInit)
			{
				return new csCNS_11643_F.TPlCNS_11643_F(NoInit);
			}
		}
	}
}

/*
 * Defines a charset class built on the ASCII charset that reports one alias, a category and a
 * description. It registers itself with the charset registry through its single MetaClass object.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
namespace csARMSCII_8
{
	
	[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
	public class TPlARMSCII_8 : SBChSConvBase.TPlASCII
	{
		/// <summary>
		/// Runs once, before the first instance or static member of this class is used, and passes
		/// the shared MetaClass to RegisterCharset. Touching only the nested MetaClass does not
		/// trigger it.
		/// </summary>
		static TPlARMSCII_8()
		{
			SBChSConvBase.__Global.RegisterCharset(csARMSCII_8.TPlARMSCII_8.MetaClass.Instance as SBChSConvBase.TPlCharset.MetaClass);
		}
		
		protected internal override string GetAliases()
		{
			string result = "armscii-8";
			return result;
		}
		
		public override string GetCategory()
		{
			string result = "South European";
			return result;
		}
		
		public override string GetDescription()
		{
			string result = "Armenian (ARMSCII-8)";
			return result;
		}
		
		public override SBChSConvBase.TPlCharset.MetaClass GetMetaClass()
		{
			return csARMSCII_8.TPlARMSCII_8.MetaClass.fInstance;
		}
		
		public TPlARMSCII_8() : base()
		{
		}
		
		public TPlARMSCII_8(int Shift) : base(Shift)
		{
		}
		
		public TPlARMSCII_8(bool NoInit) : base(NoInit)
		{
		}
		
		[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
		public class MetaClass : SBChSConvBase.TPlASCII.MetaClass
		{
			internal static readonly csARMSCII_8.TPlARMSCII_8.MetaClass fInstance = new MetaClass();

			public MetaClass()
			{
			}
			
			public static csARMSCII_8.TPlARMSCII_8.MetaClass Instance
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
					return typeof(csARMSCII_8.TPlARMSCII_8);
				}
			}
			
			public override object @new()
			{
				return new csARMSCII_8.TPlARMSCII_8();
			}
			
			public override object @new(int Shift)
			{
				return new csARMSCII_8.TPlARMSCII_8(Shift);
			}
			
			public override object @new(bool NoInit)
			{
				return new csARMSCII_8.TPlARMSCII_8(NoInit);
			}
		}
	}
}

/*
 * Defines a charset class built on the ASCII charset that gives three aliases, a category and a
 * description. It registers itself with the charset registry through its single MetaClass object.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
namespace csAtariST
{
	
	[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
	public class TPlAtariST : SBChSConvBase.TPlASCII
	{
		/// <summary>
		/// Runs once, before this class is first instantiated or its statics are used, and hands
		/// the MetaClass singleton to RegisterCharset. Using only MetaClass does not run it.
		/// </summary>
		static TPlAtariST()
		{
			SBChSConvBase.__Global.RegisterCharset(csAtariST.TPlAtariST.MetaClass.Instance as SBChSConvBase.TPlCharset.MetaClass);
		}
		
		protected internal override string GetAliases()
		{
			string result = "atarist,atari,x-atarist";
			return result;
		}
		
		public override string GetCategory()
		{
			string result = "Western European";
			return result;
		}
		
		public override string GetDescription()
		{
			string result = "AtariST";
			return result;
		}
		
		public override SBChSConvBase.TPlCharset.MetaClass GetMetaClass()
		{
			return csAtariST.TPlAtariST.MetaClass.fInstance;
		}
		
		public TPlAtariST() : base()
		{
		}
		
		public TPlAtariST(int Shift) : base(Shift)
		{
		}
		
		public TPlAtariST(bool NoInit) : base(NoInit)
		{
		}
		
		[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
		public class MetaClass : SBChSConvBase.TPlASCII.MetaClass
		{
			internal static readonly csAtariST.TPlAtariST.MetaClass fInstance = new MetaClass();

			public MetaClass()
			{
			}
			
			public static csAtariST.TPlAtariST.MetaClass Instance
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
					return typeof(csAtariST.TPlAtariST);
				}
			}
			
			public override object @new()
			{
				return new csAtariST.TPlAtariST();
			}
			
			public override object @new(int Shift)
			{
				return new csAtariST.TPlAtariST(Shift);
			}
			
			public override object @new(bool NoInit)
			{
				return new csAtariST.TPlAtariST(NoInit);
			}
		}
	}
}

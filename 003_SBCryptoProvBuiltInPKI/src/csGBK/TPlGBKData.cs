/*
 * Declares TPlGBKData, a TPlTableCharset subclass that adds only constructors and a nested
 * singleton metaclass. It overrides no alias, category or description methods and has no static
 * constructor. Nothing in this class calls RegisterCharset.
 */
namespace csGBK {
	using SBUtils;
	using System;
	using System.Runtime.InteropServices;
	using System.Resources;
	using SBChSConvBase;

	[StructLayout(LayoutKind.Auto, CharSet=CharSet.Auto)] 
	public class TPlGBKData : TPlTableCharset
	{
		public override TPlCharset.MetaClass GetMetaClass()
		{
			return TPlGBKData.MetaClass.Instance;
		}
		
		public TPlGBKData() : base()
		{
		}
		
		public TPlGBKData(int Shift) : base(Shift)
		{
		}
		
		public TPlGBKData(bool NoInit) : base(NoInit)
		{
		}

		[StructLayout(LayoutKind.Auto, CharSet=CharSet.Auto)] 
		public new class MetaClass : SBChSConvBase.TPlTableCharset.MetaClass
		{
			/// <summary>
			/// Created once by the metaclass static constructor and readonly after that, so
			/// Instance always returns the same object.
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
					return typeof(TPlGBKData);
				}
			}
			
			static MetaClass()
			{
				fInstance = new MetaClass();
			}
			
			public override object @new()
			{
				return new TPlGBKData();
			}
			
			public override object @new(int Shift)
			{
				return new TPlGBKData(Shift);
			}
			
			public override object @new(bool NoInit)
			{
				return new TPlGBKData(NoInit);
			}

		}

	}

}

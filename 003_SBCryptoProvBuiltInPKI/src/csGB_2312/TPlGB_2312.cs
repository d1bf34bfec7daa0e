/*
 * Declares a table-driven charset type whose nested singleton MetaClass acts as its factory.
 * ActualType names the class, and the @new overloads map one to one onto the three constructors,
 * which forward to TPlTableCharset. The class makes no registration call.
 */
namespace csGB_2312 {
	using System;
	using System.Runtime.InteropServices;
	using SBChSConvBase;
	
	[StructLayout(LayoutKind.Auto, CharSet=CharSet.Auto)]
	public class TPlGB_2312 : TPlTableCharset {
		[StructLayout(LayoutKind.Auto, CharSet=CharSet.Auto)]
		public new class MetaClass : TPlTableCharset.MetaClass {
			/// <summary>
			/// Created once, on first use of MetaClass. Instance and GetMetaClass return this
			/// object rather than new ones.
			/// </summary>
			internal static readonly MetaClass fInstance = new MetaClass();
			public MetaClass() : base() {
			}
			
			public static MetaClass Instance {
				get {
					return fInstance;
				}
			}
			public override System.Type ActualType {
				get {
					return typeof(TPlGB_2312);
				}
			}
			public override object @new() {
				return new TPlGB_2312();
			}
			
			public override object @new(int Shift) {
				return new TPlGB_2312(Shift);
			}
			
			public override object @new(bool NoInit) {
				return new TPlGB_2312(NoInit);
			}
		}
		
		public override TPlCharset.MetaClass GetMetaClass() {
			return MetaClass.fInstance;
		}
		
		public TPlGB_2312() : base() {
		}
		
		public TPlGB_2312(int Shift) : base(Shift) {
		}
		
		public TPlGB_2312(bool NoInit) : base(NoInit) {
		}
	}
}

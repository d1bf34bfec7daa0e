/*
 * Declares a table-driven charset type, together with a singleton MetaClass that reports the
 * concrete type and creates instances. Each @new overload calls the constructor taking the same
 * argument, and that constructor passes it unchanged to TPlTableCharset. No static constructor
 * registers it.
 */
namespace csGB_18030 {
	using System;
	using System.Runtime.InteropServices;
	using SBChSConvBase;
	
	[StructLayout(LayoutKind.Auto, CharSet=CharSet.Auto)]
	public class TPlGB_18030Data : TPlTableCharset {
		[StructLayout(LayoutKind.Auto, CharSet=CharSet.Auto)]
		public new class MetaClass : TPlTableCharset.MetaClass {
			/// <summary>
			/// Built once when MetaClass initialises. GetMetaClass on every TPlGB_18030Data returns
			/// this same object.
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
					return typeof(TPlGB_18030Data);
				}
			}
			public override object @new() {
				return new TPlGB_18030Data();
			}
			
			public override object @new(int Shift) {
				return new TPlGB_18030Data(Shift);
			}
			
			public override object @new(bool NoInit) {
				return new TPlGB_18030Data(NoInit);
			}
		}
		
		public override TPlCharset.MetaClass GetMetaClass() {
			return MetaClass.fInstance;
		}
		
		public TPlGB_18030Data() : base() {
		}
		
		public TPlGB_18030Data(int Shift) : base(Shift) {
		}
		
		public TPlGB_18030Data(bool NoInit) : base(NoInit) {
		}
	}
}

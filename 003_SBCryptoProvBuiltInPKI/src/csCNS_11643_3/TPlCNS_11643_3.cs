/*
 * Declares a table-driven charset type and a singleton MetaClass that acts as its factory.
 * ActualType names the class, and the three @new overloads build instances through the
 * constructors with the same argument, each forwarding to TPlTableCharset. Nothing here registers
 * the charset.
 */
namespace csCNS_11643_3 {
	using System;
	using System.Runtime.InteropServices;
	using SBChSConvBase;
	
	[StructLayout(LayoutKind.Auto, CharSet=CharSet.Auto)]
	public class TPlCNS_11643_3 : TPlTableCharset {
		[StructLayout(LayoutKind.Auto, CharSet=CharSet.Auto)]
		public new class MetaClass : TPlTableCharset.MetaClass {
			/// <summary>
			/// Created once, on first use of MetaClass. Instance and GetMetaClass both return this
			/// same object rather than building a new one.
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
					return typeof(TPlCNS_11643_3);
				}
			}
			public override object @new() {
				return new TPlCNS_11643_3();
			}
			
			public override object @new(int Shift) {
				return new TPlCNS_11643_3(Shift);
			}
			
			public override object @new(bool NoInit) {
				return new TPlCNS_11643_3(NoInit);
			}
		}
		
		public override TPlCharset.MetaClass GetMetaClass() {
			return MetaClass.fInstance;
		}
		
		public TPlCNS_11643_3() : base() {
		}
		
		public TPlCNS_11643_3(int Shift) : base(Shift) {
		}
		
		public TPlCNS_11643_3(bool NoInit) : base(NoInit) {
		}
	}
}

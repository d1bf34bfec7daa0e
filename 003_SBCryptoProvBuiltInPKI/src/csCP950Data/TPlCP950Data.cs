/*
 * Declares a table-driven charset type with a singleton MetaClass factory. ActualType names the
 * class, and the three @new overloads construct instances through the constructors with the same
 * argument, all forwarding to TPlTableCharset. The class has no static registration.
 */
namespace csCP950Data {
	using System;
	using System.Runtime.InteropServices;
	using SBChSConvBase;
	
	[StructLayout(LayoutKind.Auto, CharSet=CharSet.Auto)]
	public class TPlCP950Data : TPlTableCharset {
		[StructLayout(LayoutKind.Auto, CharSet=CharSet.Auto)]
		public new class MetaClass : TPlTableCharset.MetaClass {
			/// <summary>
			/// Created once, on first use of MetaClass. It is shared: Instance and every instance's
			/// GetMetaClass return it.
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
					return typeof(TPlCP950Data);
				}
			}
			public override object @new() {
				return new TPlCP950Data();
			}
			
			public override object @new(int Shift) {
				return new TPlCP950Data(Shift);
			}
			
			public override object @new(bool NoInit) {
				return new TPlCP950Data(NoInit);
			}
		}
		
		public override TPlCharset.MetaClass GetMetaClass() {
			return MetaClass.fInstance;
		}
		
		public TPlCP950Data() : base() {
		}
		
		public TPlCP950Data(int Shift) : base(Shift) {
		}
		
		public TPlCP950Data(bool NoInit) : base(NoInit) {
		}
	}
}

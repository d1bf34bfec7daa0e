/*
 * Defines a table-driven charset that, unlike the other TPlTableCharset subclasses here, registers
 * itself and reports fixed aliases, category and description. The static constructor registers the
 * singleton MetaClass. That metaclass's @new overloads construct instances with the same argument,
 * and each constructor forwards it to TPlTableCharset.
 */
namespace csCP875 {
	using System;
	using System.Runtime.InteropServices;
	using SBChSConvBase;
	
	[StructLayout(LayoutKind.Auto, CharSet=CharSet.Auto)]
	public class TPlCP875 : TPlTableCharset {
		/// <summary>
		/// Runs once, before TPlCP875 is first constructed or one of its static members is used.
		/// Accessing only the nested MetaClass does not trigger registration.
		/// </summary>
		static TPlCP875() {
			SBChSConvBase.__Global.RegisterCharset(MetaClass.Instance);
		}
		
		[StructLayout(LayoutKind.Auto, CharSet=CharSet.Auto)]
		public new class MetaClass : TPlTableCharset.MetaClass {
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
					return typeof(TPlCP875);
				}
			}
			public override object @new() {
				return new TPlCP875();
			}
			
			public override object @new(int Shift) {
				return new TPlCP875(Shift);
			}
			
			public override object @new(bool NoInit) {
				return new TPlCP875(NoInit);
			}
		}
		
		/// <summary>
		/// Returns four aliases separated by commas with no spaces. The hyphenated and unhyphenated
		/// IBM forms both appear.
		/// </summary>
		protected internal override string GetAliases() {
			string result = default;
			unchecked {
				result = "ibm875,ibm-875,cp875,875";
				return result;
			}
		}
		
		public override string GetCategory() {
			string result = default;
			unchecked {
				result = "South European";
				return result;
			}
		}
		
		public override string GetDescription() {
			string result = default;
			unchecked {
				result = "Greek (IBM-875)";
				return result;
			}
		}
		
		public override TPlCharset.MetaClass GetMetaClass() {
			return MetaClass.fInstance;
		}
		
		public TPlCP875() : base() {
		}
		
		public TPlCP875(int Shift) : base(Shift) {
		}
		
		public TPlCP875(bool NoInit) : base(NoInit) {
		}
	}
}

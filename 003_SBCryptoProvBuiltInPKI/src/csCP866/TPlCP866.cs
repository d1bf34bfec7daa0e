/*
 * Defines an ASCII-derived charset that enters the shared registry and supplies its own alias
 * list, category and description. Its singleton MetaClass is registered from the static
 * constructor and also serves as the factory: ActualType names this class, and each @new overload
 * calls the constructor with the same argument, which forwards it to TPlASCII.
 */
namespace csCP866 {
	using System;
	using System.Runtime.InteropServices;
	using SBChSConvBase;
	
	[StructLayout(LayoutKind.Auto, CharSet=CharSet.Auto)]
	public class TPlCP866 : TPlASCII {
		/// <summary>
		/// Runs exactly once, before TPlCP866 is first constructed or one of its static members is
		/// used. Touching only MetaClass.Instance does not trigger it, because the nested class is
		/// a separate type.
		/// </summary>
		static TPlCP866() {
			SBChSConvBase.__Global.RegisterCharset(MetaClass.Instance);
		}
		
		[StructLayout(LayoutKind.Auto, CharSet=CharSet.Auto)]
		public new class MetaClass : TPlASCII.MetaClass {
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
					return typeof(TPlCP866);
				}
			}
			public override object @new() {
				return new TPlCP866();
			}
			
			public override object @new(int Shift) {
				return new TPlCP866(Shift);
			}
			
			public override object @new(bool NoInit) {
				return new TPlCP866(NoInit);
			}
		}
		
		/// <summary>
		/// Returns the alias names as a single comma-separated string with no spaces.
		/// </summary>
		protected internal override string GetAliases() {
			string result = default;
			unchecked {
				result = "dos-866,ibm866,csIBM866,cp866,866";
				return result;
			}
		}
		
		public override string GetCategory() {
			string result = default;
			unchecked {
				result = "Cyrillic";
				return result;
			}
		}
		
		public override string GetDescription() {
			string result = default;
			unchecked {
				result = "Cyrillic/Russian (IBM-866)";
				return result;
			}
		}
		
		public override TPlCharset.MetaClass GetMetaClass() {
			return MetaClass.fInstance;
		}
		
		public TPlCP866() : base() {
		}
		
		public TPlCP866(int Shift) : base(Shift) {
		}
		
		public TPlCP866(bool NoInit) : base(NoInit) {
		}
	}
}

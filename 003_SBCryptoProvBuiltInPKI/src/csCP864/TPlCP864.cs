/*
 * Defines an ASCII-derived charset that adds itself to the shared charset registry and reports
 * fixed alias, category and description strings. Registration runs in the static constructor,
 * which hands over the singleton MetaClass. That MetaClass then creates instances through its @new
 * overloads, each forwarding its argument to the matching constructor and on to TPlASCII.
 */
namespace csCP864 {
	using System;
	using System.Runtime.InteropServices;
	using SBChSConvBase;
	
	[StructLayout(LayoutKind.Auto, CharSet=CharSet.Auto)]
	public class TPlCP864 : TPlASCII {
		/// <summary>
		/// Runs once, before the first instance is built or any static member of TPlCP864 is used.
		/// Reading the nested MetaClass.Instance alone initialises only the nested type, so it does
		/// not trigger this registration.
		/// </summary>
		static TPlCP864() {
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
					return typeof(TPlCP864);
				}
			}
			public override object @new() {
				return new TPlCP864();
			}
			
			public override object @new(int Shift) {
				return new TPlCP864(Shift);
			}
			
			public override object @new(bool NoInit) {
				return new TPlCP864(NoInit);
			}
		}
		
		/// <summary>
		/// Returns every alias in one comma-separated string, with no spaces around the commas.
		/// </summary>
		protected internal override string GetAliases() {
			string result = default;
			unchecked {
				result = "dos-864,ibm864,csIBM864,cp864,864";
				return result;
			}
		}
		
		public override string GetCategory() {
			string result = default;
			unchecked {
				result = "Arabic";
				return result;
			}
		}
		
		public override string GetDescription() {
			string result = default;
			unchecked {
				result = "DOS Arabic (IBM-864)";
				return result;
			}
		}
		
		public override TPlCharset.MetaClass GetMetaClass() {
			return MetaClass.fInstance;
		}
		
		public TPlCP864() : base() {
		}
		
		public TPlCP864(int Shift) : base(Shift) {
		}
		
		public TPlCP864(bool NoInit) : base(NoInit) {
		}
	}
}

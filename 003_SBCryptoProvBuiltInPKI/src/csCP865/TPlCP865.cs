/*
 * Defines an ASCII-derived charset that registers itself and describes itself through fixed
 * strings. The static constructor passes the singleton MetaClass to RegisterCharset. Instances
 * come from that metaclass's @new overloads or directly from the three constructors, and all of
 * them forward their argument to TPlASCII.
 */
namespace csCP865 {
	using System;
	using System.Runtime.InteropServices;
	using SBChSConvBase;
	
	[StructLayout(LayoutKind.Auto, CharSet=CharSet.Auto)]
	public class TPlCP865 : TPlASCII {
		/// <summary>
		/// C# runs this once per type, before the first construction or first use of a static
		/// member of TPlCP865. Accessing only the nested MetaClass does not run it.
		/// </summary>
		static TPlCP865() {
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
					return typeof(TPlCP865);
				}
			}
			public override object @new() {
				return new TPlCP865();
			}
			
			public override object @new(int Shift) {
				return new TPlCP865(Shift);
			}
			
			public override object @new(bool NoInit) {
				return new TPlCP865(NoInit);
			}
		}
		
		/// <summary>
		/// Returns five aliases joined by commas, with no spaces between them.
		/// </summary>
		protected internal override string GetAliases() {
			string result = default;
			unchecked {
				result = "dos-865,ibm865,csIBM865,cp865,865";
				return result;
			}
		}
		
		public override string GetCategory() {
			string result = default;
			unchecked {
				result = "North European";
				return result;
			}
		}
		
		public override string GetDescription() {
			string result = default;
			unchecked {
				result = "DOS Nordic (IBM-865)";
				return result;
			}
		}
		
		public override TPlCharset.MetaClass GetMetaClass() {
			return MetaClass.fInstance;
		}
		
		public TPlCP865() : base() {
		}
		
		public TPlCP865(int Shift) : base(Shift) {
		}
		
		public TPlCP865(bool NoInit) : base(NoInit) {
		}
	}
}

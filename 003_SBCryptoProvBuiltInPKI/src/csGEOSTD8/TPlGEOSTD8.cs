/*
 * Defines an ASCII-derived charset that registers itself and supplies fixed alias, category and
 * description strings. The static constructor passes the singleton MetaClass to RegisterCharset.
 * That metaclass then creates instances through its @new overloads, each forwarding its argument
 * through the matching constructor to TPlASCII.
 */
namespace csGEOSTD8 {
	using System;
	using System.Runtime.InteropServices;
	using SBChSConvBase;
	
	[StructLayout(LayoutKind.Auto, CharSet=CharSet.Auto)]
	public class TPlGEOSTD8 : TPlASCII {
		/// <summary>
		/// Runs once, before the first TPlGEOSTD8 is created or a static member of it is used.
		/// Reading only the nested MetaClass.Instance initialises that nested type alone and does
		/// not register anything.
		/// </summary>
		static TPlGEOSTD8() {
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
					return typeof(TPlGEOSTD8);
				}
			}
			public override object @new() {
				return new TPlGEOSTD8();
			}
			
			public override object @new(int Shift) {
				return new TPlGEOSTD8(Shift);
			}
			
			public override object @new(bool NoInit) {
				return new TPlGEOSTD8(NoInit);
			}
		}
		
		/// <summary>
		/// Returns two aliases in one comma-separated string with no spaces.
		/// </summary>
		protected internal override string GetAliases() {
			string result = default;
			unchecked {
				result = "geostd8,geo8-gov";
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
				result = "Georgian (GEOSTD8)";
				return result;
			}
		}
		
		public override TPlCharset.MetaClass GetMetaClass() {
			return MetaClass.fInstance;
		}
		
		public TPlGEOSTD8() : base() {
		}
		
		public TPlGEOSTD8(int Shift) : base(Shift) {
		}
		
		public TPlGEOSTD8(bool NoInit) : base(NoInit) {
		}
	}
}

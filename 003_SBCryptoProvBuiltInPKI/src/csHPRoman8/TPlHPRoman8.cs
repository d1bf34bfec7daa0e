/*
 * Defines an ASCII-derived charset that adds itself to the shared registry and describes itself
 * through constant strings. The static constructor registers the singleton MetaClass. That
 * metaclass reports the concrete type through ActualType and builds instances with @new, each
 * overload forwarding its argument to the constructor with the same signature and on to TPlASCII.
 */
namespace csHPRoman8 {
	using System;
	using System.Runtime.InteropServices;
	using SBChSConvBase;
	
	[StructLayout(LayoutKind.Auto, CharSet=CharSet.Auto)]
	public class TPlHPRoman8 : TPlASCII {
		/// <summary>
		/// Executes once, before TPlHPRoman8 is first instantiated or one of its static members is
		/// accessed. Reading only the nested MetaClass.Instance does not trigger registration.
		/// </summary>
		static TPlHPRoman8() {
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
					return typeof(TPlHPRoman8);
				}
			}
			public override object @new() {
				return new TPlHPRoman8();
			}
			
			public override object @new(int Shift) {
				return new TPlHPRoman8(Shift);
			}
			
			public override object @new(bool NoInit) {
				return new TPlHPRoman8(NoInit);
			}
		}
		
		protected internal override string GetAliases() {
			string result = default;
			unchecked {
				// Returns five aliases as one comma-separated string with no spaces. The names mix
				// upper and lower case as written.
				result = "hp-roman8,roman8,r8,csHPRoman8,X-roman8";
				return result;
			}
		}
		
		public override string GetCategory() {
			string result = default;
			unchecked {
				result = "Western European";
				return result;
			}
		}
		
		public override string GetDescription() {
			string result = default;
			unchecked {
				result = "HP Roman-8";
				return result;
			}
		}
		
		public override TPlCharset.MetaClass GetMetaClass() {
			return MetaClass.fInstance;
		}
		
		public TPlHPRoman8() : base() {
		}
		
		public TPlHPRoman8(int Shift) : base(Shift) {
		}
		
		public TPlHPRoman8(bool NoInit) : base(NoInit) {
		}
	}
}

/*
 * Defines an ASCII-derived charset that registers itself and reports its own names, category and
 * description. The static constructor hands the singleton MetaClass to RegisterCharset. That
 * metaclass builds instances through @new, with each overload forwarding its argument to the
 * matching constructor and on to TPlASCII. The alias list covers six comma-separated names in one
 * string.
 */
namespace csCP874 {
	using System;
	using System.Runtime.InteropServices;
	using SBChSConvBase;
	
	[StructLayout(LayoutKind.Auto, CharSet=CharSet.Auto)]
	public class TPlCP874 : TPlASCII {
		/// <summary>
		/// Executes once per type, before the first instance or the first static member access on
		/// TPlCP874. Merely reading TPlCP874.MetaClass.Instance does not run it, since that touches
		/// only the nested type.
		/// </summary>
		static TPlCP874() {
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
					return typeof(TPlCP874);
				}
			}
			public override object @new() {
				return new TPlCP874();
			}
			
			public override object @new(int Shift) {
				return new TPlCP874(Shift);
			}
			
			public override object @new(bool NoInit) {
				return new TPlCP874(NoInit);
			}
		}
		
		protected internal override string GetAliases() {
			string result = default;
			unchecked {
				// Returns the six names as one comma-separated string with no spaces.
				result = "windows-874,cp874,dos-874,ibm874,tis-620,874";
				return result;
			}
		}
		
		public override string GetCategory() {
			string result = default;
			unchecked {
				result = "South-West Asian";
				return result;
			}
		}
		
		public override string GetDescription() {
			string result = default;
			unchecked {
				result = "Thai (ISO-8859-11/TIS-620/Windows-874)";
				return result;
			}
		}
		
		public override TPlCharset.MetaClass GetMetaClass() {
			return MetaClass.fInstance;
		}
		
		public TPlCP874() : base() {
		}
		
		public TPlCP874(int Shift) : base(Shift) {
		}
		
		public TPlCP874(bool NoInit) : base(NoInit) {
		}
	}
}

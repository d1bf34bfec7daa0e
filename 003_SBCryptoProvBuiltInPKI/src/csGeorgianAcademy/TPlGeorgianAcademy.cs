/*
 * Defines an ASCII-derived charset that registers itself and reports a single alias, a category
 * and a description as constant strings. Registration happens in the static constructor using the
 * singleton MetaClass. The same metaclass is the factory: its @new overloads call the constructor
 * taking the same argument, which forwards it to TPlASCII.
 */
namespace csGeorgianAcademy {
	using System;
	using System.Runtime.InteropServices;
	using SBChSConvBase;
	
	[StructLayout(LayoutKind.Auto, CharSet=CharSet.Auto)]
	public class TPlGeorgianAcademy : TPlASCII {
		/// <summary>
		/// C# runs this once, before the first construction of TPlGeorgianAcademy or the first use
		/// of one of its static members. Using only the nested MetaClass leaves registration
		/// undone, because that nested class is initialised separately.
		/// </summary>
		static TPlGeorgianAcademy() {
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
					return typeof(TPlGeorgianAcademy);
				}
			}
			public override object @new() {
				return new TPlGeorgianAcademy();
			}
			
			public override object @new(int Shift) {
				return new TPlGeorgianAcademy(Shift);
			}
			
			public override object @new(bool NoInit) {
				return new TPlGeorgianAcademy(NoInit);
			}
		}
		
		/// <summary>
		/// The list holds a single name, so the returned string contains no comma.
		/// </summary>
		protected internal override string GetAliases() {
			string result = default;
			unchecked {
				result = "georgian-academy";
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
				result = "Georgian (Academy)";
				return result;
			}
		}
		
		public override TPlCharset.MetaClass GetMetaClass() {
			return MetaClass.fInstance;
		}
		
		public TPlGeorgianAcademy() : base() {
		}
		
		public TPlGeorgianAcademy(int Shift) : base(Shift) {
		}
		
		public TPlGeorgianAcademy(bool NoInit) : base(NoInit) {
		}
	}
}

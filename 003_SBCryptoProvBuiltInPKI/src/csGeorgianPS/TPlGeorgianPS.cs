/*
 * Defines an ASCII-derived charset that registers itself and returns fixed alias, category and
 * description text. The static constructor hands the singleton MetaClass to RegisterCharset.
 * Instances are created by that metaclass's @new overloads or by the constructors directly, and
 * either route forwards the argument to TPlASCII.
 */
namespace csGeorgianPS {
	using System;
	using System.Runtime.InteropServices;
	using SBChSConvBase;
	
	[StructLayout(LayoutKind.Auto, CharSet=CharSet.Auto)]
	public class TPlGeorgianPS : TPlASCII {
		/// <summary>
		/// Runs once per type, before the first TPlGeorgianPS is constructed or one of its static
		/// members is used. Accessing the nested MetaClass by itself does not run it.
		/// </summary>
		static TPlGeorgianPS() {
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
					return typeof(TPlGeorgianPS);
				}
			}
			public override object @new() {
				return new TPlGeorgianPS();
			}
			
			public override object @new(int Shift) {
				return new TPlGeorgianPS(Shift);
			}
			
			public override object @new(bool NoInit) {
				return new TPlGeorgianPS(NoInit);
			}
		}
		
		/// <summary>
		/// Only one alias is listed, so the returned string has no comma separators.
		/// </summary>
		protected internal override string GetAliases() {
			string result = default;
			unchecked {
				result = "georgian-ps";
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
				result = "Georgian (PS)";
				return result;
			}
		}
		
		public override TPlCharset.MetaClass GetMetaClass() {
			return MetaClass.fInstance;
		}
		
		public TPlGeorgianPS() : base() {
		}
		
		public TPlGeorgianPS(int Shift) : base(Shift) {
		}
		
		public TPlGeorgianPS(bool NoInit) : base(NoInit) {
		}
	}
}

/*
 * Defines an ASCII-derived charset that registers itself and returns fixed alias, category and
 * description text. The static constructor registers the singleton MetaClass. That object's @new
 * overloads create instances through the matching constructors, which pass their argument straight
 * to TPlASCII. GetMetaClass returns the same singleton from every instance.
 */
namespace csCP869 {
	using System;
	using System.Runtime.InteropServices;
	using SBChSConvBase;
	
	[StructLayout(LayoutKind.Auto, CharSet=CharSet.Auto)]
	public class TPlCP869 : TPlASCII {
		/// <summary>
		/// Runs once, before the first TPlCP869 is created or a static member of it is used. Using
		/// the nested MetaClass alone does not cause registration.
		/// </summary>
		static TPlCP869() {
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
					return typeof(TPlCP869);
				}
			}
			public override object @new() {
				return new TPlCP869();
			}
			
			public override object @new(int Shift) {
				return new TPlCP869(Shift);
			}
			
			public override object @new(bool NoInit) {
				return new TPlCP869(NoInit);
			}
		}
		
		/// <summary>
		/// Returns six aliases in one string. Unlike the neighbouring codepages, the last entry is
		/// the csIBM form rather than the bare number.
		/// </summary>
		protected internal override string GetAliases() {
			string result = default;
			unchecked {
				result = "dos-869,ibm869,cp-gr,cp869,869,csIBM869";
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
				result = "Greek, Modern (IBM-869)";
				return result;
			}
		}
		
		public override TPlCharset.MetaClass GetMetaClass() {
			return MetaClass.fInstance;
		}
		
		public TPlCP869() : base() {
		}
		
		public TPlCP869(int Shift) : base(Shift) {
		}
		
		public TPlCP869(bool NoInit) : base(NoInit) {
		}
	}
}

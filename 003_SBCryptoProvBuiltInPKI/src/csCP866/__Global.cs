/*
 * Registers the TPlCP866 metaclass instance with SBChSConvBase once, using a static flag.
 */
using System.Runtime.InteropServices;
using SBChSConvBase;
using SBUtils;
namespace csCP866{
	[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
	public static class __Global {
		internal const string SCP866 = "Cyrillic/Russian (IBM-866)";
		internal static bool bIsInit = false;
		public static void  Initialize(){if (!bIsInit) {
          SBChSConvBase.__Global.RegisterCharset(TPlCP866.MetaClass.Instance);
          // Marked after RegisterCharset returns, so a throw lets the next call try again.
          bIsInit = true;
        }}
	}
}

/*
 * Registers TPlCP1006 through SBChSConvBase.RegisterCharset once per flag. It also holds a display
 * name and a category string as constants.
 */
using System.Runtime.InteropServices;
using SBChSConvBase;
using SBUtils;

namespace csCP1006{
	[StructLayout(LayoutKind.Auto, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
	public static class __Global {
		internal const string SCP1006Category = "South-West Asian";
		internal const string SCP1006 = "IBM AIX Pakistan (Urdu)";
	  internal static bool bIsInit = false;
    public static void  Initialize(){if (!bIsInit) {
          SBChSConvBase.__Global.RegisterCharset(TPlCP1006.MetaClass.Instance);
          // Set after registering, so a failed RegisterCharset call is attempted again on the next
          // Initialize.
          bIsInit = true;
        }}
	}
}

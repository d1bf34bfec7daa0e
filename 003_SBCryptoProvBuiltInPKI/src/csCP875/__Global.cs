/*
 * Initialize passes TPlCP875's metaclass instance to SBChSConvBase.RegisterCharset once, tracked
 * by the static bIsInit flag.
 */
using System.Runtime.InteropServices;
using SBChSConvBase;
using SBUtils;
namespace csCP875{
	[StructLayout(LayoutKind.Auto, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
	public static class __Global {
    internal const string SCP875 = "Greek (IBM-875)";
    internal static bool bIsInit = false;
    public static void Initialize() {
      if (!bIsInit) {
        SBChSConvBase.__Global.RegisterCharset(TPlCP875.MetaClass.Instance);
        // Assigned after the call; a throwing registration leaves it false and is attempted again.
        bIsInit = true;
      }
    }
	}
}

/*
 * Initialize passes TPlCP1253's metaclass instance to SBChSConvBase.RegisterCharset once, tracked
 * by the static bIsInit flag.
 */
using System.Runtime.InteropServices;
using SBChSConvBase;
using SBUtils;
namespace csCP1253 {
  [StructLayout(LayoutKind.Auto, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
  public static class __Global {
    internal const string SCP1253 = "Greek (Windows-1253)";
    internal static bool bIsInit = false;
    public static void Initialize() {
      if (!bIsInit) {
        SBChSConvBase.__Global.RegisterCharset(TPlCP1253.MetaClass.Instance);
        // Marked after registering, so an exception from RegisterCharset lets a later Initialize
        // try again.
        bIsInit = true;
      }
    }
  }
}

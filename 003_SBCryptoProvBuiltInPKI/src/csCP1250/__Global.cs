/*
 * Registers TPlCP1250's metaclass instance with SBChSConvBase on first Initialize and makes every
 * later call a no-op.
 */
using System.Runtime.InteropServices;
using SBChSConvBase;
using SBUtils;
namespace csCP1250 {
  [StructLayout(LayoutKind.Auto, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
  public static class __Global {
    internal const string SCP1250 = "Central European (Windows-1250)";
    internal static bool bIsInit = false;
    public static void  Initialize(){if (!bIsInit) {
          SBChSConvBase.__Global.RegisterCharset(TPlCP1250.MetaClass.Instance);
          // Recorded after registration returns, so a throwing RegisterCharset is retried on the
          // next call.
          bIsInit = true;
        }}
  }
}

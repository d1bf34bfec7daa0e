/*
 * Passes the TPlAtariST metaclass instance to SBChSConvBase.RegisterCharset on the first
 * Initialize call, and skips it on later calls.
 */
using System.Runtime.InteropServices;
using SBChSConvBase;
using SBUtils;
namespace csAtariST {
  [StructLayout(LayoutKind.Auto, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
  public static class __Global {
    internal const string SAtariST = "AtariST";
    internal static bool bIsInit = false;
    public static void Initialize() {
      if (!bIsInit) {
        SBChSConvBase.__Global.RegisterCharset(TPlAtariST.MetaClass.Instance);
        // Raised after registration succeeds; if RegisterCharset throws, the next call tries
        // again.
        bIsInit = true;
      }
    }
  }
}

/*
 * Registers TPlBigFive's metaclass instance with SBChSConvBase, guarded by bIsInit so repeated
 * Initialize calls do nothing.
 */
using System.Runtime.InteropServices;
using SBChSConvBase;
using SBUtils;
namespace csBigFive {
  [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
  public static class __Global {
    internal const string SBigFive = "Chinese Traditional (Big5)";
    internal static bool bIsInit = false;
    public static void Initialize() {
      if (!bIsInit) {
        SBChSConvBase.__Global.RegisterCharset(TPlBigFive.MetaClass.Instance);
        // Assigned after the call, so an exception from RegisterCharset leaves registration
        // pending.
        bIsInit = true;
      }
    }
  }
}

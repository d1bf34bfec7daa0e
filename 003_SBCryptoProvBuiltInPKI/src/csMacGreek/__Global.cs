/*
 * Passes the TPlMacGreek metaclass instance to SBChSConvBase.RegisterCharset once, using a static
 * flag.
 */
using System.Runtime.InteropServices;
using SBChSConvBase;
using SBUtils;
namespace csMacGreek {
  [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
  public static class __Global {
    internal const string SMacGreek = "Greek (Mac)";

    internal static bool bIsInit = false;
    public static void Initialize() {
      if (!bIsInit) {
        SBChSConvBase.__Global.RegisterCharset(TPlMacGreek.MetaClass.Instance);
        // Set only after registration returns, so an exception leaves it false for a retry.
        bIsInit = true;
      }
    }
  }
}

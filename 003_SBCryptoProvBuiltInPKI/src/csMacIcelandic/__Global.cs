/*
 * Registers the TPlMacIcelandic metaclass instance with SBChSConvBase on first Initialize; bIsInit
 * makes repeats no-ops.
 */
using System.Runtime.InteropServices;
using SBChSConvBase;
using SBUtils;
namespace csMacIcelandic {
  [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
  public static class __Global {
    internal const string SMacIcelandic = "Icelandic (Mac)";
    internal static bool bIsInit = false;
    public static void Initialize() {
      if (!bIsInit) {
        SBChSConvBase.__Global.RegisterCharset(TPlMacIcelandic.MetaClass.Instance);
        // Set after registering succeeds, so an exception lets the next call retry.
        bIsInit = true;
      }
    }
  }
}

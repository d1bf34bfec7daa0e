/*
 * Initialize registers TPlMacThai's metaclass instance with SBChSConvBase on first use; name and
 * category strings sit beside it as constants.
 */
using System.Runtime.InteropServices;
using SBChSConvBase;
using SBUtils;
namespace csMacThai {
  [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
  public static class __Global {
    internal const string SMacThaiCategory = "South-West Asian";
    internal const string SMacThai = "Thai (Mac)";
    internal static bool bIsInit = false;
    public static void Initialize() {
      if (!bIsInit) {
        SBChSConvBase.__Global.RegisterCharset(TPlMacThai.MetaClass.Instance);
        // Set after RegisterCharset returns, so an exception leaves registration open for a later
        // retry.
        bIsInit = true;
      }
    }
  }
}

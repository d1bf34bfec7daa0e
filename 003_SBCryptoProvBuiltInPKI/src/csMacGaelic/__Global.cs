/*
 * Registers TPlMacGaelic's metaclass instance with SBChSConvBase once, behind bIsInit, and keeps a
 * display name and a category string as constants.
 */
using System.Runtime.InteropServices;
using SBChSConvBase;
using SBUtils;
namespace csMacGaelic {
  [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
  public static class __Global {
    internal const string SMacGaelicCategory = "North European";
    internal const string SMacGaelic = "Gaelic (Mac)";
    internal static bool bIsInit = false;
    public static void Initialize() {
      if (!bIsInit) {
        SBChSConvBase.__Global.RegisterCharset(TPlMacGaelic.MetaClass.Instance);
        // Marked after the call, so a failing RegisterCharset is retried on the next Initialize.
        bIsInit = true;
      }
    }
  }
}

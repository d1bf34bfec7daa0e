/*
 * Registers the TPlMacRomanian metaclass instance with SBChSConvBase once, with bIsInit skipping
 * later Initialize calls.
 */
using System.Runtime.InteropServices;
using SBChSConvBase;
using SBUtils;
namespace csMacRomanian {
  [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
  public static class __Global {
    internal const string SMacRomanian = "Romanian (Mac)";
    internal static bool bIsInit = false;
    public static void Initialize() {
      if (!bIsInit) {
        SBChSConvBase.__Global.RegisterCharset(TPlMacRomanian.MetaClass.Instance);
        // Raised only after registration returns, so a failed attempt is retried next call.
        bIsInit = true;
      }
    }
  }
}

/*
 * Registers the TPlMacTurkish metaclass instance with SBChSConvBase once, guarded by a static
 * flag.
 */
using System.Runtime.InteropServices;
using SBChSConvBase;
using SBUtils;
namespace csMacTurkish {
  [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
  public static class __Global {
    internal const string SMacTurkish = "Turkish (Mac)";

    internal static bool bIsInit = false;
    public static void Initialize() {
      if (!bIsInit) {
        SBChSConvBase.__Global.RegisterCharset(TPlMacTurkish.MetaClass.Instance);
        // Comes after the call, so a throwing registration is attempted again next time.
        bIsInit = true;
      }
    }
  }
}

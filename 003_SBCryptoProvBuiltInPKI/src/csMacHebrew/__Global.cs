/*
 * Initialize registers TPlMacHebrew's metaclass instance with SBChSConvBase once, skipping later
 * calls.
 */
using System.Runtime.InteropServices;
using SBChSConvBase;
using SBUtils;
namespace csMacHebrew {
  [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
  public static class __Global {
    internal const string SMacHebrew = "Hebrew (Mac)";
    internal static bool bIsInit = false;
    public static void Initialize() {
      if (!bIsInit) {
        SBChSConvBase.__Global.RegisterCharset(TPlMacHebrew.MetaClass.Instance);
        // Follows RegisterCharset, so a throwing registration is attempted again next time.
        bIsInit = true;
      }
    }
  }
}

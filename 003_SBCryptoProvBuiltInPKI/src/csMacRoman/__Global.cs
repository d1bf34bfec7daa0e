/*
 * Hands TPlMacRoman's metaclass instance to SBChSConvBase.RegisterCharset once, gated by bIsInit.
 */
using System.Runtime.InteropServices;
using SBChSConvBase;
using SBUtils;
namespace csMacRoman {
  [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
  public static class __Global {
    internal const string SMacRoman = "Roman (Mac)";
    internal static bool bIsInit = false;
    public static void Initialize() {
      if (!bIsInit) {
        SBChSConvBase.__Global.RegisterCharset(TPlMacRoman.MetaClass.Instance);
        // Assigned after the call; a throw from RegisterCharset keeps the flag false for a retry.
        bIsInit = true;
      }
    }
  }
}

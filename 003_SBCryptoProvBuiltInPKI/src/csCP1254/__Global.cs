/*
 * Registers TPlCP1254 with SBChSConvBase through its metaclass instance once, then skips
 * registration on any later Initialize.
 */
using System.Runtime.InteropServices;
using SBChSConvBase;
using SBUtils;
namespace csCP1254 {
  [StructLayout(LayoutKind.Auto, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
  public static class __Global {
    internal const string SCP1254 = "Turkish (Windows-1254)";
    internal static bool bIsInit = false;
    public static void Initialize() {
      if (!bIsInit) {
        SBChSConvBase.__Global.RegisterCharset(TPlCP1254.MetaClass.Instance);
        // Set after RegisterCharset returns; a throw leaves it false and the next call retries.
        bIsInit = true;
      }
    }
  }
}

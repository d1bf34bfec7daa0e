/*
 * Registers TPlCP1258 with SBChSConvBase through its metaclass instance on the first Initialize
 * call. A display name and a category string sit alongside as constants.
 */
using System.Runtime.InteropServices;
using SBChSConvBase;
using SBUtils;

namespace csCP1258 {
  [StructLayout(LayoutKind.Auto, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
  public static class __Global {
    internal const string SCP1258Category = "South-West Asian";
    internal const string SCP1258 = "Vietnamese (Windows-1258)";
    internal static bool bIsInit = false;
    public static void Initialize() {
      if (!bIsInit) {
        SBChSConvBase.__Global.RegisterCharset(TPlCP1258.MetaClass.Instance);
        // Raised after the call, so if RegisterCharset throws, the next Initialize retries it.
        bIsInit = true;
      }
    }
  }
}

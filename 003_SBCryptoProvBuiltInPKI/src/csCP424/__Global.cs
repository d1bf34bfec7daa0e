/*
 * Passes the TPlCP424 metaclass instance to SBChSConvBase.RegisterCharset the first time
 * Initialize runs; later calls do nothing.
 */
using System.Runtime.InteropServices;
using SBChSConvBase;
using SBUtils;
namespace csCP424 {
  [StructLayout(LayoutKind.Auto, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
  public static class __Global {
    internal const string SCP424 = "IBM EBCDIC Israel (Hebrew)";
    internal static bool bIsInit = false;
    public static void Initialize() {
      if (!bIsInit) {
        SBChSConvBase.__Global.RegisterCharset(TPlCP424.MetaClass.Instance);
        // Set after registration returns; an exception leaves it false so a later call retries.
        bIsInit = true;
      }
    }
  }
}

/*
 * Initialize hands the TPlCP037 metaclass instance to SBChSConvBase.RegisterCharset, and the
 * static bIsInit flag makes it happen once.
 */
using System.Runtime.InteropServices;
using SBChSConvBase;
using SBUtils;

namespace csCP037 {
  [StructLayout(LayoutKind.Auto, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
  public static class __Global {
    internal const string SCP037 = "IBM US/Canada (IBM-037)";
    internal static bool bIsInit = false;
    public static void Initialize() {
      if (!bIsInit) {
        SBChSConvBase.__Global.RegisterCharset(TPlCP037.MetaClass.Instance);
        // Only reached once RegisterCharset has returned; a throw keeps the flag false for a
        // retry.
        bIsInit = true;
      }
    }
  }
}

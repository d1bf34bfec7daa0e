/*
 * Registers the TPlCP1252 metaclass instance with SBChSConvBase on the first Initialize call;
 * bIsInit makes repeats do nothing.
 */
using System.Runtime.InteropServices;
using SBChSConvBase;
using SBUtils;
namespace csCP1252 {
  [StructLayout(LayoutKind.Auto, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
  public static class __Global {
    internal const string SCP1252 = "Western European (Windows-1252)";

    internal static bool bIsInit = false;
    public static void  Initialize(){if (!bIsInit) {
          SBChSConvBase.__Global.RegisterCharset(TPlCP1252.MetaClass.Instance);
          // Set only when RegisterCharset has returned, leaving a failed attempt open for a retry.
          bIsInit = true;
        }}
  }
}

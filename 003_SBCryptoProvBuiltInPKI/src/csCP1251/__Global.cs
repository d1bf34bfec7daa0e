/*
 * Hands the TPlCP1251 metaclass instance to SBChSConvBase.RegisterCharset, once, gated by the
 * static bIsInit flag.
 */
using System.Runtime.InteropServices;
using SBChSConvBase;
using SBUtils;
namespace csCP1251 {
  [StructLayout(LayoutKind.Auto, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
  public static class __Global {
    internal const string SCP1251 =  "Cyrillic (Windows-1251)";
    internal static bool bIsInit = false;
    public static void  Initialize(){if (!bIsInit) {
          SBChSConvBase.__Global.RegisterCharset(TPlCP1251.MetaClass.Instance);
          // Comes after the call, so if RegisterCharset throws, registration is attempted again
          // later.
          bIsInit = true;
        }}
  }
}

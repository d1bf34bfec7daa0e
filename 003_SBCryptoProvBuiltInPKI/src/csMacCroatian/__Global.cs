using System.Runtime.InteropServices;
using SBChSConvBase;
using SBUtils;
namespace csMacCroatian {
  [StructLayout(LayoutKind.Auto, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
  public static class __Global {
    internal static bool bIsInit = false;
    /// <summary>
    /// Guarded by bIsInit so the charset is registered at most once per process.
    /// </summary>
    public static void  Initialize(){if (!bIsInit) {
          SBChSConvBase.__Global.RegisterCharset(TPlMacCroatian.MetaClass.Instance);
          bIsInit = true;
        }}
  }
}

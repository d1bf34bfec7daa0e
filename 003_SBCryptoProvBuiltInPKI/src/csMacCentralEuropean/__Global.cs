using System.Runtime.InteropServices;
using SBChSConvBase;
using SBUtils;
namespace csMacCentralEuropean {
  [StructLayout(LayoutKind.Auto, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
  public static class __Global {
    internal static bool bIsInit = false;
    /// <summary>
    /// Guarded by bIsInit so the charset is registered at most once per process.
    /// </summary>
    public static void  Initialize(){if (!bIsInit) {
          SBChSConvBase.__Global.RegisterCharset(TPlMacCentralEuropean.MetaClass.Instance);
          bIsInit = true;
        }}
  }
}

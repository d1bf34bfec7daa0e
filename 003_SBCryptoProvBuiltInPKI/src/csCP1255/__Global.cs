/*
 * Registers the TPlCP1255 metaclass instance with SBChSConvBase once, guarded by a static flag.
 */
using System.Runtime.InteropServices;
using SBChSConvBase;
using SBUtils;
namespace csCP1255 {
  [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
  public static class __Global {
    internal const string SCP1255 = "Hebrew (Windows-1255)";
    internal static bool bIsInit = false;
    public static void Initialize() {
      if (!bIsInit) {
        SBChSConvBase.__Global.RegisterCharset(TPlCP1255.MetaClass.Instance);
        // Flag follows the call, so a failed registration is retried on the next Initialize.
        bIsInit = true;
      }
    }
  }
}

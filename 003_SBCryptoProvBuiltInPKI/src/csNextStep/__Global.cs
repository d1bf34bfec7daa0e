/*
 * Passes TPlNextStep's metaclass instance to SBChSConvBase.RegisterCharset once; later Initialize
 * calls do nothing.
 */
using System.Runtime.InteropServices;
using SBChSConvBase;
using SBUtils;
namespace csNextStep {
  [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
  public static class __Global {
    internal const string SNextStep = "NeXTSTEP";
    internal static bool bIsInit = false;
    public static void Initialize() {
      if (!bIsInit) {
        SBChSConvBase.__Global.RegisterCharset(TPlNextStep.MetaClass.Instance);
        // Set only after registering succeeds, so an exception lets a later call retry.
        bIsInit = true;
      }
    }
  }
}

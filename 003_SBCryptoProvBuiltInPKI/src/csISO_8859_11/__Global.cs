/*
 * Registers the TPlISO_8859_11 metaclass instance with SBChSConvBase on the first Initialize call,
 * and also keeps name and category constants.
 */
using System.Runtime.InteropServices;
using SBChSConvBase;
using SBUtils;
namespace csISO_8859_11 {
  [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
  public static class __Global {
    internal const string SISO_8859_11Category = "South-West Asian";
    internal const string SISO_8859_11 = "Thai (ISO-8859-11/TIS-620)";
    internal static bool bIsInit = false;
    public static void Initialize() {
      if (!bIsInit) {
        SBChSConvBase.__Global.RegisterCharset(TPlISO_8859_11.MetaClass.Instance);
        // Raised only after registering succeeds, so an exception lets a later call retry.
        bIsInit = true;
      }
    }
  }
}

/*
 * Passes TPlISO_8859_2's metaclass instance to SBChSConvBase.RegisterCharset once, with bIsInit
 * making later Initialize calls no-ops.
 */
using System.Runtime.InteropServices;
using SBChSConvBase;
using SBUtils;
namespace csISO_8859_2 {
  [StructLayout(LayoutKind.Auto, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
  public static class __Global {
    internal const string SISO_8859_2 = "Central European (ISO-8859-2)";
    internal static bool bIsInit = false;
    public static void  Initialize(){if (!bIsInit) {
          SBChSConvBase.__Global.RegisterCharset(TPlISO_8859_2.MetaClass.Instance);
          // Set after the call, so an exception from RegisterCharset leaves registration open to
          // retry.
          bIsInit = true;
        }}
  }
}

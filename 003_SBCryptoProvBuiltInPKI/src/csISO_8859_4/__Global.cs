/*
 * Initialize hands TPlISO_8859_4's metaclass instance to SBChSConvBase.RegisterCharset once, gated
 * by the static bIsInit flag.
 */
using System.Runtime.InteropServices;
using SBChSConvBase;
using SBUtils;
namespace csISO_8859_4 {
  [StructLayout(LayoutKind.Auto, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
  public static class __Global {
    internal const string SISO_8859_4 = "Baltic (ISO-8859-4)";
    internal static bool bIsInit = false;
    public static void  Initialize(){if (!bIsInit) {
          SBChSConvBase.__Global.RegisterCharset(TPlISO_8859_4.MetaClass.Instance);
          // Set only after RegisterCharset returns, so a failure leaves the flag false for a
          // retry.
          bIsInit = true;
        }}
  }
}

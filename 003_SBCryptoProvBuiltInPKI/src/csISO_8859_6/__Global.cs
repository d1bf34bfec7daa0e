/*
 * Registers TPlISO_8859_6's metaclass instance with SBChSConvBase on first Initialize, then skips
 * it.
 */
using System.Runtime.InteropServices;
using SBChSConvBase;
using SBUtils;
namespace csISO_8859_6 {
  [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
  public static class __Global {
    internal const string SISO_8859_6 = "Arabic (ISO-8859-6)";
    internal static bool bIsInit = false;
    public static void  Initialize(){if (!bIsInit) {
          SBChSConvBase.__Global.RegisterCharset(TPlISO_8859_6.MetaClass.Instance);
          // Set after the call, so a throwing registration is retried on the next Initialize.
          bIsInit = true;
        }}
  }
}

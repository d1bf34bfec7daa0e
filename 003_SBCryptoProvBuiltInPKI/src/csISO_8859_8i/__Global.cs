/*
 * Registers the TPlISO_8859_8i metaclass instance with SBChSConvBase on the first Initialize call;
 * repeats do nothing.
 */
using System.Runtime.InteropServices;
using SBChSConvBase;
using SBUtils;
namespace csISO_8859_8i {
  [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
  public static class __Global {
    internal const string SISO_8859_8i = "Hebrew-Logical (ISO-8859-8-i)";
    internal static bool bIsInit = false;
    public static void  Initialize(){if (!bIsInit) {
          SBChSConvBase.__Global.RegisterCharset(TPlISO_8859_8i.MetaClass.Instance);
          // Set after RegisterCharset returns; a throw leaves it false so registration is
          // attempted again.
          bIsInit = true;
        }}
  }
}

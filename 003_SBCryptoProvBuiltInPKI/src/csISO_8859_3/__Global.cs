/*
 * Registers the TPlISO_8859_3 metaclass instance with SBChSConvBase the first time Initialize
 * runs; later calls return at once.
 */
using System.Runtime.InteropServices;
using SBChSConvBase;
using SBUtils;
namespace csISO_8859_3 {
  [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
  public static class __Global {
    internal const string SISO_8859_3 = "South European (ISO-8859-3)";
    internal static bool bIsInit = false;
    public static void  Initialize(){if (!bIsInit) {
          SBChSConvBase.__Global.RegisterCharset(TPlISO_8859_3.MetaClass.Instance);
          // Follows registration, so a throwing RegisterCharset is attempted again next call.
          bIsInit = true;
        }}
  }
}

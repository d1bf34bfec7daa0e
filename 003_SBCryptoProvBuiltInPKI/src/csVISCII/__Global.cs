/*
 * Registers the TPlVISCII metaclass instance with SBChSConvBase the first time Initialize runs,
 * and keeps name and category constants.
 */
using System.Runtime.InteropServices;
using SBChSConvBase;
using SBUtils;
namespace csVISCII {
  [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
  public static class __Global {
    internal const string SVISCIICategory = "South-West Asian";
    internal const string SVISCII = "Vietnamese (VISCII)";

    internal static bool bIsInit = false;
    public static void Initialize() {
      if (!bIsInit) {
        SBChSConvBase.__Global.RegisterCharset(TPlVISCII.MetaClass.Instance);
        // Marked after RegisterCharset returns, so a failure leaves the flag false and the next
        // call retries.
        bIsInit = true;
      }
    }
  }
}

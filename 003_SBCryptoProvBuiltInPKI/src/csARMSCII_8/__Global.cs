/*
 * Registers the TPlARMSCII_8 metaclass instance with SBChSConvBase once, using a static flag to
 * skip later calls.
 */
using System.Runtime.InteropServices;
using SBChSConvBase;
using SBUtils;
namespace csARMSCII_8{
	[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
	public static class __Global {
    internal const string SARMSCII_8 = "Armenian (ARMSCII-8)";
    internal static bool bIsInit = false;
    public static void Initialize() {
      if (!bIsInit) {
        SBChSConvBase.__Global.RegisterCharset(TPlARMSCII_8.MetaClass.Instance);
        // Set only after RegisterCharset returns, so a throwing registration leaves it false for a
        // retry.
        bIsInit = true;
      }
    }
	}
}

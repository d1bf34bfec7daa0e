/*
 * Hands TPlCP869's metaclass instance to SBChSConvBase.RegisterCharset on first Initialize;
 * bIsInit makes repeats no-ops.
 */
using System.Runtime.InteropServices;
using SBChSConvBase;
using SBUtils;
namespace csCP869{
	[StructLayout(LayoutKind.Auto, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
	public static class __Global {
    internal const string SCP869 = "Greek, Modern (IBM-869)";
    internal static bool bIsInit = false;
    public static void  Initialize(){if (!bIsInit) {
          SBChSConvBase.__Global.RegisterCharset(TPlCP869.MetaClass.Instance);
          // Flag follows the call, so an exception from RegisterCharset keeps it false for a
          // retry.
          bIsInit = true;
        }}
	}


}

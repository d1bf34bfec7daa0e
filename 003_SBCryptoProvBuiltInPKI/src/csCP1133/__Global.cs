/*
 * Initialize registers TPlCP1133's metaclass instance with SBChSConvBase once, behind bIsInit; the
 * file also holds name and category constants.
 */
using System.Runtime.InteropServices;
using SBChSConvBase;
using SBUtils;

namespace csCP1133{
	[StructLayout(LayoutKind.Auto, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
	public static class __Global {
		internal const string SCP1133Category = "Southeast Asian";
		internal const string SCP1133 = "ISO-8 Lao (IBM)";
	  internal static bool bIsInit = false;
    public static void  Initialize(){if (!bIsInit) {
          SBChSConvBase.__Global.RegisterCharset(TPlCP1133.MetaClass.Instance);
          // Set last, so a RegisterCharset exception leaves the flag false and the next call
          // retries.
          bIsInit = true;
        }}
  }
}

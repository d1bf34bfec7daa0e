/*
 * Registers the TPlCP1131 metaclass instance with SBChSConvBase the first time Initialize runs;
 * later calls return at once.
 */
using System.Runtime.InteropServices;
using SBChSConvBase;
using SBUtils;

namespace csCP1131{
	[StructLayout(LayoutKind.Auto, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
	public static class __Global {
		internal const string SCP1131 = "Belarusian (IBM)";
	  internal static bool bIsInit = false;
    public static void  Initialize(){if (!bIsInit) {
          SBChSConvBase.__Global.RegisterCharset(TPlCP1131.MetaClass.Instance);
          // Flipped only after a successful RegisterCharset, so an exception leaves it open to
          // retry.
          bIsInit = true;
        }}
	}
}

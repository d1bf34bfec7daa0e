/*
 * Hands TPlCP1256's metaclass instance to SBChSConvBase.RegisterCharset on first use; bIsInit
 * turns later calls into no-ops.
 */
using System.Runtime.InteropServices;
using SBChSConvBase;
using SBUtils;
namespace csCP1256{
	[StructLayout(LayoutKind.Auto, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
	public static class __Global {
    internal const string SCP1256 = "Arabic (Windows-1256)";
    internal static bool bIsInit = false;
    public static void Initialize() {
      if (!bIsInit) {
        SBChSConvBase.__Global.RegisterCharset(TPlCP1256.MetaClass.Instance);
        // Assigned after registration succeeds, so an exception keeps the next call registering.
        bIsInit = true;
      }
    }
	}
}

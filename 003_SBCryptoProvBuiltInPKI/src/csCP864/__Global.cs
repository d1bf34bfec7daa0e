/*
 * Registers TPlCP864's metaclass instance with SBChSConvBase once, with bIsInit skipping every
 * later Initialize.
 */
using System.Runtime.InteropServices;
using SBChSConvBase;
using SBUtils;
namespace csCP864{
	[StructLayout(LayoutKind.Auto, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
	public static class __Global {
    internal const string SCP864 = "DOS Arabic (IBM-864)";
    internal static bool bIsInit = false;
    public static void Initialize() {
      if (!bIsInit) {
        SBChSConvBase.__Global.RegisterCharset(TPlCP864.MetaClass.Instance);
        // Comes after RegisterCharset, so a failed registration is attempted again next time.
        bIsInit = true;
      }
    }
	}
}

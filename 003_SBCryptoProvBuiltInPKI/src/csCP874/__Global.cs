/*
 * Registers the TPlCP874 metaclass instance with SBChSConvBase the first time Initialize is
 * called. A display name and a category string are kept as constants beside it.
 */
using System.Runtime.InteropServices;
using SBChSConvBase;
using SBUtils;
namespace csCP874{
	[StructLayout(LayoutKind.Auto, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
	public static class __Global {
    internal const string SCP874Category = "South-West Asian";
    internal const string SCP874 = "Thai (ISO-8859-11/TIS-620/Windows-874)";
    internal static bool bIsInit = false;
    public static void Initialize() {
      if (!bIsInit) {
        SBChSConvBase.__Global.RegisterCharset(TPlCP874.MetaClass.Instance);
        // Set only after registration returns, so a failing RegisterCharset is retried on the next
        // call.
        bIsInit = true;
      }
    }
	}
}

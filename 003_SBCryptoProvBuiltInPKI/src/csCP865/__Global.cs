/*
 * Initialize registers the TPlCP865 metaclass instance with SBChSConvBase once, behind bIsInit;
 * name and category strings are kept as constants.
 */
using System.Runtime.InteropServices;
using SBChSConvBase;
using SBUtils;
namespace csCP865{
	[StructLayout(LayoutKind.Auto, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
	public static class __Global {
		internal const string SCP865Category = "North European";
		internal const string SCP865 = "DOS Nordic (IBM-865)";
		internal static bool bIsInit = false;
		public static void  Initialize(){if (!bIsInit) {
          SBChSConvBase.__Global.RegisterCharset(TPlCP865.MetaClass.Instance);
          // Set only after registering succeeds, so a thrown exception leaves registration open to
          // retry.
          bIsInit = true;
        }}
	}
}

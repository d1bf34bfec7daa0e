/*
 * Passes TPlCP863.MetaClass.Instance to RegisterCharset on the first Initialize call; bIsInit
 * makes later calls do nothing.
 */
namespace csCP863
{
 public static class __Global
 {
  internal const string SCP863 = "DOS Canada F (IBM-863)";
  internal static bool bIsInit = false;
  public static void Initialize()
  {
   if(!bIsInit){
    SBChSConvBase.__Global.RegisterCharset(TPlCP863.MetaClass.Instance);
    bIsInit = true;
   }
  }
 }
}

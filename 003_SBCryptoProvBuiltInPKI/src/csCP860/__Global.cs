/*
 * Passes TPlCP860.MetaClass.Instance to RegisterCharset on the first Initialize call; bIsInit
 * makes later calls do nothing.
 */
namespace csCP860
{
 public static class __Global
 {
  internal const string SCP860 = "DOS Portuguese (IBM-860)";
  internal static bool bIsInit = false;
  public static void Initialize()
  {
   if(!bIsInit){
    SBChSConvBase.__Global.RegisterCharset(TPlCP860.MetaClass.Instance);
    bIsInit = true;
   }
  }
 }
}

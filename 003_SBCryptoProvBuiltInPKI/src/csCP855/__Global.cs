/*
 * Passes TPlCP855.MetaClass.Instance to RegisterCharset on the first Initialize call; bIsInit
 * makes later calls do nothing.
 */
namespace csCP855
{
 public static class __Global
 {
  internal const string SCP855 = "DOS Cyrillic (IBM-855)";
  internal static bool bIsInit = false;
  public static void Initialize()
  {
   if(!bIsInit){
    SBChSConvBase.__Global.RegisterCharset(TPlCP855.MetaClass.Instance);
    bIsInit = true;
   }
  }
 }
}

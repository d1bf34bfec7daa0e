/*
 * Passes TPlCP853.MetaClass.Instance to RegisterCharset on the first Initialize call; bIsInit
 * makes any later call do nothing.
 */
namespace csCP853
{
 public static class __Global
 {
  internal const string SCP853 = "DOS Multilingual Latin (IBM-853)";
  internal static bool bIsInit = false;
  public static void Initialize()
  {
   if(!bIsInit){
    SBChSConvBase.__Global.RegisterCharset(TPlCP853.MetaClass.Instance);
    bIsInit = true;
   }
  }
 }
}

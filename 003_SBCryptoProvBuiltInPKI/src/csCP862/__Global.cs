/*
 * Passes TPlCP862.MetaClass.Instance to RegisterCharset on the first Initialize call; bIsInit
 * makes later calls do nothing.
 */
namespace csCP862
{
 public static class __Global
 {
  internal const string SCP862 = "Hebrew (IBM-862)";
  internal static bool bIsInit = false;
  public static void Initialize()
  {
   if(!bIsInit){
    SBChSConvBase.__Global.RegisterCharset(TPlCP862.MetaClass.Instance);
    bIsInit = true;
   }
  }
 }
}

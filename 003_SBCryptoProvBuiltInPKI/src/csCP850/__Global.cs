/*
 * Passes TPlCP850.MetaClass.Instance to RegisterCharset on the first Initialize call; bIsInit
 * makes later calls do nothing.
 */
namespace csCP850
{
 public static class __Global
 {
  internal const string SCP850 = "Western European (IBM-850)";
  internal static bool bIsInit = false;
  public static void Initialize()
  {
   if(!bIsInit){
    SBChSConvBase.__Global.RegisterCharset(TPlCP850.MetaClass.Instance);
    bIsInit = true;
   }
  }
 }
}

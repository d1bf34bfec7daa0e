/*
 * Passes TPlCP437.MetaClass.Instance to RegisterCharset on the first Initialize call; bIsInit
 * makes later calls do nothing.
 */
namespace csCP437
{
 public static class __Global
 {
  internal const string SCP437 = "United States (IBM-437)";
  internal static bool bIsInit = false;
  public static void Initialize()
  {
   if(!bIsInit){
    SBChSConvBase.__Global.RegisterCharset(TPlCP437.MetaClass.Instance);
    bIsInit = true;
   }
  }
 }
}

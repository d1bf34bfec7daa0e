/*
 * Passes TPlCP775.MetaClass.Instance to RegisterCharset on the first Initialize call; bIsInit
 * makes later calls do nothing.
 */
namespace csCP775
{
 public static class __Global
 {
  internal const string SCP775 = "Baltic (IBM-775)";
  internal static bool bIsInit = false;
  public static void Initialize()
  {
   if(!bIsInit){
    SBChSConvBase.__Global.RegisterCharset(TPlCP775.MetaClass.Instance);
    bIsInit = true;
   }
  }
 }
}

/*
 * Passes TPlCP856.MetaClass.Instance to RegisterCharset on the first Initialize call; bIsInit
 * makes later calls do nothing.
 */
namespace csCP856
{
 public static class __Global
 {
  internal const string SCP856 = "Hebrew (IBM-856)";
  internal static bool bIsInit = false;
  public static void Initialize()
  {
   if(!bIsInit){
    SBChSConvBase.__Global.RegisterCharset(TPlCP856.MetaClass.Instance);
    bIsInit = true;
   }
  }
 }
}

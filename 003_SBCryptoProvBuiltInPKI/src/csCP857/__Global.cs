/*
 * Passes TPlCP857.MetaClass.Instance to RegisterCharset on the first Initialize call; bIsInit
 * makes later calls do nothing.
 */
namespace csCP857
{
 public static class __Global
 {
  internal const string SCP857 = "Turkish (IBM-857)";
  internal static bool bIsInit = false;
  public static void Initialize()
  {
   if(!bIsInit){
    SBChSConvBase.__Global.RegisterCharset(TPlCP857.MetaClass.Instance);
    bIsInit = true;
   }
  }
 }
}

/*
 * Passes TPlCP852.MetaClass.Instance to RegisterCharset on the first Initialize call; bIsInit
 * makes later calls do nothing.
 */
namespace csCP852
{
 public static class __Global
 {
  internal const string SCP852 = "DOS Latin-2 (IBM-852)";
  internal static bool bIsInit = false;
  public static void Initialize()
  {
   if(!bIsInit){
    SBChSConvBase.__Global.RegisterCharset(TPlCP852.MetaClass.Instance);
    bIsInit = true;
   }
  }
 }
}

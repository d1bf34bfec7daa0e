/*
 * Passes TPlCP737.MetaClass.Instance to RegisterCharset on the first Initialize call; bIsInit
 * makes later calls do nothing.
 */
namespace csCP737
{
 public static class __Global
 {
  internal const string SCP737 = "Greek (IBM-737)";
  internal static bool bIsInit = false;
  public static void Initialize()
  {
   if(!bIsInit){
    SBChSConvBase.__Global.RegisterCharset(TPlCP737.MetaClass.Instance);
    bIsInit = true;
   }
  }
 }
}

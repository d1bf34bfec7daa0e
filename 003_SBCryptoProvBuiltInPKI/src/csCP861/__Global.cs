/*
 * Passes TPlCP861.MetaClass.Instance to RegisterCharset on the first Initialize call; bIsInit
 * makes later calls do nothing.
 */
namespace csCP861
{
 public static class __Global
 {
  internal const string SCP861 = "Icelandic (IBM-861)";
  internal static bool bIsInit = false;
  public static void Initialize()
  {
   if(!bIsInit){
    SBChSConvBase.__Global.RegisterCharset(TPlCP861.MetaClass.Instance);
    bIsInit = true;
   }
  }
 }
}

/*
 * Passes TPlCP500.MetaClass.Instance to RegisterCharset on the first Initialize call; bIsInit
 * makes later calls do nothing.
 */
namespace csCP500
{
 public static class __Global
 {
  internal const string SCP500 = "Baltic (IBM-500)";
  internal static bool bIsInit = false;
  public static void Initialize()
  {
   if(!bIsInit){
    SBChSConvBase.__Global.RegisterCharset(TPlCP500.MetaClass.Instance);
    bIsInit = true;
   }
  }
 }
}

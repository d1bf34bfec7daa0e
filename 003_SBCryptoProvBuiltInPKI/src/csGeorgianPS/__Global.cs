/*
 * Passes TPlGeorgianPS.MetaClass.Instance to RegisterCharset on the first Initialize call; bIsInit
 * makes later calls do nothing.
 */
namespace csGeorgianPS
{
 public static class __Global
 {
  internal const string SGeorgianPS = "Georgian (PS)";
  internal static bool bIsInit = false;
  public static void Initialize()
  {
   if(!bIsInit){
    SBChSConvBase.__Global.RegisterCharset(TPlGeorgianPS.MetaClass.Instance);
    bIsInit = true;
   }
  }
 }
}

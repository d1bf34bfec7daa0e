/*
 * Passes TPlHPRoman8.MetaClass.Instance to RegisterCharset on the first Initialize call; bIsInit
 * makes later calls do nothing.
 */
namespace csHPRoman8
{
 public static class __Global
 {
  internal const string SHPRoman8 = "HP Roman-8";
  internal static bool bIsInit = false;
  public static void Initialize()
  {
   if(!bIsInit){
    SBChSConvBase.__Global.RegisterCharset(TPlHPRoman8.MetaClass.Instance);
    bIsInit = true;
   }
  }
 }
}

/*
 * Passes TPlGEOSTD8.MetaClass.Instance to RegisterCharset on the first Initialize call; bIsInit
 * makes later calls do nothing.
 */
namespace csGEOSTD8
{
 public static class __Global
 {
  internal const string SGEOSTD8 = "Georgian (GEOSTD8)";
  internal static bool bIsInit = false;
  public static void Initialize()
  {
   if(!bIsInit){
    SBChSConvBase.__Global.RegisterCharset(TPlGEOSTD8.MetaClass.Instance);
    bIsInit = true;
   }
  }
 }
}

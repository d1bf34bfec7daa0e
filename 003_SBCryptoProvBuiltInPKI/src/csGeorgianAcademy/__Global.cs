/*
 * Passes TPlGeorgianAcademy.MetaClass.Instance to RegisterCharset on the first Initialize call;
 * bIsInit makes any later call do nothing.
 */
namespace csGeorgianAcademy
{
 public static class __Global
 {
  internal const string SGeorgianAcademy = "Georgian (Academy)";
  internal static bool bIsInit = false;
  public static void Initialize()
  {
   if(!bIsInit){
    SBChSConvBase.__Global.RegisterCharset(TPlGeorgianAcademy.MetaClass.Instance);
    bIsInit = true;
   }
  }
 }
}

using System.Resources;
using System.Runtime.InteropServices;
using SBPEM;
using SBX509;
using SBX509Ext;
using SBCryptoProv;
using SBConstants;
using SBSHA2;

namespace SBCryptoProvBuiltInEx {
  [StructLayout(LayoutKind.Auto, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
  public static class __Global {
    /// <summary>
    /// Null until the first BuiltInCryptoProviderEx call; afterwards every call returns this same
    /// instance.
    /// </summary>
    internal static SBCryptoProv.TElCustomCryptoProvider BuiltInCryptoProvEx;

    // Provides access to the global instance of the built-in extended crypto provider,
    // creating and registering it on first use.
    public static SBCryptoProv.TElCustomCryptoProvider BuiltInCryptoProviderEx() {
      if (BuiltInCryptoProvEx == null) {
        BuiltInCryptoProvEx = new TElBuiltInExtendedCryptoProvider();
        // Registered as a global object right after creation, only on the first call, so it is
        // registered exactly once.
        SBUtils.__Global.RegisterGlobalObject(BuiltInCryptoProvEx);
      }
      return BuiltInCryptoProvEx;
    }
  }
}

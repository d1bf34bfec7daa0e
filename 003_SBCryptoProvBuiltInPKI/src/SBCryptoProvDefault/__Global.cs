/*
 * Forwards to the process-wide default crypto provider manager. One method reads that manager's
 * current default provider, and the other sets the provider class the manager uses as its default.
 */
using System.Security.Cryptography;

using SBUtils;
using SBConstants;
using SBTypes;
using SBCryptoProv;
using SBCustomCertStorage;
using SBCryptoProvManager;

namespace SBCryptoProvDefault
{
public static class __Global
{

public static TElCustomCryptoProvider DefaultCryptoProvider()
{
	TElCustomCryptoProvider Result = SBCryptoProvManager.__Global.DefaultCryptoProviderManager().DefaultCryptoProvider;
	return Result;
}

public static void SetDefaultCryptoProviderType(TElCustomCryptoProvider.MetaClass Value)
{
	SBCryptoProvManager.__Global.DefaultCryptoProviderManager().SetDefaultCryptoProviderType(Value);
}

} // __Global
} // SBCryptoProvDefault

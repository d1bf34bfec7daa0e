using SBCryptoProv;

namespace SBCryptoProvBuiltInHash;

public partial class TElBuiltInHashFunction
{
	/// <summary>
	/// The hash function named by its algorithm OID.
	/// </summary>
	public TElBuiltInHashFunction(byte[] OID, TElCPParameters Parameters = null, TElCustomCryptoKey Key = null)
		: this(SBConstants.__Global.GetHashAlgorithmByOID(OID), Parameters, Key)
	{
	}
}

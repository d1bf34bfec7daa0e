namespace SBPublicKeyCrypto
{
	/// <summary>
	/// SRP (the password protocol) as a public-key crypto and its key material: the OCSP client
	/// only tests for these types when it hands a certificate's key on. No SRP operation is
	/// called anywhere, and a certificate's key never is one, so they stay abstract.
	/// </summary>
	public abstract class TElSRPPublicKeyCrypto : TElPublicKeyCrypto
	{
	}

	public abstract class TElSRPKeyMaterial : TElPublicKeyMaterial
	{
	}
}

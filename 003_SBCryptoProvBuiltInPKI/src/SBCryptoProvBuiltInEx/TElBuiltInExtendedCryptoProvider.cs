namespace SBCryptoProvBuiltInEx
{
	/// <summary>
	/// The built-in provider as BuiltInCryptoProviderEx creates it: the algorithms, keys and
	/// contexts of TElBuiltInCryptoProvider.
	/// </summary>
	public class TElBuiltInExtendedCryptoProvider : SBCryptoProvBuiltIn.TElBuiltInCryptoProvider
	{
		public TElBuiltInExtendedCryptoProvider() : base()
		{
		}
	}
}

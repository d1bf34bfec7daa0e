using SBCryptoProv;

namespace SBCryptoProvManager
{
	public class __Global
	{
		static TElCustomCryptoProviderManager DefaultManager;
		static readonly object DefaultManagerLock = new object();

		/// <summary>
		/// The library's provider manager, made on first use with the built-in provider
		/// registered (and so default).
		/// </summary>
		public static TElCustomCryptoProviderManager DefaultCryptoProviderManager()
		{
			lock (DefaultManagerLock)
			{
				if (DefaultManager == null)
				{
					TElCustomCryptoProviderManager Manager = new TElCustomCryptoProviderManager();
					Manager.RegisterCryptoProvider(SBCryptoProvBuiltIn.__Global.BuiltInCryptoProvider());
					DefaultManager = Manager;
				}
				return DefaultManager;
			}
		}
	}
}

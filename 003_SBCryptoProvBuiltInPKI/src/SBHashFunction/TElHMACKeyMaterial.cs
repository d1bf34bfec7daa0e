/*
 * Wraps a key object from a crypto provider as HMAC key material. The constructors pick a provider
 * and either create a fresh key through it or adopt a given key. Key and Nonce read and write that
 * key's Value and IV, and Destroy hands the key back for release. When no provider is passed, the
 * key-adopting constructors use the key's own provider, and the others ask a provider manager for
 * one.
 */
using SBStrUtils;
using SBRDN;
using SBPublicKeyCrypto;
using SBCryptoProv;
using SBUtils;
using SBSHA2;
using SBConstants;


namespace SBHashFunction
{
	public class TElHMACKeyMaterial : SBCustomCrypto.TElKeyMaterial
	{
		internal TElCustomCryptoKey FKey;
		internal TElCustomCryptoProvider FCryptoProvider;
		internal SBCryptoProv.TElCustomCryptoProviderManager FCryptoProviderManager;

		internal byte[] GetKey()
		{
			byte[] result = FKey.Value;
			return result;
		}

		internal void SetKey(byte[] Value)
		{
			// The stored value is a copy made by CloneArray, so later changes to the caller's
			// array do not reach the key.
			FKey.Value = SBUtils.__Global.CloneArray(Value);
		}

		internal byte[] GetNonce()
		{
			byte[] result = FKey.IV;
			return result;
		}

		internal void SetNonce(byte[] Value)
		{
			FKey.IV = (byte[])SBUtils.__Global.CloneArray(Value);
		}

		internal TElCustomCryptoProvider GetCryptoProvider()
		{
			TElCustomCryptoProvider result = FCryptoProvider;
			return result;
		}


		public TElHMACKeyMaterial(SBCryptoProv.TElCustomCryptoProvider Prov = null)
		{
			if (Prov == null)
			{
				// The same numeric arguments go to CreateKey below, so the provider chosen here is
				// asked for the key kind it is then told to create.
				Prov = SBCryptoProvManager.__Global.DefaultCryptoProviderManager().GetSuitableProvider(
					11, 29448, 
					0, (TElCustomCryptoKey)null, (TElCPParameters)null);
			}
			FKey = Prov.CreateKey(29448, 0, (TElCPParameters)null);
			FCryptoProvider = Prov;
			FDisposed = false;
		}

		public TElHMACKeyMaterial(TElCustomCryptoKey Key, SBCryptoProv.TElCustomCryptoProvider Prov = null)
		{
			if (Prov == null)
			{
				Prov = Key.CryptoProvider;
			}
			FKey = Key;
			FCryptoProvider = Prov;
			FDisposed = false;
		}

		/// <summary>
		/// A null Manager is replaced by the default manager only when Prov is also null; with a
		/// given Prov and a null Manager, FCryptoProviderManager stays null.
		/// </summary>
		public TElHMACKeyMaterial(TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider Prov)
		{
			if (Prov == null)
			{
				if (Manager == null)
				{
					Manager = SBCryptoProvManager.__Global.DefaultCryptoProviderManager();
				}
				Prov = Manager.GetSuitableProvider(11, 29448, 
					0, (TElCustomCryptoKey)null, (TElCPParameters)null);
			}
			FKey = Prov.CreateKey(29448, 0, (TElCPParameters)null);
			FCryptoProvider = Prov;
			FCryptoProviderManager = Manager;
			FDisposed = false;
		}


		public TElHMACKeyMaterial(TElCustomCryptoKey Key, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider Prov)
		{
			if (Prov == null)
			{
				Prov = Key.CryptoProvider;
			}
			FKey = Key;
			FCryptoProvider = Prov;
			FCryptoProviderManager = Manager;
			FDisposed = false;
		}

		public override void Destroy()
		{
			base.Destroy();
			if (FKey != null)
			{
				// The key is released through its own CryptoProvider, which can differ from
				// FCryptoProvider when both were passed to a constructor.
				FKey.CryptoProvider.ReleaseKey(ref FKey);
			}
			FKey = null;
			FCryptoProvider = null;
			FCryptoProviderManager = null;
		}

		public byte[] Key
		{
			get
			{
				byte[] result = GetKey();
				return result;
			}
			set
			{
				SetKey(value);
			}
		}

		public byte[] Nonce
		{
			get
			{
				byte[] result = GetNonce();
				return result;
			}
			set
			{
				SetNonce(value);
			}
		}


		public TElCustomCryptoProvider CryptoProvider
		{
			get
			{
				TElCustomCryptoProvider result = GetCryptoProvider();
				return result;
			}
		}
	}
}

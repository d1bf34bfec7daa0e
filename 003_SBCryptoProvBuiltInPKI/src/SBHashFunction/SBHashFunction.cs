using System;
using System.IO;

using SBUtils;
using SBCryptoProv;

namespace SBHashFunction
{
	/// <summary>
	/// A hash or MAC computation run by a cryptographic provider: Update feeds data, Finish
	/// gives the digest, Reset starts again. Without a provider the one the provider manager
	/// (the default one without a manager) finds suitable is used; when none supports the
	/// algorithm EElHashFunctionUnsupportedError is raised.
	/// </summary>
	public class TElHashFunction : TSBDisposableBase
	{
		protected int FAlgorithm;
		protected byte[] FAlgOID;
		protected TElCustomCryptoKey FKey;
		protected TElCPParameters FParams;
		protected TElCustomCryptoProvider FCryptoProvider;
		protected TElCustomCryptoProviderManager FCryptoProviderManager;
		protected TElCustomCryptoContext FContext;

		public TElHashFunction(int Algorithm, TElCustomCryptoProvider CryptoProvider = null)
			: this(Algorithm, (TElCPParameters)null, null, CryptoProvider)
		{
		}

		public TElHashFunction(byte[] OID, TElCustomCryptoProvider CryptoProvider = null)
			: this(OID, (TElCPParameters)null, null, CryptoProvider)
		{
		}

		public TElHashFunction(int Algorithm, TElCPParameters Params, TElCustomCryptoProviderManager Manager = null, TElCustomCryptoProvider CryptoProvider = null)
		{
			Setup(Algorithm, null, null, Params, Manager, CryptoProvider);
		}

		public TElHashFunction(byte[] OID, TElCPParameters Params, TElCustomCryptoProviderManager Manager = null, TElCustomCryptoProvider CryptoProvider = null)
		{
			Setup(SBConstants.__Global.GetAlgorithmByOID(OID, false), OID, null, Params, Manager, CryptoProvider);
		}

		/// <summary>
		/// A MAC keyed with the key of Key.
		/// </summary>
		public TElHashFunction(int Algorithm, TElHMACKeyMaterial Key, TElCustomCryptoProviderManager Manager = null, TElCustomCryptoProvider CryptoProvider = null)
		{
			Setup(Algorithm, null, Key != null ? Key.FKey : null, null, Manager, CryptoProvider);
		}

		void Setup(int Algorithm, byte[] AlgOID, TElCustomCryptoKey Key, TElCPParameters Params, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider)
		{
			FAlgorithm = Algorithm;
			FAlgOID = AlgOID;
			FKey = Key;
			FParams = Params;
			FCryptoProviderManager = Manager;
			if (CryptoProvider == null)
			{
				if (Manager == null)
					Manager = SBCryptoProvManager.__Global.DefaultCryptoProviderManager();
				if (!Manager.IsOperationSupported(SBCryptoProv.__Global.SB_OPTYPE_HASH, Algorithm, 0, Key, Params))
					throw new EElHashFunctionUnsupportedError(string.Format("Unsupported hash algorithm {0}", Algorithm));
				CryptoProvider = Manager.GetSuitableProvider(SBCryptoProv.__Global.SB_OPTYPE_HASH, Algorithm, 0, Key, Params);
			}
			FCryptoProvider = CryptoProvider;
			Reset();
		}

		/// <summary>
		/// Drops the running computation and starts a new one.
		/// </summary>
		public void Reset()
		{
			if (FContext != null)
				FCryptoProvider.ReleaseCryptoContext(ref FContext);
			FContext = FCryptoProvider.HashInit(FAlgorithm, FKey, FParams, null, null);
		}

		public void Update(byte[] Buffer, int StartIndex, int Count)
		{
			FCryptoProvider.HashUpdate(FContext, Buffer, StartIndex, Count, FParams, null, null);
		}

		/// <summary>
		/// Feeds Count bytes from the stream's position, or the rest of the stream when Count is 0.
		/// </summary>
		public void UpdateStream(Stream Stream, long Count = 0)
		{
			if (Count == 0)
				Count = Stream.Length - Stream.Position;
			byte[] Buffer = new byte[65536];
			while (Count > 0)
			{
				int Read = Stream.Read(Buffer, 0, (int)Math.Min(Buffer.Length, Count));
				if (Read <= 0)
					break;
				Update(Buffer, 0, Read);
				Count -= Read;
			}
		}

		/// <summary>
		/// The digest of everything fed since the start or the last Reset.
		/// </summary>
		public byte[] Finish()
		{
			return FCryptoProvider.HashFinal(FContext, FParams, null, null);
		}

		public override void Destroy()
		{
			if (FContext != null)
				FCryptoProvider.ReleaseCryptoContext(ref FContext);
			base.Destroy();
		}

		public static bool IsAlgorithmSupported(int Algorithm, TElCustomCryptoProvider CryptoProvider = null)
		{
			if (CryptoProvider != null)
				return CryptoProvider.IsAlgorithmSupported(Algorithm, 0);
			return SBCryptoProvManager.__Global.DefaultCryptoProviderManager().IsAlgorithmSupported(Algorithm, 0);
		}

		/// <summary>
		/// The digest size of an algorithm in bits; an unknown algorithm raises
		/// EElHashFunctionUnsupportedError.
		/// </summary>
		public static int GetDigestSizeBits(int Algorithm, TElCustomCryptoProvider CryptoProvider = null)
		{
			int Result = SBUtils.__Global.GetDigestSizeBits(Algorithm);
			if (Result < 0)
				throw new EElHashFunctionUnsupportedError(string.Format("Unsupported hash algorithm {0}", Algorithm));
			return Result;
		}
	}
}

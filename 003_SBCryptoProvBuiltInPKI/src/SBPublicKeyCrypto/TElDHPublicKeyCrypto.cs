/*
 * Runs Diffie-Hellman key agreement as the encrypt and decrypt operations of the generic
 * public-key crypto class, handing the work to a context opened by the crypto provider. Every
 * constructor ends in the OID form or the algorithm-id form; each rejects an unsupported algorithm
 * and stores FOID. An operation runs in order. The Init method checks the key type, empties FSpool
 * and opens FContext. Update feeds data through ContextUpdate, and Final finishes through
 * ContextFinal. Signing is reported as unsupported, and the object's hash algorithm reaches the
 * provider as a context property.
 */
using System;
using SBUtils;
using SBConstants;
using SBCryptoProv;
using SBAlgorithmIdentifier;
using static SBUtils.__Global;
using static SBConstants.__Global;

namespace SBPublicKeyCrypto
{
	/// <summary>
	/// Diffie-Hellman key agreement, run as the encryption operation, through the provider that
	/// holds the key.
	/// </summary>
	[SBTypes.PopulateAsyncMethods(true)]
	public class TElDHPublicKeyCrypto : TElPublicKeyCrypto
	{
		private const int DHAlgorithm = SB_ALGORITHM_PK_DH;

		protected internal byte[] FOID;
		protected internal byte[] FSpool;

		public TElDHPublicKeyCrypto(byte[] OID, TElCustomCryptoProvider CryptoProvider = null) :
			this(OID, null, CryptoProvider)
		{
		}

		public TElDHPublicKeyCrypto(int Alg, TElCustomCryptoProvider CryptoProvider = null) :
			this(Alg, null, CryptoProvider)
		{
		}

		public TElDHPublicKeyCrypto(TElCustomCryptoProvider CryptoProvider) :
			this(SB_ALGORITHM_PK_DH, CryptoProvider)
		{
		}

		/// <summary>
		/// The cast selects the manager overload; a bare null would match several constructors.
		/// </summary>
		public TElDHPublicKeyCrypto() :
			this((TElCustomCryptoProviderManager)null, null)
		{
		}

		public TElDHPublicKeyCrypto(TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider) :
			this(SB_ALGORITHM_PK_DH, Manager, CryptoProvider)
		{
		}

		public TElDHPublicKeyCrypto(byte[] OID, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider) :
			base(Manager, CryptoProvider)
		{
			// GetMetaClass always returns the DH metaclass. That metaclass accepts only the
			// generic DH id and the DH public key id, so any other OID throws with its text in the
			// message.
			if (!((GetMetaClass() as TElDHPublicKeyCrypto.MetaClass).IsAlgorithmSupported(OID)))
				throw new EElPublicKeyCryptoError(String.Format(__Global.SUnsupportedAlgorithm, SBStrUtils.__Global.OIDToStr(OID)));
			FOID = OID;
			Init(GetAlgorithmByOID(OID, false));
		}

		public TElDHPublicKeyCrypto(int Alg, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider) :
			base(Manager, CryptoProvider)
		{
			if (!((GetMetaClass() as TElDHPublicKeyCrypto.MetaClass).IsAlgorithmSupported(Alg)))
				throw new EElPublicKeyCryptoError(String.Format(__Global.SUnsupportedAlgorithmInt, Alg));
			// The id is looked up among public-key algorithms first. It is looked up among
			// signature algorithms only when that lookup gives an empty OID.
			FOID = GetOIDByPKAlgorithm(Alg);
			if ((FOID == null ? 0 : FOID.Length) == 0)
				FOID = GetOIDBySigAlgorithm(Alg);
			Init(Alg);
		}

		/// <summary>
		/// Does nothing for DH; the algorithm matters only for the support check and FOID.
		/// </summary>
		void Init(int Alg)
		{
		}

		public override void Destroy()
		{
			ReleaseArrays(ref FOID, ref FSpool);
			base.Destroy();
		}

		protected internal override void AdjustContextProps(TElCPParameters Params)
		{
			base.AdjustContextProps(Params);
			// The hash algorithm is passed to the provider as an OID made from FHashAlg.
			Params.Add(SBCryptoProv.__Global.SB_CTXPROP_HASH_ALGORITHM, GetOIDByHashAlgorithm(FHashAlg));
		}

		protected internal override void EncryptInit()
		{
			// Encryption checks the key with false and decryption with true. Apart from that flag,
			// the two paths differ only in the operation passed to OpenContext.
			CheckKey<TElDHKeyMaterial>(false);
			// Emptied so bytes spooled by an earlier operation are not carried into the new
			// context.
			SetLength(ref FSpool, 0);
			FContext = OpenContext(DHAlgorithm, TSBPublicKeyOperation.pkoEncrypt, false, null, 0, 0);
		}

		protected internal override void EncryptUpdate(byte[] Buffer, int Index, int Size)
		{
			ContextUpdate(TSBPublicKeyOperation.pkoEncrypt, ref FSpool, Buffer, Index, Size);
		}

		protected internal override void EncryptFinal()
		{
			ContextFinal(TSBPublicKeyOperation.pkoEncrypt, ref FSpool);
		}

		protected internal override void DecryptInit()
		{
			CheckKey<TElDHKeyMaterial>(true);
			SetLength(ref FSpool, 0);
			FContext = OpenContext(DHAlgorithm, TSBPublicKeyOperation.pkoDecrypt, false, null, 0, 0);
		}

		protected internal override void DecryptUpdate(byte[] Buffer, int Index, int Size)
		{
			ContextUpdate(TSBPublicKeyOperation.pkoDecrypt, ref FSpool, Buffer, Index, Size);
		}

		protected internal override void DecryptFinal()
		{
			ContextFinal(TSBPublicKeyOperation.pkoDecrypt, ref FSpool);
		}

		/// <summary>
		/// The output (a public value or the shared secret) is a number below P.
		/// </summary>
		protected internal override int EstimateOutputSize(byte[] InBuffer, int InIndex, int InSize, TSBPublicKeyOperation Operation)
		{
			if (!(FKeyMaterial is TElDHKeyMaterial))
				throw new EElPublicKeyCryptoError(__Global.SInvalidKeyMaterialType);
			// The key's bits are rounded up to whole bytes, whatever the operation: 2048 bits give
			// 256 and 1025 bits give 129.
			return ((FKeyMaterial as TElDHKeyMaterial).Bits + 7) >> 3;
		}

		protected internal override bool GetSupportsEncryption()
		{
			return true;
		}

		protected internal override bool GetSupportsSigning()
		{
			return false;
		}

		protected internal override void SetKeyMaterial(TElPublicKeyMaterial Material)
		{
			// While an operation is running, a new key is ignored without an error, so the open
			// context keeps the key it started with.
			if (FBusy)
				return;
			if (!(Material is TElDHKeyMaterial))
				throw new EElPublicKeyCryptoError(__Global.SBadKeyMaterial);
			FKeyMaterial = Material;
		}

		public override void LoadParameters(TElAlgorithmIdentifier AlgorithmIdentifier)
		{
			// Only checks the identifier's algorithm; no parameters are read from it.
			if (!MetaClass.fInstance.IsAlgorithmSupported(AlgorithmIdentifier.Algorithm))
				throw new EElPublicKeyCryptoError(__Global.SInvalidAlgorithmIdentifier);
		}

		public override TElPublicKeyCrypto.MetaClass GetMetaClass()
		{
			return TElDHPublicKeyCrypto.MetaClass.fInstance;
		}

		public new class MetaClass : TElPublicKeyCrypto.MetaClass
		{
			internal static readonly TElDHPublicKeyCrypto.MetaClass fInstance = new TElDHPublicKeyCrypto.MetaClass();

			public static TElDHPublicKeyCrypto.MetaClass Instance
			{
				get { return fInstance; }
			}

			public override Type ActualType
			{
				get { return typeof(TElDHPublicKeyCrypto); }
			}

			protected internal override bool IsAlgorithmSupported(int Alg)
			{
				// Any other id is rejected, which makes both checking constructors throw.
				return Alg == SB_ALGORITHM_PK_DH || Alg == SB_CERT_ALGORITHM_DH_PUBLIC;
			}

			protected internal override bool IsAlgorithmSupported(byte[] OID)
			{
				return IsAlgorithmSupported(GetAlgorithmByOID(OID, false));
			}

			protected internal override string GetName()
			{
				return "DH";
			}

			protected internal override string GetDescription()
			{
				return "Implements Diffie-Hellman key agreement functionality";
			}

			public override object @new(byte[] OID, TElCustomCryptoProvider CryptoProvider)
			{
				return new TElDHPublicKeyCrypto(OID, CryptoProvider);
			}

			public override object @new(int Alg, TElCustomCryptoProvider CryptoProvider)
			{
				return new TElDHPublicKeyCrypto(Alg, CryptoProvider);
			}

			public override object @new(TElCustomCryptoProvider CryptoProvider)
			{
				return new TElDHPublicKeyCrypto(CryptoProvider);
			}

			public override object @new(byte[] OID, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider)
			{
				return new TElDHPublicKeyCrypto(OID, Manager, CryptoProvider);
			}

			public override object @new(int Alg, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider)
			{
				return new TElDHPublicKeyCrypto(Alg, Manager, CryptoProvider);
			}

			public override object @new(TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider)
			{
				return new TElDHPublicKeyCrypto(Manager, CryptoProvider);
			}

			public override object @new()
			{
				return new TElDHPublicKeyCrypto();
			}
		}
	}
}

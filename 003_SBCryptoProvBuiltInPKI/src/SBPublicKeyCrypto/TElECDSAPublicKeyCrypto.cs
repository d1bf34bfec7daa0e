/*
 * Runs ECDSA signing and verification through a context opened by the crypto provider. The
 * constructors accept an EC key OID, an ECDSA signature OID or an algorithm id. Init derives two
 * settings from that value: the plain output flag and the hash algorithm. LoadParameters can reset
 * both from an algorithm identifier, and AdjustContextProps hands them to the provider when the
 * context opens. Each operation runs Init, Update and Final in that order, with FSpool emptied at
 * Init. Encryption and decryption are not supported, both as reported and in the size estimate.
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
	/// ECDSA signing (X9.62, or the plain BSI form) through the provider that holds the key. The
	/// hash algorithm and the plain option go to the provider context.
	/// </summary>
	[SBTypes.PopulateAsyncMethods(true)]
	public class TElECDSAPublicKeyCrypto : TElPublicKeyCrypto
	{
		private const int ECDSAAlgorithm = SB_ALGORITHM_PK_ECDSA;

		protected internal byte[] FOID;
		protected internal byte[] FSpool;
		protected internal bool FPlainECDSA;

		public TElECDSAPublicKeyCrypto(byte[] OID, TElCustomCryptoProvider CryptoProvider = null) :
			this(OID, null, CryptoProvider)
		{
		}

		public TElECDSAPublicKeyCrypto(int Alg, TElCustomCryptoProvider CryptoProvider = null) :
			this(Alg, null, CryptoProvider)
		{
		}

		/// <summary>
		/// With no OID or id given, the generic EC key OID is used.
		/// </summary>
		public TElECDSAPublicKeyCrypto(TElCustomCryptoProvider CryptoProvider) :
			this(SB_OID_EC_KEY, CryptoProvider)
		{
		}

		public TElECDSAPublicKeyCrypto() :
			this((TElCustomCryptoProviderManager)null, null)
		{
		}

		public TElECDSAPublicKeyCrypto(TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider) :
			this(SB_OID_EC_KEY, Manager, CryptoProvider)
		{
		}

		/// <summary>
		/// An ECDSA signature OID also sets the hash algorithm, a plain-ECDSA one the plain form.
		/// </summary>
		public TElECDSAPublicKeyCrypto(byte[] OID, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider = null) :
			base(Manager, CryptoProvider)
		{
			// GetMetaClass returns the ECDSA metaclass, so an OID outside its list throws, with
			// the OID text in the message.
			if (!((GetMetaClass() as TElECDSAPublicKeyCrypto.MetaClass).IsAlgorithmSupported(OID)))
				throw new EElPublicKeyCryptoError(String.Format(__Global.SUnsupportedAlgorithm, SBStrUtils.__Global.OIDToStr(OID)));
			FOID = OID;
			Init(GetAlgorithmByOID(OID, false));
		}

		public TElECDSAPublicKeyCrypto(int Alg, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider) :
			base(Manager, CryptoProvider)
		{
			if (!((GetMetaClass() as TElECDSAPublicKeyCrypto.MetaClass).IsAlgorithmSupported(Alg)))
				throw new EElPublicKeyCryptoError(String.Format(__Global.SUnsupportedAlgorithmInt, Alg));
			// A public-key OID is preferred; the signature OID is used only when that lookup gives
			// an empty result.
			FOID = GetOIDByPKAlgorithm(Alg);
			if ((FOID == null ? 0 : FOID.Length) == 0)
				FOID = GetOIDBySigAlgorithm(Alg);
			Init(Alg);
		}

		void Init(int Alg)
		{
			// True for any id whose value lies between the SHA-1 and SHA-512 plain constants,
			// inclusive. Any other id, including the standard ECDSA ones, clears the flag, so
			// calling Init again always sets the flag afresh.
			FPlainECDSA = Alg >= SB_CERT_ALGORITHM_SHA1_ECDSA_PLAIN && Alg <= SB_CERT_ALGORITHM_SHA512_ECDSA_PLAIN;
			int HashAlg = GetHashAlgorithmBySigAlgorithm(Alg);
			// When no hash is found for the id, the hash already set on the object is kept.
			if (HashAlg != SB_ALGORITHM_UNKNOWN)
				FHashAlg = HashAlg;
		}

		public override void Destroy()
		{
			ReleaseArrays(ref FOID, ref FSpool);
			base.Destroy();
		}

		protected internal override void AdjustContextProps(TElCPParameters Params)
		{
			base.AdjustContextProps(Params);
			Params.Add(SBCryptoProv.__Global.SB_CTXPROP_HASH_ALGORITHM, GetOIDByHashAlgorithm(FHashAlg));
			// The plain flag is passed as a buffer made from the bool, next to the hash
			// algorithm's OID.
			Params.Add(SBCryptoProv.__Global.SB_CTXPROP_EC_PLAIN_ECDSA, SBCryptoProvUtils.__Global.GetBufferFromBool(FPlainECDSA));
		}

		protected internal override void SignInit(bool Detached)
		{
			// Signing asks CheckKey for the secret part (true); verifying passes false.
			CheckKey<TElECKeyMaterial>(true);
			SetLength(ref FSpool, 0);
			// A detached signature opens the context for pkoSignDetached. Update and Final pass
			// pkoSign in both cases.
			FContext = OpenContext(ECDSAAlgorithm, Detached ? TSBPublicKeyOperation.pkoSignDetached : TSBPublicKeyOperation.pkoSign, Detached, null, 0, 0);
		}

		protected internal override void SignUpdate(byte[] Buffer, int Index, int Size)
		{
			ContextUpdate(TSBPublicKeyOperation.pkoSign, ref FSpool, Buffer, Index, Size);
		}

		protected internal override void SignFinal()
		{
			ContextFinal(TSBPublicKeyOperation.pkoSign, ref FSpool);
		}

		protected internal override void VerifyInit(bool Detached, byte[] Signature, int Index, int SigSize)
		{
			CheckKey<TElECKeyMaterial>(false);
			SetLength(ref FSpool, 0);
			// The signature is handed to the provider when the context opens, before any data
			// arrives.
			FContext = OpenContext(ECDSAAlgorithm, Detached ? TSBPublicKeyOperation.pkoVerifyDetached : TSBPublicKeyOperation.pkoVerify, Detached, Signature, Index, SigSize);
		}

		protected internal override void VerifyUpdate(byte[] Buffer, int Index, int Size)
		{
			ContextUpdate(TSBPublicKeyOperation.pkoVerify, ref FSpool, Buffer, Index, Size);
		}

		protected internal override TSBPublicKeyVerificationResult VerifyFinal()
		{
			// The provider's result is returned unchanged.
			return ContextFinal(TSBPublicKeyOperation.pkoVerify, ref FSpool);
		}

		/// <summary>
		/// A signature holds R and S of the subgroup order's length, with at most 16 bytes of
		/// encoding around them; an enveloping one carries the input as well.
		/// </summary>
		protected internal override int EstimateOutputSize(byte[] InBuffer, int InIndex, int InSize, TSBPublicKeyOperation Operation)
		{
			// Encryption and decryption are refused before the key material is examined.
			if (Operation == TSBPublicKeyOperation.pkoEncrypt || Operation == TSBPublicKeyOperation.pkoDecrypt)
				throw new EElPublicKeyCryptoError(__Global.SUnsupportedOperation);
			if (!(FKeyMaterial is TElECKeyMaterial))
				throw new EElPublicKeyCryptoError(__Global.SInvalidKeyMaterialType);
			// Two values of the key's byte size plus 16. A 256-bit key gives 32*2+16 = 80 bytes
			// for a detached signature. pkoSign and pkoVerify add the input size and 32 more, so
			// 100 input bytes give 212.
			int Result = (((FKeyMaterial as TElECKeyMaterial).Bits + 7) >> 3) * 2 + 16;
			if (Operation == TSBPublicKeyOperation.pkoSign || Operation == TSBPublicKeyOperation.pkoVerify)
				Result += InSize + 32;
			return Result;
		}

		protected internal override bool GetSupportsEncryption()
		{
			return false;
		}

		protected internal override bool GetSupportsSigning()
		{
			return true;
		}

		protected internal override void SetKeyMaterial(TElPublicKeyMaterial Material)
		{
			// While an operation is running, a new key is ignored without an error.
			if (FBusy)
				return;
			if (!(Material is TElECKeyMaterial))
				throw new EElPublicKeyCryptoError(__Global.SBadKeyMaterial);
			FKeyMaterial = Material;
		}

		/// <summary>
		/// The signature hash of the identifier is taken when it names one.
		/// </summary>
		public override void LoadParameters(TElAlgorithmIdentifier AlgorithmIdentifier)
		{
			if (!MetaClass.fInstance.IsAlgorithmSupported(AlgorithmIdentifier.Algorithm))
				throw new EElPublicKeyCryptoError(__Global.SInvalidAlgorithmIdentifier);
			// Init runs again first, so the plain flag and the default hash follow the
			// identifier's algorithm before the identifier's own hash is applied.
			Init(AlgorithmIdentifier.Algorithm);
			int HashAlg = AlgorithmIdentifier.SignatureHashAlgorithm;
			if (HashAlg != SB_ALGORITHM_UNKNOWN)
				FHashAlg = HashAlg;
		}

		public override TElPublicKeyCrypto.MetaClass GetMetaClass()
		{
			return TElECDSAPublicKeyCrypto.MetaClass.fInstance;
		}

		public new class MetaClass : TElPublicKeyCrypto.MetaClass
		{
			internal static readonly TElECDSAPublicKeyCrypto.MetaClass fInstance = new TElECDSAPublicKeyCrypto.MetaClass();

			public static TElECDSAPublicKeyCrypto.MetaClass Instance
			{
				get { return fInstance; }
			}

			public override Type ActualType
			{
				get { return typeof(TElECDSAPublicKeyCrypto); }
			}

			/// <summary>
			/// The EC key algorithm, ECDSA and every ECDSA signature algorithm.
			/// </summary>
			protected internal override bool IsAlgorithmSupported(int Alg)
			{
				// Three key-level ids plus five hashes, each in a standard and a plain form. Any
				// id outside this list fails the constructors' check.
				switch (Alg)
				{
					case SB_ALGORITHM_PK_EC:
					case SB_ALGORITHM_PK_ECDSA:
					case SB_CERT_ALGORITHM_EC:
					case SB_CERT_ALGORITHM_SHA1_ECDSA:
					case SB_CERT_ALGORITHM_SHA224_ECDSA:
					case SB_CERT_ALGORITHM_SHA256_ECDSA:
					case SB_CERT_ALGORITHM_SHA384_ECDSA:
					case SB_CERT_ALGORITHM_SHA512_ECDSA:
					case SB_CERT_ALGORITHM_SHA1_ECDSA_PLAIN:
					case SB_CERT_ALGORITHM_SHA224_ECDSA_PLAIN:
					case SB_CERT_ALGORITHM_SHA256_ECDSA_PLAIN:
					case SB_CERT_ALGORITHM_SHA384_ECDSA_PLAIN:
					case SB_CERT_ALGORITHM_SHA512_ECDSA_PLAIN:
						return true;
					default:
						return false;
				}
			}

			protected internal override bool IsAlgorithmSupported(byte[] OID)
			{
				// The OID is turned into an algorithm id first, so the OID and id checks accept
				// the same algorithms.
				return IsAlgorithmSupported(GetAlgorithmByOID(OID, false));
			}

			protected internal override string GetName()
			{
				return "ECDSA";
			}

			protected internal override string GetDescription()
			{
				return "Implements ECDSA signing functionality";
			}

			public override object @new(byte[] OID, TElCustomCryptoProvider CryptoProvider)
			{
				return new TElECDSAPublicKeyCrypto(OID, CryptoProvider);
			}

			public override object @new(int Alg, TElCustomCryptoProvider CryptoProvider)
			{
				return new TElECDSAPublicKeyCrypto(Alg, CryptoProvider);
			}

			public override object @new(TElCustomCryptoProvider CryptoProvider)
			{
				return new TElECDSAPublicKeyCrypto(CryptoProvider);
			}

			public override object @new(byte[] OID, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider)
			{
				return new TElECDSAPublicKeyCrypto(OID, Manager, CryptoProvider);
			}

			public override object @new(int Alg, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider)
			{
				return new TElECDSAPublicKeyCrypto(Alg, Manager, CryptoProvider);
			}

			public override object @new(TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider)
			{
				return new TElECDSAPublicKeyCrypto(Manager, CryptoProvider);
			}

			public override object @new()
			{
				return new TElECDSAPublicKeyCrypto();
			}
		}
	}
}

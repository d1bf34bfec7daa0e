/*
 * RSA encryption, decryption, signing and verification all run through a provider context. Each
 * Init method checks the key material, empties FSpool and opens a context for the bare RSA
 * algorithm, and the matching Update and Final methods push data through that context and spool.
 * The constructors, Init and LoadParameters choose the scheme and hash from an OID or an algorithm
 * number, and AdjustContextProps writes those fields as context parameters. For verification, a
 * flag set in VerifyInit turns a context the provider refused into an invalid-signature result.
 * The nested MetaClass lists the accepted algorithms and builds instances.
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
	/// RSA encryption (PKCS#1 v1.5 or OAEP) and signing (PKCS#1 v1.5 or PSS) through the provider
	/// that holds the key. The scheme, hash and prefix options go to the provider context.
	/// </summary>
	[SBTypes.PopulateAsyncMethods(true)]
	public class TElRSAPublicKeyCrypto : TElPublicKeyCrypto
	{
		/// <summary>
		/// Every context is opened with the RSA key algorithm, whatever OID the object was built
		/// with; scheme and hash reach the provider only as context properties.
		/// </summary>
		private const int RSAAlgorithm = SB_ALGORITHM_PK_RSA;

		protected internal byte[] FOID;
		/// <summary>
		/// Spool passed by ref to every ContextUpdate and ContextFinal call; each Init empties it
		/// so nothing from an earlier operation is carried into the next.
		/// </summary>
		protected internal byte[] FSpool;
		protected internal TSBRSAPublicKeyCryptoType FCryptoType;
		/// <summary>
		/// Set only by VerifyInit when opening the context threw; while set, VerifyUpdate does
		/// nothing and VerifyFinal reports an invalid signature.
		/// </summary>
		bool FSignatureRefused;
		protected internal bool FUseAlgorithmPrefix;
		/// <summary>
		/// Sent to the provider only when non-empty; Init leaves it empty.
		/// </summary>
		protected internal byte[] FHashFuncOID;
		/// <summary>
		/// PSS salt length in bytes, sent only with the PSS scheme; Init starts it at 20.
		/// </summary>
		protected internal int FSaltSize;

		public TElRSAPublicKeyCrypto(byte[] OID, TElCustomCryptoProvider CryptoProvider = null) :
			this(OID, null, CryptoProvider)
		{
		}

		public TElRSAPublicKeyCrypto(int Alg, TElCustomCryptoProvider CryptoProvider = null) :
			this(Alg, null, CryptoProvider)
		{
		}

		public TElRSAPublicKeyCrypto(TElCustomCryptoProvider CryptoProvider) :
			this(SB_OID_RSAENCRYPTION, CryptoProvider)
		{
		}

		/// <summary>
		/// The cast picks the Manager overload, since a bare null would be ambiguous; the chain
		/// ends at SB_OID_RSAENCRYPTION with no manager or provider.
		/// </summary>
		public TElRSAPublicKeyCrypto() :
			this((TElCustomCryptoProviderManager)null, null)
		{
		}

		public TElRSAPublicKeyCrypto(TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider) :
			this(SB_OID_RSAENCRYPTION, Manager, CryptoProvider)
		{
		}

		/// <summary>
		/// An RSA signature OID also sets the hash algorithm; the OAEP and PSS OIDs select those
		/// schemes.
		/// </summary>
		public TElRSAPublicKeyCrypto(byte[] OID, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider) :
			base(Manager, CryptoProvider)
		{
			// The OID is checked against the MetaClass list and, if accepted, mapped to the
			// algorithm number that Init inspects.
			if (!((GetMetaClass() as TElRSAPublicKeyCrypto.MetaClass).IsAlgorithmSupported(OID)))
				throw new EElPublicKeyCryptoError(String.Format(__Global.SUnsupportedAlgorithm, SBStrUtils.__Global.OIDToStr(OID)));
			FOID = OID;
			Init(GetAlgorithmByOID(OID, false));
		}

		public TElRSAPublicKeyCrypto(int Alg, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider) :
			base(Manager, CryptoProvider)
		{
			if (!((GetMetaClass() as TElRSAPublicKeyCrypto.MetaClass).IsAlgorithmSupported(Alg)))
				throw new EElPublicKeyCryptoError(String.Format(__Global.SUnsupportedAlgorithmInt, Alg));
			// The key-algorithm lookup runs first; a null or empty result falls back to the
			// signature-algorithm OID, so FOID gets an OID for either kind of number.
			FOID = GetOIDByPKAlgorithm(Alg);
			if ((FOID == null ? 0 : FOID.Length) == 0)
				FOID = GetOIDBySigAlgorithm(Alg);
			Init(Alg);
		}

		void Init(int Alg)
		{
			// Defaults come before the checks, so any algorithm other than the OAEP and PSS
			// identifiers ends up PKCS#1 with the prefix on, no hash-function OID and a 20-byte
			// salt.
			FCryptoType = TSBRSAPublicKeyCryptoType.rsapktPKCS1;
			FUseAlgorithmPrefix = true;
			FHashFuncOID = EmptyBuffer();
			FSaltSize = 20;
			if (Alg == SB_CERT_ALGORITHM_ID_RSAOAEP)
				FCryptoType = TSBRSAPublicKeyCryptoType.rsapktOAEP;
			else if (Alg == SB_CERT_ALGORITHM_ID_RSAPSS)
				FCryptoType = TSBRSAPublicKeyCryptoType.rsapktPSS;
			// Only an algorithm that names a hash changes FHashAlg; for the others the lookup
			// gives SB_ALGORITHM_UNKNOWN and FHashAlg keeps its value.
			int HashAlg = GetHashAlgorithmBySigAlgorithm(Alg);
			if (HashAlg != SB_ALGORITHM_UNKNOWN)
				FHashAlg = HashAlg;
		}

		public override void Destroy()
		{
			ReleaseArrays(ref FOID, ref FSpool);
			base.Destroy();
		}

		/// <summary>
		/// The hash algorithm is given first: the provider resets the scheme to PKCS#1 on it, so
		/// the scheme follows.
		/// </summary>
		protected internal override void AdjustContextProps(TElCPParameters Params)
		{
			base.AdjustContextProps(Params);
			// The hash OID is sent for every scheme, encryption included; the prefix flag travels
			// as a buffer made from the bool.
			Params.Add(SBCryptoProv.__Global.SB_CTXPROP_HASH_ALGORITHM, GetOIDByHashAlgorithm(FHashAlg));
			Params.Add(SBCryptoProv.__Global.SB_CTXPROP_USE_ALGORITHM_PREFIX, SBCryptoProvUtils.__Global.GetBufferFromBool(FUseAlgorithmPrefix));
			if ((FHashFuncOID == null ? 0 : FHashFuncOID.Length) > 0)
				Params.Add(SBCryptoProv.__Global.SB_CTXPROP_HASH_FUNC_OID, FHashFuncOID);
			if (FCryptoType == TSBRSAPublicKeyCryptoType.rsapktOAEP)
				Params.Add(SBCryptoProv.__Global.SB_CTXPROP_ALGORITHM_SCHEME, (byte[])__Global.SB_ALGSCHEME_OAEP);
			else if (FCryptoType == TSBRSAPublicKeyCryptoType.rsapktPSS)
			{
				Params.Add(SBCryptoProv.__Global.SB_CTXPROP_ALGORITHM_SCHEME, (byte[])__Global.SB_ALGSCHEME_PSS);
				Params.Add(SBCryptoProv.__Global.SB_CTXPROP_SALT_SIZE, SBCryptoProvUtils.__Global.GetBufferFromInteger(FSaltSize));
			}
			else
				Params.Add(SBCryptoProv.__Global.SB_CTXPROP_ALGORITHM_SCHEME, (byte[])__Global.SB_ALGSCHEME_PKCS1);
		}

		protected internal override void EncryptInit()
		{
			// Encryption and verification pass false to CheckKey; decryption and signing pass
			// true.
			CheckKey<TElRSAKeyMaterial>(false);
			SetLength(ref FSpool, 0);
			FContext = OpenContext(RSAAlgorithm, TSBPublicKeyOperation.pkoEncrypt, false, null, 0, 0);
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
			CheckKey<TElRSAKeyMaterial>(true);
			SetLength(ref FSpool, 0);
			FContext = OpenContext(RSAAlgorithm, TSBPublicKeyOperation.pkoDecrypt, false, null, 0, 0);
		}

		protected internal override void DecryptUpdate(byte[] Buffer, int Index, int Size)
		{
			ContextUpdate(TSBPublicKeyOperation.pkoDecrypt, ref FSpool, Buffer, Index, Size);
		}

		protected internal override void DecryptFinal()
		{
			ContextFinal(TSBPublicKeyOperation.pkoDecrypt, ref FSpool);
		}

		protected internal override void SignInit(bool Detached)
		{
			CheckKey<TElRSAKeyMaterial>(true);
			SetLength(ref FSpool, 0);
			// The detached form is chosen only here; SignUpdate and SignFinal pass pkoSign either
			// way.
			FContext = OpenContext(RSAAlgorithm, Detached ? TSBPublicKeyOperation.pkoSignDetached : TSBPublicKeyOperation.pkoSign, Detached, null, 0, 0);
		}

		protected internal override void SignUpdate(byte[] Buffer, int Index, int Size)
		{
			ContextUpdate(TSBPublicKeyOperation.pkoSign, ref FSpool, Buffer, Index, Size);
		}

		protected internal override void SignFinal()
		{
			ContextFinal(TSBPublicKeyOperation.pkoSign, ref FSpool);
		}

		/// <summary>
		/// The built-in provider refuses a signature that does not open under the key (bad
		/// padding), or whose content is no digest of the hash algorithm, when the context is
		/// made; that makes the verification's result pkvrInvalidSignature, with no context.
		/// </summary>
		protected internal override void VerifyInit(bool Detached, byte[] Signature, int Index, int SigSize)
		{
			CheckKey<TElRSAKeyMaterial>(false);
			SetLength(ref FSpool, 0);
			// Cleared first so a refusal from an earlier verification does not carry over.
			FSignatureRefused = false;
			try
			{
				// The signature bytes go to the provider when the context is opened, before any
				// data.
				FContext = OpenContext(RSAAlgorithm, Detached ? TSBPublicKeyOperation.pkoVerifyDetached : TSBPublicKeyOperation.pkoVerify, Detached, Signature, Index, SigSize);
			}
			catch (EElCryptoProviderError)
			{
				// Only EElCryptoProviderError is caught; any other exception leaves VerifyInit.
				FSignatureRefused = true;
			}
		}

		protected internal override void VerifyUpdate(byte[] Buffer, int Index, int Size)
		{
			if (!FSignatureRefused)
				ContextUpdate(TSBPublicKeyOperation.pkoVerify, ref FSpool, Buffer, Index, Size);
		}

		protected internal override TSBPublicKeyVerificationResult VerifyFinal()
		{
			if (FSignatureRefused)
				return TSBPublicKeyVerificationResult.pkvrInvalidSignature;
			return ContextFinal(TSBPublicKeyOperation.pkoVerify, ref FSpool);
		}

		/// <summary>
		/// Every RSA output but the data of an enveloping signature is at most the modulus long;
		/// an enveloping signature carries the input as well.
		/// </summary>
		protected internal override int EstimateOutputSize(byte[] InBuffer, int InIndex, int InSize, TSBPublicKeyOperation Operation)
		{
			if (!(FKeyMaterial is TElRSAKeyMaterial))
				throw new EElPublicKeyCryptoError(__Global.SInvalidKeyMaterialType);
			// Key size in bits is rounded up to whole bytes: 2048 bits gives (2048+7)>>3 = 256,
			// and 1025 bits gives 129.
			int Result = ((FKeyMaterial as TElRSAKeyMaterial).Bits + 7) >> 3;
			// Only enveloping sign and verify add the input: a 2048-bit key with 100 input bytes
			// gives 256 + 100 + 32 = 388. The detached operations get the modulus size alone.
			if (Operation == TSBPublicKeyOperation.pkoSign || Operation == TSBPublicKeyOperation.pkoVerify)
				Result += InSize + 32;
			return Result;
		}

		protected internal override bool GetSupportsEncryption()
		{
			return true;
		}

		protected internal override bool GetSupportsSigning()
		{
			return true;
		}

		protected internal override void SetKeyMaterial(TElPublicKeyMaterial Material)
		{
			// While an operation is busy, a new key is ignored without an error; otherwise a
			// non-RSA key throws.
			if (FBusy)
				return;
			if (!(Material is TElRSAKeyMaterial))
				throw new EElPublicKeyCryptoError(__Global.SBadKeyMaterial);
			FKeyMaterial = Material;
		}

		/// <summary>
		/// An RSA-PSS identifier selects PSS, an RSA-OAEP one selects OAEP, another RSA one keeps
		/// PKCS#1; the signature hash of the identifier is taken when it names one.
		/// </summary>
		public override void LoadParameters(TElAlgorithmIdentifier AlgorithmIdentifier)
		{
			int Alg = AlgorithmIdentifier.Algorithm;
			// Checks against the same list the constructors use. For an RSA identifier other than
			// PSS or OAEP, FCryptoType is not touched.
			if (!MetaClass.fInstance.IsAlgorithmSupported(Alg))
				throw new EElPublicKeyCryptoError(__Global.SInvalidAlgorithmIdentifier);
			if (Alg == SB_CERT_ALGORITHM_ID_RSAPSS)
				FCryptoType = TSBRSAPublicKeyCryptoType.rsapktPSS;
			else if (Alg == SB_CERT_ALGORITHM_ID_RSAOAEP)
				FCryptoType = TSBRSAPublicKeyCryptoType.rsapktOAEP;
			int HashAlg = AlgorithmIdentifier.SignatureHashAlgorithm;
			if (HashAlg != SB_ALGORITHM_UNKNOWN)
				FHashAlg = HashAlg;
		}

		/// <summary>
		/// These setters check nothing; AdjustContextProps reads the fields when it builds the next
		/// context's parameters.
		/// </summary>
		public TSBRSAPublicKeyCryptoType CryptoType
		{
			get { return FCryptoType; }
			set { FCryptoType = value; }
		}

		public bool UseAlgorithmPrefix
		{
			get { return FUseAlgorithmPrefix; }
			set { FUseAlgorithmPrefix = value; }
		}

		public byte[] HashFuncOID
		{
			get { return FHashFuncOID; }
			set { FHashFuncOID = value; }
		}

		public int SaltSize
		{
			get { return FSaltSize; }
			set { FSaltSize = value; }
		}

		public override TElPublicKeyCrypto.MetaClass GetMetaClass()
		{
			return TElRSAPublicKeyCrypto.MetaClass.fInstance;
		}

		public new class MetaClass : TElPublicKeyCrypto.MetaClass
		{
			/// <summary>
			/// A single shared instance, which GetMetaClass returns and LoadParameters checks
			/// against.
			/// </summary>
			internal static readonly TElRSAPublicKeyCrypto.MetaClass fInstance = new TElRSAPublicKeyCrypto.MetaClass();

			public static TElRSAPublicKeyCrypto.MetaClass Instance
			{
				get { return fInstance; }
			}

			public override Type ActualType
			{
				get { return typeof(TElRSAPublicKeyCrypto); }
			}

			/// <summary>
			/// The RSA key algorithm and every RSA signature and encryption scheme.
			/// </summary>
			protected internal override bool IsAlgorithmSupported(int Alg)
			{
				switch (Alg)
				{
					case SB_ALGORITHM_PK_RSA:
					case SB_CERT_ALGORITHM_ID_RSA_ENCRYPTION:
					case SB_CERT_ALGORITHM_MD2_RSA_ENCRYPTION:
					case SB_CERT_ALGORITHM_MD5_RSA_ENCRYPTION:
					case SB_CERT_ALGORITHM_SHA1_RSA_ENCRYPTION:
					case SB_CERT_ALGORITHM_SHA224_RSA_ENCRYPTION:
					case SB_CERT_ALGORITHM_SHA256_RSA_ENCRYPTION:
					case SB_CERT_ALGORITHM_SHA384_RSA_ENCRYPTION:
					case SB_CERT_ALGORITHM_SHA512_RSA_ENCRYPTION:
					case SB_CERT_ALGORITHM_ID_RSAPSS:
					case SB_CERT_ALGORITHM_ID_RSAOAEP:
					case SB_CERT_ALGORITHM_RSASIGNATURE_RIPEMD160:
						return true;
					default:
						return false;
				}
			}

			protected internal override bool IsAlgorithmSupported(byte[] OID)
			{
				// An OID is accepted exactly when the number it maps to is one of the cases above.
				return IsAlgorithmSupported(GetAlgorithmByOID(OID, false));
			}

			protected internal override string GetName()
			{
				return "RSA";
			}

			protected internal override string GetDescription()
			{
				return "Implements RSA encryption and signing functionality";
			}

			/// <summary>
			/// These factory overloads each pass their arguments straight to the matching
			/// constructor.
			/// </summary>
			public override object @new(byte[] OID, TElCustomCryptoProvider CryptoProvider)
			{
				return new TElRSAPublicKeyCrypto(OID, CryptoProvider);
			}

			public override object @new(int Alg, TElCustomCryptoProvider CryptoProvider)
			{
				return new TElRSAPublicKeyCrypto(Alg, CryptoProvider);
			}

			public override object @new(TElCustomCryptoProvider CryptoProvider)
			{
				return new TElRSAPublicKeyCrypto(CryptoProvider);
			}

			public override object @new(byte[] OID, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider)
			{
				return new TElRSAPublicKeyCrypto(OID, Manager, CryptoProvider);
			}

			public override object @new(int Alg, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider)
			{
				return new TElRSAPublicKeyCrypto(Alg, Manager, CryptoProvider);
			}

			public override object @new(TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider)
			{
				return new TElRSAPublicKeyCrypto(Manager, CryptoProvider);
			}

			public override object @new()
			{
				return new TElRSAPublicKeyCrypto();
			}
		}
	}
}

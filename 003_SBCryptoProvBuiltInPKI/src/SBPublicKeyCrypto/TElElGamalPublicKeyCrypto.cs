/*
 * Runs ElGamal encryption, decryption, signing and verification for the base class's buffer and
 * stream operations by passing every step to a crypto provider context. Each Init checks the key
 * material, empties FSpool and opens FContext through OpenContext, whose parameters include the
 * hash added in AdjustContextProps. Each Update appends the provider's output to FSpool, and each
 * Final hands the spool to the output and releases the context. Because Init, Update and Final
 * share FContext and FSpool, they must run in that order on one object. The nested MetaClass
 * creates instances and decides which algorithm ids and OIDs this class accepts.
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
	/// ElGamal encryption and signing through the provider that holds the key. The hash algorithm
	/// goes to the provider context.
	/// </summary>
	[SBTypes.PopulateAsyncMethods(true)]
	public class TElElGamalPublicKeyCrypto : TElPublicKeyCrypto
	{
		/// <summary>
		/// Every context is opened with this id, whichever accepted id or OID the object was
		/// constructed with; FOID only records the one given.
		/// </summary>
		private const int ElGamalAlgorithm = SB_ALGORITHM_PK_ELGAMAL;

		/// <summary>
		/// OID this object was created for; the Alg constructor looks it up as a public-key OID
		/// first, then as a signature OID.
		/// </summary>
		protected internal byte[] FOID;
		/// <summary>
		/// Provider output collected between an operation's Update and Final steps; each Init
		/// empties it so output from an earlier operation is not carried into the next.
		/// </summary>
		protected internal byte[] FSpool;

		public TElElGamalPublicKeyCrypto(byte[] OID, TElCustomCryptoProvider CryptoProvider = null) :
			this(OID, null, CryptoProvider)
		{
		}

		public TElElGamalPublicKeyCrypto(int Alg, TElCustomCryptoProvider CryptoProvider = null) :
			this(Alg, null, CryptoProvider)
		{
		}

		public TElElGamalPublicKeyCrypto(TElCustomCryptoProvider CryptoProvider) :
			this(SB_ALGORITHM_PK_ELGAMAL, CryptoProvider)
		{
		}

		/// <summary>
		/// Passes no manager and no provider, so GetSuitableCryptoProvider later falls back to the
		/// key's own provider or the default manager.
		/// </summary>
		public TElElGamalPublicKeyCrypto() :
			this((TElCustomCryptoProviderManager)null, null)
		{
		}

		public TElElGamalPublicKeyCrypto(TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider) :
			this(SB_ALGORITHM_PK_ELGAMAL, Manager, CryptoProvider)
		{
		}

		public TElElGamalPublicKeyCrypto(byte[] OID, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider) :
			base(Manager, CryptoProvider)
		{
			// The OID is mapped to an algorithm id, which must be SB_ALGORITHM_PK_ELGAMAL or
			// SB_CERT_ALGORITHM_ID_ELGAMAL; any other OID throws before FOID is set.
			if (!((GetMetaClass() as TElElGamalPublicKeyCrypto.MetaClass).IsAlgorithmSupported(OID)))
				throw new EElPublicKeyCryptoError(String.Format(__Global.SUnsupportedAlgorithm, SBStrUtils.__Global.OIDToStr(OID)));
			FOID = OID;
			Init(GetAlgorithmByOID(OID, false));
		}

		public TElElGamalPublicKeyCrypto(int Alg, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider) :
			base(Manager, CryptoProvider)
		{
			if (!((GetMetaClass() as TElElGamalPublicKeyCrypto.MetaClass).IsAlgorithmSupported(Alg)))
				throw new EElPublicKeyCryptoError(String.Format(__Global.SUnsupportedAlgorithmInt, Alg));
			// If the public-key table gives a null or empty OID, the signature-algorithm table is
			// tried instead.
			FOID = GetOIDByPKAlgorithm(Alg);
			if ((FOID == null ? 0 : FOID.Length) == 0)
				FOID = GetOIDBySigAlgorithm(Alg);
			Init(Alg);
		}

		/// <summary>
		/// Nothing to set: ElGamal keeps the base defaults, including the SHA-1 hash from the base
		/// constructor.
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
			// The hash id in FHashAlg is sent to the provider as an OID, added to the
			// input-is-hash flag that the base puts in first.
			Params.Add(SBCryptoProv.__Global.SB_CTXPROP_HASH_ALGORITHM, GetOIDByHashAlgorithm(FHashAlg));
		}

		protected internal override void EncryptInit()
		{
			// Encryption needs only the public part of the key; decryption and signing pass true
			// so that the secret part is required.
			CheckKey<TElElGamalKeyMaterial>(false);
			SetLength(ref FSpool, 0);
			FContext = OpenContext(ElGamalAlgorithm, TSBPublicKeyOperation.pkoEncrypt, false, null, 0, 0);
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
			CheckKey<TElElGamalKeyMaterial>(true);
			SetLength(ref FSpool, 0);
			FContext = OpenContext(ElGamalAlgorithm, TSBPublicKeyOperation.pkoDecrypt, false, null, 0, 0);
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
			CheckKey<TElElGamalKeyMaterial>(true);
			SetLength(ref FSpool, 0);
			// Detached only chooses the provider operation type here. The Update and Final steps
			// still pass pkoSign, because the shared helpers send pkoSign to the provider's sign
			// calls and send every other unmatched operation to the verify calls.
			FContext = OpenContext(ElGamalAlgorithm, Detached ? TSBPublicKeyOperation.pkoSignDetached : TSBPublicKeyOperation.pkoSign, Detached, null, 0, 0);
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
			CheckKey<TElElGamalKeyMaterial>(false);
			SetLength(ref FSpool, 0);
			// The signature goes to the provider when the context opens, so Update feeds only the
			// data; the enveloping form gets no separate signature from the base.
			FContext = OpenContext(ElGamalAlgorithm, Detached ? TSBPublicKeyOperation.pkoVerifyDetached : TSBPublicKeyOperation.pkoVerify, Detached, Signature, Index, SigSize);
		}

		protected internal override void VerifyUpdate(byte[] Buffer, int Index, int Size)
		{
			ContextUpdate(TSBPublicKeyOperation.pkoVerify, ref FSpool, Buffer, Index, Size);
		}

		protected internal override TSBPublicKeyVerificationResult VerifyFinal()
		{
			// ContextFinal maps the provider's code: 0 is success, 1 an invalid signature, 2 a
			// missing key, and anything else a failure.
			return ContextFinal(TSBPublicKeyOperation.pkoVerify, ref FSpool);
		}

		/// <summary>
		/// Ciphertexts and signatures are two numbers below P, with at most 16 bytes of encoding
		/// around them; an enveloping signature carries the input as well.
		/// </summary>
		protected internal override int EstimateOutputSize(byte[] InBuffer, int InIndex, int InSize, TSBPublicKeyOperation Operation)
		{
			if (!(FKeyMaterial is TElElGamalKeyMaterial))
				throw new EElPublicKeyCryptoError(__Global.SInvalidKeyMaterialType);
			// Each of the two numbers takes the key size rounded up to whole bytes. For a 1024-bit
			// key that is (1031 >> 3) * 2 + 16 = 272 bytes.
			int Result = (((FKeyMaterial as TElElGamalKeyMaterial).Bits + 7) >> 3) * 2 + 16;
			// Only the enveloping forms add the input plus 32 bytes, so signing 100 bytes with
			// that key estimates 272 + 100 + 32 = 404. pkoSignDetached keeps 272.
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
			// While an operation runs, new material is ignored without an error, so the key cannot
			// change under an open context.
			if (FBusy)
				return;
			if (!(Material is TElElGamalKeyMaterial))
				throw new EElPublicKeyCryptoError(__Global.SBadKeyMaterial);
			FKeyMaterial = Material;
		}

		public override void LoadParameters(TElAlgorithmIdentifier AlgorithmIdentifier)
		{
			// Only checks that the identifier names an ElGamal algorithm; no parameters are read
			// from it or stored.
			if (!MetaClass.fInstance.IsAlgorithmSupported(AlgorithmIdentifier.Algorithm))
				throw new EElPublicKeyCryptoError(__Global.SInvalidAlgorithmIdentifier);
		}

		public override TElPublicKeyCrypto.MetaClass GetMetaClass()
		{
			return TElElGamalPublicKeyCrypto.MetaClass.fInstance;
		}

		public new class MetaClass : TElPublicKeyCrypto.MetaClass
		{
			internal static readonly TElElGamalPublicKeyCrypto.MetaClass fInstance = new TElElGamalPublicKeyCrypto.MetaClass();

			public static TElElGamalPublicKeyCrypto.MetaClass Instance
			{
				get { return fInstance; }
			}

			public override Type ActualType
			{
				get { return typeof(TElElGamalPublicKeyCrypto); }
			}

			protected internal override bool IsAlgorithmSupported(int Alg)
			{
				// The public-key id and the certificate algorithm id both count as ElGamal.
				return Alg == SB_ALGORITHM_PK_ELGAMAL || Alg == SB_CERT_ALGORITHM_ID_ELGAMAL;
			}

			protected internal override bool IsAlgorithmSupported(byte[] OID)
			{
				// OIDs are checked by converting them to an algorithm id, so both overloads accept
				// the same set.
				return IsAlgorithmSupported(GetAlgorithmByOID(OID, false));
			}

			protected internal override string GetName()
			{
				return "ElGamal";
			}

			protected internal override string GetDescription()
			{
				return "Implements ElGamal encryption and signing functionality";
			}

			public override object @new(byte[] OID, TElCustomCryptoProvider CryptoProvider)
			{
				return new TElElGamalPublicKeyCrypto(OID, CryptoProvider);
			}

			public override object @new(int Alg, TElCustomCryptoProvider CryptoProvider)
			{
				return new TElElGamalPublicKeyCrypto(Alg, CryptoProvider);
			}

			public override object @new(TElCustomCryptoProvider CryptoProvider)
			{
				return new TElElGamalPublicKeyCrypto(CryptoProvider);
			}

			public override object @new(byte[] OID, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider)
			{
				return new TElElGamalPublicKeyCrypto(OID, Manager, CryptoProvider);
			}

			public override object @new(int Alg, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider)
			{
				return new TElElGamalPublicKeyCrypto(Alg, Manager, CryptoProvider);
			}

			public override object @new(TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider)
			{
				return new TElElGamalPublicKeyCrypto(Manager, CryptoProvider);
			}

			public override object @new()
			{
				return new TElElGamalPublicKeyCrypto();
			}
		}
	}
}

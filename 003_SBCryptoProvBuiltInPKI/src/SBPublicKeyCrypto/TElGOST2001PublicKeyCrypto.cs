/*
 * Runs GOST R 34.10-2001 signing, verification and key transport for the base class's operations
 * by passing every step to a provider context. Init fixes the hash as GOST R 34.11-94 and starts
 * the UKM, ephemeral key and CEK MAC empty. AdjustContextProps sends the non-empty ones with each
 * context opened, and after encryption ReadTransportProps copies back what the context holds. So a
 * caller sets these values before Decrypt and reads them after Encrypt. Init, Update and Final
 * share FContext and FSpool and must run in that order.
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
	/// GOST R 34.10-2001 signing and key transport (VKO with an ephemeral key, the session key
	/// wrapped with GOST 28147-89 and its MAC) through the provider that holds the key. UKM,
	/// ephemeral key and CEK MAC go to the provider context and come back from it.
	/// </summary>
	[SBTypes.PopulateAsyncMethods(true)]
	public class TElGOST2001PublicKeyCrypto : TElPublicKeyCrypto
	{
		/// <summary>
		/// Every context is opened with this id, whichever of the three accepted ids, or their
		/// OIDs, the object was built with.
		/// </summary>
		private const int GOSTAlgorithm = SB_ALGORITHM_PK_GOST_R3410_2001;

		protected internal byte[] FOID;
		protected internal byte[] FSpool;
		/// <summary>
		/// User keying material for key transport; while empty it is left out of the context
		/// parameters.
		/// </summary>
		protected internal byte[] FUKM;
		/// <summary>
		/// Ephemeral public key; it is sent to the provider when set and refreshed from the context
		/// after encryption.
		/// </summary>
		protected internal byte[] FEphemeralKey;
		/// <summary>
		/// MAC of the wrapped content key, handled the same way as the ephemeral key.
		/// </summary>
		protected internal byte[] FCEKMAC;

		public TElGOST2001PublicKeyCrypto(byte[] OID, TElCustomCryptoProvider CryptoProvider = null) :
			this(OID, null, CryptoProvider)
		{
		}

		public TElGOST2001PublicKeyCrypto(int Alg, TElCustomCryptoProvider CryptoProvider = null) :
			this(Alg, null, CryptoProvider)
		{
		}

		/// <summary>
		/// Defaults to the GOST R 34.10-2001 OID, which the OID constructor checks like any other.
		/// </summary>
		public TElGOST2001PublicKeyCrypto(TElCustomCryptoProvider CryptoProvider) :
			this(SB_OID_GOST_R3410_2001, CryptoProvider)
		{
		}

		public TElGOST2001PublicKeyCrypto() :
			this((TElCustomCryptoProviderManager)null, null)
		{
		}

		public TElGOST2001PublicKeyCrypto(TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider) :
			this(SB_OID_GOST_R3410_2001, Manager, CryptoProvider)
		{
		}

		public TElGOST2001PublicKeyCrypto(byte[] OID, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider = null) :
			base(Manager, CryptoProvider)
		{
			if (!((GetMetaClass() as TElGOST2001PublicKeyCrypto.MetaClass).IsAlgorithmSupported(OID)))
				throw new EElPublicKeyCryptoError(String.Format(__Global.SUnsupportedAlgorithm, SBStrUtils.__Global.OIDToStr(OID)));
			FOID = OID;
			Init(GetAlgorithmByOID(OID, false));
		}

		public TElGOST2001PublicKeyCrypto(int Alg, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider) :
			base(Manager, CryptoProvider)
		{
			if (!((GetMetaClass() as TElGOST2001PublicKeyCrypto.MetaClass).IsAlgorithmSupported(Alg)))
				throw new EElPublicKeyCryptoError(String.Format(__Global.SUnsupportedAlgorithmInt, Alg));
			// If the public-key table gives a null or empty OID, the signature-algorithm table is
			// tried, which covers the hash-with-signature id.
			FOID = GetOIDByPKAlgorithm(Alg);
			if ((FOID == null ? 0 : FOID.Length) == 0)
				FOID = GetOIDBySigAlgorithm(Alg);
			Init(Alg);
		}

		void Init(int Alg)
		{
			// Replaces the base default of SHA-1 with GOST R 34.11-94, looked up by its OID.
			FHashAlg = GetAlgorithmByOID(SB_OID_GOST_R3411_1994, false);
			// The transport values start empty, so none of them reaches the provider until a
			// caller or an encryption sets them.
			FUKM = EmptyBuffer();
			FEphemeralKey = EmptyBuffer();
			FCEKMAC = EmptyBuffer();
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
			// Each transport value is added only when non-empty; a null or empty one is left out
			// rather than sent as an empty property.
			if ((FUKM == null ? 0 : FUKM.Length) > 0)
				Params.Add(SBCryptoProv.__Global.SB_CTXPROP_GOST3410_UKM, FUKM);
			if ((FEphemeralKey == null ? 0 : FEphemeralKey.Length) > 0)
				Params.Add(SBCryptoProv.__Global.SB_CTXPROP_GOST3410_EPHEMERAL_KEY, FEphemeralKey);
			if ((FCEKMAC == null ? 0 : FCEKMAC.Length) > 0)
				Params.Add(SBCryptoProv.__Global.SB_CTXPROP_GOST3410_CEK_MAC, FCEKMAC);
		}

		/// <summary>
		/// The UKM, ephemeral key and CEK MAC the provider used or made, read before the context
		/// goes.
		/// </summary>
		void ReadTransportProps()
		{
			// The current field value is passed as the default, so a property the context does not
			// report leaves the field unchanged.
			FUKM = FContext.GetContextProp(SBCryptoProv.__Global.SB_CTXPROP_GOST3410_UKM, FUKM);
			FEphemeralKey = FContext.GetContextProp(SBCryptoProv.__Global.SB_CTXPROP_GOST3410_EPHEMERAL_KEY, FEphemeralKey);
			FCEKMAC = FContext.GetContextProp(SBCryptoProv.__Global.SB_CTXPROP_GOST3410_CEK_MAC, FCEKMAC);
		}

		protected internal override void EncryptInit()
		{
			CheckKey<TElGOST2001KeyMaterial>(false);
			SetLength(ref FSpool, 0);
			FContext = OpenContext(GOSTAlgorithm, TSBPublicKeyOperation.pkoEncrypt, false, null, 0, 0);
		}

		protected internal override void EncryptUpdate(byte[] Buffer, int Index, int Size)
		{
			ContextUpdate(TSBPublicKeyOperation.pkoEncrypt, ref FSpool, Buffer, Index, Size);
		}

		protected internal override void EncryptFinal()
		{
			// Release is false so FContext is still open for ReadTransportProps. The context is
			// released only after the values are read; swapping these steps would read from a
			// released context.
			ContextFinal(TSBPublicKeyOperation.pkoEncrypt, ref FSpool, false);
			ReadTransportProps();
			FContext.CryptoProvider.ReleaseCryptoContext(ref FContext);
		}

		protected internal override void DecryptInit()
		{
			CheckKey<TElGOST2001KeyMaterial>(true);
			SetLength(ref FSpool, 0);
			FContext = OpenContext(GOSTAlgorithm, TSBPublicKeyOperation.pkoDecrypt, false, null, 0, 0);
		}

		protected internal override void DecryptUpdate(byte[] Buffer, int Index, int Size)
		{
			ContextUpdate(TSBPublicKeyOperation.pkoDecrypt, ref FSpool, Buffer, Index, Size);
		}

		protected internal override void DecryptFinal()
		{
			// Decryption lets ContextFinal release the context, since nothing has to be read back
			// from it.
			ContextFinal(TSBPublicKeyOperation.pkoDecrypt, ref FSpool);
		}

		protected internal override void SignInit(bool Detached)
		{
			CheckKey<TElGOST2001KeyMaterial>(true);
			SetLength(ref FSpool, 0);
			// Detached only chooses the provider operation here; Update and Final pass pkoSign in
			// both cases, because only pkoSign reaches the provider's sign calls.
			FContext = OpenContext(GOSTAlgorithm, Detached ? TSBPublicKeyOperation.pkoSignDetached : TSBPublicKeyOperation.pkoSign, Detached, null, 0, 0);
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
			CheckKey<TElGOST2001KeyMaterial>(false);
			SetLength(ref FSpool, 0);
			FContext = OpenContext(GOSTAlgorithm, Detached ? TSBPublicKeyOperation.pkoVerifyDetached : TSBPublicKeyOperation.pkoVerify, Detached, Signature, Index, SigSize);
		}

		protected internal override void VerifyUpdate(byte[] Buffer, int Index, int Size)
		{
			ContextUpdate(TSBPublicKeyOperation.pkoVerify, ref FSpool, Buffer, Index, Size);
		}

		protected internal override TSBPublicKeyVerificationResult VerifyFinal()
		{
			return ContextFinal(TSBPublicKeyOperation.pkoVerify, ref FSpool);
		}

		/// <summary>
		/// A signature is 64 bytes (s and r); a wrapped 32-byte key is as long as its input; an
		/// enveloping signature carries the input as well.
		/// </summary>
		protected internal override int EstimateOutputSize(byte[] InBuffer, int InIndex, int InSize, TSBPublicKeyOperation Operation)
		{
			if (!(FKeyMaterial is TElGOST2001KeyMaterial))
				throw new EElPublicKeyCryptoError(__Global.SInvalidKeyMaterialType);
			// Encryption and decryption estimate exactly InSize whatever the key, so 32 bytes in
			// gives 32.
			if (Operation == TSBPublicKeyOperation.pkoEncrypt || Operation == TSBPublicKeyOperation.pkoDecrypt)
				return InSize;
			int Result = 64;
			// Signing or verifying 100 bytes in enveloping form estimates 64 + 100 + 32 = 196; the
			// detached forms stay at 64.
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
			if (!(Material is TElGOST2001KeyMaterial))
				throw new EElPublicKeyCryptoError(__Global.SBadKeyMaterial);
			FKeyMaterial = Material;
		}

		public override void LoadParameters(TElAlgorithmIdentifier AlgorithmIdentifier)
		{
			// Only checks that the identifier names an accepted GOST 2001 algorithm; nothing is
			// read from it or stored.
			if (!MetaClass.fInstance.IsAlgorithmSupported(AlgorithmIdentifier.Algorithm))
				throw new EElPublicKeyCryptoError(__Global.SInvalidAlgorithmIdentifier);
		}

		/// <summary>
		/// Set before an operation to pass a value to the provider; after Encrypt it holds what the
		/// context reported.
		/// </summary>
		public byte[] UKM
		{
			get { return FUKM; }
			set { FUKM = value; }
		}

		/// <summary>
		/// Same cycle as UKM: sent when non-empty, refreshed after Encrypt.
		/// </summary>
		public byte[] EphemeralKey
		{
			get { return FEphemeralKey; }
			set { FEphemeralKey = value; }
		}

		/// <summary>
		/// Same cycle as UKM: sent when non-empty, refreshed after Encrypt.
		/// </summary>
		public byte[] CEKMAC
		{
			get { return FCEKMAC; }
			set { FCEKMAC = value; }
		}

		public override TElPublicKeyCrypto.MetaClass GetMetaClass()
		{
			return TElGOST2001PublicKeyCrypto.MetaClass.fInstance;
		}

		public new class MetaClass : TElPublicKeyCrypto.MetaClass
		{
			internal static readonly TElGOST2001PublicKeyCrypto.MetaClass fInstance = new TElGOST2001PublicKeyCrypto.MetaClass();

			public static TElGOST2001PublicKeyCrypto.MetaClass Instance
			{
				get { return fInstance; }
			}

			public override Type ActualType
			{
				get { return typeof(TElGOST2001PublicKeyCrypto); }
			}

			protected internal override bool IsAlgorithmSupported(int Alg)
			{
				// The public-key id, the certificate key id and the hash-with-signature id are all
				// accepted.
				return Alg == SB_ALGORITHM_PK_GOST_R3410_2001 || Alg == SB_CERT_ALGORITHM_GOST_R3410_2001 ||
					Alg == SB_CERT_ALGORITHM_GOST_R3411_WITH_R3410_2001;
			}

			protected internal override bool IsAlgorithmSupported(byte[] OID)
			{
				return IsAlgorithmSupported(GetAlgorithmByOID(OID, false));
			}

			protected internal override string GetName()
			{
				return "GOST R 34.10-2001";
			}

			protected internal override string GetDescription()
			{
				return "Implements GOST R 34.10-2001 signing and key transport functionality";
			}

			public override object @new(byte[] OID, TElCustomCryptoProvider CryptoProvider)
			{
				return new TElGOST2001PublicKeyCrypto(OID, CryptoProvider);
			}

			public override object @new(int Alg, TElCustomCryptoProvider CryptoProvider)
			{
				return new TElGOST2001PublicKeyCrypto(Alg, CryptoProvider);
			}

			public override object @new(TElCustomCryptoProvider CryptoProvider)
			{
				return new TElGOST2001PublicKeyCrypto(CryptoProvider);
			}

			public override object @new(byte[] OID, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider)
			{
				return new TElGOST2001PublicKeyCrypto(OID, Manager, CryptoProvider);
			}

			public override object @new(int Alg, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider)
			{
				return new TElGOST2001PublicKeyCrypto(Alg, Manager, CryptoProvider);
			}

			public override object @new(TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider)
			{
				return new TElGOST2001PublicKeyCrypto(Manager, CryptoProvider);
			}

			public override object @new()
			{
				return new TElGOST2001PublicKeyCrypto();
			}
		}
	}
}

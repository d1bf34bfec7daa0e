/*
 * Performs DSA signing and verification by passing each step to a crypto provider chosen for the
 * operation. A nested singleton MetaClass reports which algorithms are supported and constructs
 * instances. Calls must run in order: SignInit or VerifyInit stores a provider context in
 * FContext, and each Update call appends provider output to the FSpool buffer. SignFinal or
 * VerifyFinal then appends the last output, writes the whole spool out and releases the context.
 * The constructors resolve FOID and the hash algorithm, and AdjustContextProps passes that hash
 * algorithm into each provider context.
 */
using System;
using SBUtils;
using SBStrUtils;
using SBPublicKeyCrypto;
using SBConstants;
using SBCryptoProv;
using SBAlgorithmIdentifier;
using SBDSA;
using static SBUtils.__Global;
using static SBStrUtils.__Global;
using static SBConstants.__Global;
using static SBCryptoProv.__Global;

namespace SBPublicKeyCrypto
{
	[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
	[SBTypes.PopulateAsyncMethods(true)]
	public partial class TElDSAPublicKeyCrypto : TElPublicKeyCrypto
	{
		/// <summary>
		/// Algorithm numbers accepted by MetaClass.IsAlgorithmSupported. DSAAlgorithm is also the
		/// number passed to the provider for each context.
		/// </summary>
		private const int DSAAlgorithm = 29698;
		private const int DSACertAlgorithm = 4;
		private const int DSASHA1CertAlgorithm = 5;

		/// <summary>
		/// Return codes of the provider's VerifyFinal, which VerifyFinal maps to verification
		/// results. Any other value becomes pkvrFailure.
		/// </summary>
		private const int ProviderResultOK = 0;
		private const int ProviderResultInvalidSignature = 1;
		private const int ProviderResultKeyNotFound = 2;

		/// <summary>
		/// FOID holds the algorithm identifier resolved by the constructors. FSpool collects
		/// provider output between Init and Final and is emptied by each Init call.
		/// </summary>
		protected internal byte[] FOID;
		protected internal byte[] FSpool;

		/// <summary>
		/// Requires DSA key material that holds the secret key. The parameter set goes to the
		/// provider's SignInit and is then freed in the finally block, whether or not context
		/// creation succeeds.
		/// </summary>
		protected internal override void SignInit(bool Detached)
		{
			TSBPublicKeyOperation Operation;
			TElCPParameters FParameters;

	        if (!(FKeyMaterial is TElDSAKeyMaterial))
			{
				throw new EElPublicKeyCryptoError("Bad key material");
			}
	        
			if (!FKeyMaterial.SecretKey)
			{
				throw new EElPublicKeyCryptoError("Bad key material");
			}
	        
			// Clears output left from an earlier operation, because Update and Final only append
			// to the spool.
			SetLength(ref FSpool, 0);
	        
			FParameters = new TElCPParameters();
			try
			{
				AdjustContextProps(FParameters);
				if (Detached)
				{
					Operation = TSBPublicKeyOperation.pkoSignDetached;
				}
				else
				{
        
					Operation = TSBPublicKeyOperation.pkoSign;
				}
				FContext = GetSuitableCryptoProvider(Operation, DSAAlgorithm, FParameters).SignInit(DSAAlgorithm, FKeyMaterial.FKey, Detached, FParameters);
			}
			finally
			{
				object Params = FParameters;
				FreeAndNil(ref Params);
			}
		}

		/// <summary>
		/// Uses two calls. The first, with a null buffer and offset 0, lets the provider report in
		/// Rv how much output it may produce. The spool grows by that amount, and the second call
		/// writes at offset I. The last SetLength trims the spool to what was actually written: a
		/// 10-byte spool with 40 bytes reported and none written ends at 10 bytes again.
		/// </summary>
		protected internal override void SignUpdate(byte[] Buffer, int Index, int Size)
		{
			int I;
			int Rv;
	        
			byte[] Dummy = null;
			TElCustomCryptoProvider Prov = FContext.CryptoProvider;
	        
			// get the approximate complete data size
			Dummy = null;
			Rv = 0;
			Prov.SignUpdate(FContext, Buffer, Index, Size, ref Dummy, 0, ref	Rv);
			I = FSpool == null ? 0 : FSpool.Length;
			SetLength(ref FSpool, I + Rv);
			Prov.SignUpdate(FContext, Buffer, Index, Size, ref	FSpool, I, ref	Rv);
			SetLength(ref FSpool, I + Rv);        
		}

		/// <summary>
		/// Uses the same report-then-write steps as SignUpdate. The entire spool, not just the
		/// final part, then goes to WriteToOutput and the provider context is released, so a new
		/// SignInit is needed before signing again.
		/// </summary>
		protected internal override void SignFinal()
		{
			int I, Rv;
			TElCustomCryptoProvider Prov;
	        
			byte[] Dummy = null;
			SBMath.TSBMathProgressFunc ProgressFunc;
	        
			if (FWorkingThread != null)
			{
				ProgressFunc = (FWorkingThread as TElPublicKeyCryptoWorkingThread).ProgressHandler;
			}
			else
			{
        
				ProgressFunc = null;
			}
	        
			Prov = FContext.CryptoProvider;
	        
			// get the approximate complete signature size
			Dummy = null;
			Rv = 0;
			Prov.SignFinal(FContext, ref Dummy, 0, ref Rv);
			I = FSpool == null ? 0 : FSpool.Length;
			SetLength(ref FSpool, I + Rv);
			// complete signing data
			Prov.SignFinal(FContext, ref FSpool, I, ref Rv);
			SetLength(ref FSpool, I + Rv);        

			WriteToOutput(FSpool, 0, FSpool == null ? 0 : FSpool.Length);
			FContext.CryptoProvider.ReleaseCryptoContext(ref FContext);
		}

		/// <summary>
		/// Requires DSA key material with the public key. The signature is given to the provider
		/// here, so the Update calls pass only the signed data.
		/// </summary>
		protected internal override void VerifyInit(bool Detached, byte[] Signature, int Index, int SigSize)
		{
			TSBPublicKeyOperation Operation;
			TElCPParameters FParameters;
			
			if (!(FKeyMaterial is TElDSAKeyMaterial))
			{
				throw new EElPublicKeyCryptoError("Bad key material");
			}
	        
			if (!FKeyMaterial.PublicKey)
			{
				throw new EElPublicKeyCryptoError("Bad key material");
			}
	        
			SetLength(ref FSpool, 0);
	        
			FParameters = new TElCPParameters();
			try
			{
				AdjustContextProps(FParameters);
				
				if (Detached)
				{
					Operation = TSBPublicKeyOperation.pkoVerifyDetached;
				}
				else
				{
					Operation = TSBPublicKeyOperation.pkoVerify;
				}
				FContext = GetSuitableCryptoProvider(Operation, DSAAlgorithm, FParameters).
					VerifyInit(DSAAlgorithm, FKeyMaterial.FKey, Signature, Index, SigSize,	FParameters);
			}
			finally
			{
				object Params = FParameters;
				FreeAndNil(ref Params);
			}
		}

		protected internal override void VerifyUpdate(byte[] Buffer, int Index, int Size)
		{
			int I;
			int Rv;
	        
			byte[] Dummy = null;
			TElCustomCryptoProvider Prov = FContext.CryptoProvider;
			
			// get the approximate complete data size
			Dummy = null;
			Rv = 0;
			Prov.VerifyUpdate(FContext, Buffer, Index, Size, ref Dummy, 0, ref	Rv);
			I = FSpool == null ? 0 : FSpool.Length;
			SetLength(ref FSpool, I + Rv);
			Prov.VerifyUpdate(FContext, Buffer, Index, Size, ref	FSpool, I, ref	Rv);
			SetLength(ref FSpool, I + Rv);        	
		}

		/// <summary>
		/// The provider's return code is captured before the spool is trimmed. The spool is written
		/// out and the context released for every result, including an invalid signature.
		/// </summary>
		protected internal override TSBPublicKeyVerificationResult VerifyFinal()
		{		        
			int I, Rv;
			TSBPublicKeyVerificationResult Result;
	        
			byte[] Dummy = null;
			TElCustomCryptoProvider Prov;
			SBMath.TSBMathProgressFunc ProgressFunc;
			int CryptoRes;
	        
			
			if (FWorkingThread != null)
			{
				ProgressFunc = (FWorkingThread as TElPublicKeyCryptoWorkingThread).ProgressHandler;
			}
			else
			{
        
				ProgressFunc = null;
			}
	        
			Prov = FContext.CryptoProvider;
			
			// get the approximate complete output size
			Dummy = null;
			Rv = 0;
			Prov.VerifyFinal(FContext, ref Dummy, 0, ref Rv);
			I = FSpool == null ? 0 : FSpool.Length;
			SetLength(ref FSpool, I + Rv);
			CryptoRes = Prov.VerifyFinal(FContext, ref FSpool, I, ref Rv);
			switch (CryptoRes)
			{
				case ProviderResultOK:
					Result = TSBPublicKeyVerificationResult.pkvrSuccess;
					break;
				case ProviderResultInvalidSignature:
					Result = TSBPublicKeyVerificationResult.pkvrInvalidSignature;
					break;
				case ProviderResultKeyNotFound:
					Result = TSBPublicKeyVerificationResult.pkvrKeyNotFound;
					break;
				default:
					Result = TSBPublicKeyVerificationResult.pkvrFailure;
					break;
			}
			SetLength(ref FSpool, I + Rv);
	        
			WriteToOutput(FSpool, 0, FSpool == null ? 0 : FSpool.Length);
			FContext.CryptoProvider.ReleaseCryptoContext(ref FContext);
			return Result;        
		}

		/// <summary>
		/// Accepts only the detached operations. pkoSign, pkoVerify, pkoEncrypt and pkoDecrypt
		/// throw.
		/// </summary>
		protected internal override int EstimateOutputSize(byte[] InBuffer, int InIndex, int InSize, TSBPublicKeyOperation Operation)
		{
			int Result;
			int Size;
			TElCPParameters FParameters;
			TElCustomCryptoContext Ctx;
			
			switch (Operation)
			{
				case TSBPublicKeyOperation.pkoSign:
				case TSBPublicKeyOperation.pkoVerify:
				case TSBPublicKeyOperation.pkoEncrypt:
				case TSBPublicKeyOperation.pkoDecrypt: 
					throw new EElPublicKeyCryptoError("Unsupported operation");
			}	        
	        
			if (!(KeyMaterial is TElDSAKeyMaterial))
			{
				throw new EElPublicKeyCryptoError("Invalid key material type");
			}
	        
			if (Operation == TSBPublicKeyOperation.pkoSignDetached && !FKeyMaterial.SecretKey)
			{
				throw new EElPublicKeyCryptoError("Bad key material");
			}
	        
			// For detached signing, a fixed bound is computed from the key's Q size: with QBits
			// 160 it is (160 >> 3) * 2 + 16 = 56 bytes. Detached verification starts from 0.
			if (Operation == TSBPublicKeyOperation.pkoSignDetached)
			{
				Result = ((FKeyMaterial as TElDSAKeyMaterial).QBits >> 3) * 2 + 16;
			}
			else
			{
				Result = 0;
			}
	        
			Size = 0;
			FParameters = new TElCPParameters();
			try
			{
				AdjustContextProps(FParameters);
				// A temporary detached signing context is created only to ask for its estimate and
				// is released at once. Any exception from the provider is caught and ignored,
				// which leaves Size at 0.
				try
				{
					Ctx = GetSuitableCryptoProvider(TSBPublicKeyOperation.pkoSignDetached, DSAAlgorithm, FParameters).SignInit(DSAAlgorithm, FKeyMaterial.FKey, true, FParameters);
					try
					{
						Size = (int)Ctx.EstimateOutputSize(InSize);
					}
					finally
					{
						Ctx.CryptoProvider.ReleaseCryptoContext(ref Ctx);
					}
				}
				catch (Exception)
				{
				}
			}
			finally
			{
				object Params = FParameters;
				FreeAndNil(ref Params);
			}
			// Returns the larger of the computed bound and the provider's estimate.
			if (Size > Result)
			{
				Result = Size;
			}
			return Result;
		}

		/// <summary>
		/// These static members delegate to the MetaClass singleton, so callers can check support,
		/// name and description without an instance.
		/// </summary>
		protected internal static new bool IsAlgorithmSupported(int Alg)
		{
			return MetaClass.fInstance.IsAlgorithmSupported(Alg);
		}

		protected internal static new bool IsAlgorithmSupported(byte[] OID)
		{
			return MetaClass.fInstance.IsAlgorithmSupported(OID);
		}

		protected internal static new string GetName()
		{
			return MetaClass.fInstance.GetName();
		}

		protected internal static new string GetDescription()
		{
			return MetaClass.fInstance.GetDescription();
		}

		/// <summary>
		/// Restores binary input and output encodings and treats input as raw data rather than a
		/// hash already computed.
		/// </summary>
		protected internal void Reset()
		{
			FInputIsHash = false;
			FInputEncoding = TSBPublicKeyCryptoEncoding.pkeBinary;
			FOutputEncoding = TSBPublicKeyCryptoEncoding.pkeBinary;
		}

		protected internal override void AdjustContextProps(TElCPParameters Params)
		{
			base.AdjustContextProps(Params);

			
			// Adds the OID of the current hash algorithm, so each context created by the Init
			// methods or by EstimateOutputSize receives it.
			Params.Add(SB_CTXPROP_HASH_ALGORITHM, GetOIDByAlgorithm(HashAlgorithm));
		}

		/// <summary>
		/// Encryption is reported as unsupported and signing as supported.
		/// </summary>
		protected internal override bool GetSupportsEncryption()
		{
			bool Result;
			Result = false;
			return Result;
		}

		protected internal override bool GetSupportsSigning()
		{
			bool Result;
			Result = true;
			return Result;	
		}
		
		/// <summary>
		/// While FBusy is set, the call returns without changing the key. Otherwise any material
		/// other than DSA key material throws.
		/// </summary>
		protected internal override void SetKeyMaterial(TElPublicKeyMaterial Material)
		{
			if ( FBusy )
			{
				return;
			}
			
			if (!(Material is TElDSAKeyMaterial))
			{
				throw new EElPublicKeyCryptoError("Bad key material");
			}			
			FKeyMaterial = Material;
		}

		/// <summary>
		/// These constructors chain to the manager-taking constructors with a null manager.
		/// </summary>
		public TElDSAPublicKeyCrypto(byte[] OID, TElCustomCryptoProvider CryptoProvider = null) : 
			this(OID, null, CryptoProvider)
		{}

		public TElDSAPublicKeyCrypto(int Alg, TElCustomCryptoProvider CryptoProvider = null) : 
			this(Alg, null, CryptoProvider)
		{}

		/// <summary>
		/// After chaining with the plain DSA OID, the hash algorithm is set to SHA-1 regardless of
		/// what the OID lookup produced.
		/// </summary>
		public TElDSAPublicKeyCrypto(TElCustomCryptoProvider CryptoProvider) : 
			this(SB_OID_DSA, CryptoProvider)
		{
			FHashAlg = SB_ALGORITHM_DGST_SHA1;
		}

		/// <summary>
		/// Rejects an OID that MetaClass does not list. It then derives the hash algorithm from the
		/// signature algorithm for that OID and keeps the inherited default when none is known.
		/// </summary>
		public TElDSAPublicKeyCrypto(byte[] OID, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider) : 
			base(Manager, CryptoProvider)
		{
			FOID = OID;
	        
			if (!((GetMetaClass() as TElDSAPublicKeyCrypto.MetaClass).IsAlgorithmSupported(OID)))
			{
				throw new EElPublicKeyCryptoError(String.Format("Unsupported algorithm: {0}", OIDToStr(OID)));
			}
	        
			int Alg = GetAlgorithmByOID(OID);
			int HashAlg = GetHashAlgorithmBySigAlgorithm(Alg);
			if (HashAlg != SB_ALGORITHM_UNKNOWN)
			{
				FHashAlg = HashAlg;
			}
		}

		/// <summary>
		/// For accepted numbers, looks up the OID as a public-key algorithm and, if that is empty,
		/// as a signature algorithm. If FOID is still empty, the number is unsupported and the
		/// constructor throws, but only after the hash algorithm has been set.
		/// </summary>
		public TElDSAPublicKeyCrypto(int Alg, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider) : 
			base(Manager, CryptoProvider)
		{
			FOID = EmptyBuffer();
	        
			if ((GetMetaClass() as TElDSAPublicKeyCrypto.MetaClass).IsAlgorithmSupported(Alg))
			{
				FOID = GetOIDByPKAlgorithm(Alg);
				if ((FOID == null ? 0 : FOID .Length) == 0)
				{
					FOID = GetOIDBySigAlgorithm(Alg);
				}
			}
	        
			int HashAlg = GetHashAlgorithmBySigAlgorithm(Alg);
			if (HashAlg != SB_ALGORITHM_UNKNOWN)
			{
				FHashAlg = HashAlg;
			}
	        
			if (CompareContent(FOID, EmptyBuffer()))
			{
				throw new EElPublicKeyCryptoError(String.Format("Unsupported algorithm: {0}", Alg));
			}
		}

		public TElDSAPublicKeyCrypto(TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider) : 
			this(SB_OID_DSA, Manager, CryptoProvider)
		{
			FHashAlg = SB_ALGORITHM_DGST_SHA1;
		}

		/// <summary>
		/// Uses no manager and no explicit provider, which gives plain DSA with SHA-1 through the
		/// chained constructors.
		/// </summary>
		public TElDSAPublicKeyCrypto() : 
			this((TElCustomCryptoProviderManager)null, null)
		{
		}

		/// <summary>
		/// Releases both buffers before the base class cleanup.
		/// </summary>
		public override void Destroy()
		{
			ReleaseArrays(ref FOID, ref FSpool);
			base.Destroy();
		}

		/// <summary>
		/// Takes only the signature hash algorithm from a DSA identifier. Other identifier types
		/// throw.
		/// </summary>
		public override void LoadParameters(TElAlgorithmIdentifier AlgorithmIdentifier)
		{
			if (AlgorithmIdentifier is TElDSAAlgorithmIdentifier)
			{
				HashAlgorithm = AlgorithmIdentifier.SignatureHashAlgorithm;
			}
			else
			{
				throw new EElPublicKeyCryptoError("Invalid algorithm identifier");
			}
		}

		/// <summary>
		/// Only checks the identifier type. No parameters are written into it.
		/// </summary>
		public override void SaveParameters(TElAlgorithmIdentifier AlgorithmIdentifier)
		{
			if (!(AlgorithmIdentifier is TElDSAAlgorithmIdentifier))
			{
				throw new EElPublicKeyCryptoError("Invalid algorithm identifier");
			}
		}

		/// <summary>
		/// Copies R and S and encodes them into a temporary buffer sized from the caller's SigSize.
		/// The result is copied into Sig at SigIndex only when the reported length fits. SigSize is
		/// always set to the reported length, so a caller whose buffer is too small gets that
		/// length back and Sig is left as it was.
		/// </summary>
		public void EncodeSignature(byte[] R, int RIndex, int RSize, byte[] S, int SIndex, int SSize, ref byte[] Sig, int SigIndex, ref int SigSize)
		{
			byte[] SigBuffer = null;
	        
			byte[] LR, LS;		
			LR = Copy(R, RIndex, RSize);
			LS = Copy(S, SIndex, SSize);
			SetLength(ref SigBuffer, SigSize);
			int LSigSize = SigSize;
			SBDSA.__Global.EncodeSignature(LR, LS, ref SigBuffer, ref LSigSize);
			if (LSigSize <= SigSize)
			{
				Move(SigBuffer, 0, Sig, SigIndex, LSigSize);
			}
			SigSize = LSigSize;
			ReleaseArrays(ref LR, ref LS, ref SigBuffer);
		}

		/// <summary>
		/// Works like EncodeSignature in reverse. R and S are written only if both decoded lengths
		/// fit the caller's RSize and SSize. Both sizes are updated either way, and neither output
		/// is written when either length is too long.
		/// </summary>
		public void DecodeSignature(byte[] Sig, int SigIndex, int SigSize, ref byte[] R, int RIndex, ref int RSize, ref byte[] S, int SIndex, ref int SSize)
		{
			byte[] LR = null, LS = null;
			byte[] LSig = null;
			LSig = Copy(Sig, SigIndex, SigSize);
			SetLength(ref LR, RSize);
			SetLength(ref LS, SSize);
			int LRSize = RSize;
			int LSSize = SSize;	        
			SBDSA.__Global.DecodeSignature(LSig, ref LR, ref LRSize, ref LS, ref LSSize);
			if ((LRSize <= RSize) && (LSSize <= SSize))
			{
				Move(LR, 0, R, RIndex, LRSize);
				Move(LS, 0, S, SIndex, LSSize);
			}
			RSize = LRSize;
			SSize = LSSize;
			ReleaseArrays(ref LSig, ref LR, ref LS);
		}
		
		public override TElPublicKeyCrypto.MetaClass GetMetaClass()
		{
			return TElDSAPublicKeyCrypto.MetaClass.fInstance;
		}
		
		[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
		public class MetaClass : TElPublicKeyCrypto.MetaClass
		{
			internal static readonly TElDSAPublicKeyCrypto.MetaClass fInstance;
			
			static MetaClass()
            {
            	fInstance = new TElDSAPublicKeyCrypto.MetaClass();
            }
			
			public static TElDSAPublicKeyCrypto.MetaClass Instance
			{
				get
				{
					return fInstance;
				}
			}
			
			public override Type ActualType
			{
				get 
				{
					return typeof(TElDSAPublicKeyCrypto);
				}
			}
			
			/// <summary>
			/// Accepts the two certificate algorithm numbers and DSAAlgorithm. Every other number
			/// is unsupported.
			/// </summary>
			protected internal override bool IsAlgorithmSupported(int Alg)
			{
				bool Result;
				int AlgValue = Alg;
				if (AlgValue == DSASHA1CertAlgorithm || AlgValue == DSACertAlgorithm)
				{
					Result = true;
				}
				else
				{
					Result = Alg == DSAAlgorithm;
				}
				return Result;
			}

			/// <summary>
			/// Matches only the plain DSA OID or the DSA-with-SHA1 OID, comparing by content.
			/// </summary>
			protected internal override bool IsAlgorithmSupported(byte[] OID)
			{
				bool Result;
				Result = CompareContent(OID, SB_OID_DSA) || CompareContent(OID, SB_OID_DSA_SHA1);
				return Result;
			}

			protected internal override string GetName()
			{
				string Result;
				Result = "DSA";
				return Result;
			}

			protected internal override string GetDescription()
			{
				string Result;
				Result = "Implements DSA signing functionality";
				return Result;
			}
			
			public override object @new(byte[] OID, TElCustomCryptoProvider CryptoProvider)
			{
				return new TElDSAPublicKeyCrypto(OID, CryptoProvider);
			}

			public override object @new(int Alg, TElCustomCryptoProvider CryptoProvider)
			{
				return new TElDSAPublicKeyCrypto(Alg, CryptoProvider);
			}

			public override object @new(TElCustomCryptoProvider CryptoProvider)
			{
				return new TElDSAPublicKeyCrypto(CryptoProvider);
			}

			public override object @new(byte[] OID, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider)
			{
				return new TElDSAPublicKeyCrypto(OID, Manager, CryptoProvider);
			}

			public override object @new(int Alg, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider)
			{
				return new TElDSAPublicKeyCrypto(Alg, Manager, CryptoProvider);
			}

			public override object @new(TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider)
			{
				return new TElDSAPublicKeyCrypto(Manager, CryptoProvider);
			}

			public override object @new()
			{
				return new TElDSAPublicKeyCrypto();
			}
		}
	}
}

using SBCryptoProv;

namespace SBPublicKeyCrypto
{
	public abstract partial class TElPublicKeyCrypto
	{
		/// <summary>
		/// Refuses a key material that is not of the algorithm's kind, or that lacks the secret
		/// (or public) part the operation needs.
		/// </summary>
		protected internal void CheckKey<TMaterial>(bool Secret) where TMaterial : TElPublicKeyMaterial
		{
			if (!(FKeyMaterial is TMaterial))
				throw new EElPublicKeyCryptoError(__Global.SBadKeyMaterial);
			if (Secret ? !FKeyMaterial.SecretKey : !FKeyMaterial.PublicKey)
				throw new EElPublicKeyCryptoError(Secret ? __Global.SSecretKeyNotFound : __Global.SPublicKeyNotFound);
		}

		/// <summary>
		/// Opens the provider context for Operation with Algorithm and this object's key, on the
		/// provider that suits them; the context's parameters come from AdjustContextProps.
		/// </summary>
		protected internal TElCustomCryptoContext OpenContext(int Algorithm, TSBPublicKeyOperation Operation, bool Detached, byte[] Signature, int Index, int SigSize)
		{
			TElCPParameters FParameters = new TElCPParameters();
			try
			{
				AdjustContextProps(FParameters);
				TElCustomCryptoProvider Prov = GetSuitableCryptoProvider(Operation, Algorithm, FParameters);
				switch (Operation)
				{
					case TSBPublicKeyOperation.pkoEncrypt:
						return Prov.EncryptInit(Algorithm, 0, FKeyMaterial.FKey, FParameters);
					case TSBPublicKeyOperation.pkoDecrypt:
						return Prov.DecryptInit(Algorithm, 0, FKeyMaterial.FKey, FParameters);
					case TSBPublicKeyOperation.pkoSign:
					case TSBPublicKeyOperation.pkoSignDetached:
						return Prov.SignInit(Algorithm, FKeyMaterial.FKey, Detached, FParameters);
					default:
						return Prov.VerifyInit(Algorithm, FKeyMaterial.FKey, Signature, Index, SigSize, FParameters);
				}
			}
			finally
			{
				object Params = FParameters;
				SBUtils.__Global.FreeAndNil(ref Params);
			}
		}

		/// <summary>
		/// One update step of the provider context (FContext) that an algorithm class opened for
		/// Operation: the provider is asked for the output size, then appends its output to Spool.
		/// </summary>
		protected internal void ContextUpdate(TSBPublicKeyOperation Operation, ref byte[] Spool, byte[] Buffer, int Index, int Size)
		{
			byte[] Dummy = null;
			int Rv = 0;
			ProviderUpdate(Operation, Buffer, Index, Size, ref Dummy, 0, ref Rv);
			int I = Spool == null ? 0 : Spool.Length;
			SBUtils.__Global.SetLength(ref Spool, I + Rv);
			ProviderUpdate(Operation, Buffer, Index, Size, ref Spool, I, ref Rv);
			SBUtils.__Global.SetLength(ref Spool, I + Rv);
		}

		/// <summary>
		/// The final step of the context opened for Operation: the provider's last output joins
		/// Spool, the whole spool is written out and, unless the caller still reads the context,
		/// the context is released. For a verification the result is the provider's verdict.
		/// </summary>
		protected internal TSBPublicKeyVerificationResult ContextFinal(TSBPublicKeyOperation Operation, ref byte[] Spool, bool Release = true)
		{
			byte[] Dummy = null;
			int Rv = 0;
			ProviderFinal(Operation, ref Dummy, 0, ref Rv);
			int I = Spool == null ? 0 : Spool.Length;
			SBUtils.__Global.SetLength(ref Spool, I + Rv);
			int ProviderResult = ProviderFinal(Operation, ref Spool, I, ref Rv);
			SBUtils.__Global.SetLength(ref Spool, I + Rv);
			WriteToOutput(Spool, 0, Spool == null ? 0 : Spool.Length);
			if (Release)
				FContext.CryptoProvider.ReleaseCryptoContext(ref FContext);
			switch (ProviderResult)
			{
				case 0:
					return TSBPublicKeyVerificationResult.pkvrSuccess;
				case 1:
					return TSBPublicKeyVerificationResult.pkvrInvalidSignature;
				case 2:
					return TSBPublicKeyVerificationResult.pkvrKeyNotFound;
				default:
					return TSBPublicKeyVerificationResult.pkvrFailure;
			}
		}

		void ProviderUpdate(TSBPublicKeyOperation Operation, byte[] Buffer, int Index, int Size, ref byte[] Output, int OutIndex, ref int Rv)
		{
			TElCustomCryptoProvider Prov = FContext.CryptoProvider;
			if (Operation == TSBPublicKeyOperation.pkoEncrypt)
				Prov.EncryptUpdate(FContext, Buffer, Index, Size, ref Output, OutIndex, ref Rv);
			else if (Operation == TSBPublicKeyOperation.pkoDecrypt)
				Prov.DecryptUpdate(FContext, Buffer, Index, Size, ref Output, OutIndex, ref Rv);
			else if (Operation == TSBPublicKeyOperation.pkoSign)
				Prov.SignUpdate(FContext, Buffer, Index, Size, ref Output, OutIndex, ref Rv);
			else
				Prov.VerifyUpdate(FContext, Buffer, Index, Size, ref Output, OutIndex, ref Rv);
		}

		/// <summary>
		/// The provider's final call for Operation; its result is the verification verdict (0
		/// for the other operations).
		/// </summary>
		int ProviderFinal(TSBPublicKeyOperation Operation, ref byte[] Output, int OutIndex, ref int Rv)
		{
			TElCustomCryptoProvider Prov = FContext.CryptoProvider;
			if (Operation == TSBPublicKeyOperation.pkoEncrypt)
				Prov.EncryptFinal(FContext, ref Output, OutIndex, ref Rv);
			else if (Operation == TSBPublicKeyOperation.pkoDecrypt)
				Prov.DecryptFinal(FContext, ref Output, OutIndex, ref Rv);
			else if (Operation == TSBPublicKeyOperation.pkoSign)
				Prov.SignFinal(FContext, ref Output, OutIndex, ref Rv);
			else
				return Prov.VerifyFinal(FContext, ref Output, OutIndex, ref Rv);
			return 0;
		}
	}
}

using System;
using SBUtils;
using SBCryptoProv;
using static SBUtils.__Global;

namespace SBSymmetricCrypto
{
	/// <summary>
	/// A symmetric cipher (with its mode and padding) run by a crypto provider over the key of a
	/// TElSymmetricKeyMaterial: whole-buffer Encrypt/Decrypt, or Initialize / Update / Finalize
	/// steps.
	/// </summary>
	[SBTypes.PopulateAsyncMethods(true)]
	public class TElSymmetricCrypto : TSBDisposableBase
	{
		protected int FAlgorithm;
		protected byte[] FAlgOID;
		protected TSBSymmetricCryptoMode FMode;
		protected TSBSymmetricCipherPadding FPadding;
		protected TElSymmetricKeyMaterial FKeyMaterial;
		protected TElCustomCryptoContext FContext;
		protected TElCustomCryptoProvider FCryptoProvider;
		protected TElCustomCryptoProviderManager FCryptoProviderManager;
		protected int FKeySize;
		protected int FBlockSize;
		protected TSBProgressEvent FOnProgress;
		protected byte[] FNonce;
		protected byte[] FAssociatedData;
		protected int FPayloadSize;

		public TElSymmetricCrypto(int AlgID, TSBSymmetricCryptoMode Mode = TSBSymmetricCryptoMode.cmDefault, TElCustomCryptoProvider CryptoProvider = null) :
			this(AlgID, Mode, null, CryptoProvider)
		{
		}

		public TElSymmetricCrypto(int AlgID, TSBSymmetricCryptoMode Mode, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider)
		{
			FAlgorithm = AlgID;
			FAlgOID = SBConstants.__Global.GetOIDByAlgorithm(AlgID);
			// A block cipher without a mode runs in the unit's default mode.
			FMode = (Mode == TSBSymmetricCryptoMode.cmDefault && !IsStreamCipher(AlgID)) ? __Global.SYMMETRIC_DEFAULT_MODE : Mode;
			FPadding = TSBSymmetricCipherPadding.cpPKCS5;
			FCryptoProviderManager = Manager;
			FCryptoProvider = CryptoProvider;
			if (!TElSymmetricCryptoFactory.GetLengths(FAlgorithm, Manager, CryptoProvider, ref FKeySize, ref FBlockSize))
				throw new EElSymmetricCryptoError(string.Format(__Global.SUnsupportedAlgorithm, AlgID));
		}

		static bool IsStreamCipher(int AlgID)
		{
			return AlgID == SBConstants.__Global.SB_ALGORITHM_CNT_RC4;
		}

		public override void Destroy()
		{
			if (FContext != null)
				FContext.CryptoProvider.ReleaseCryptoContext(ref FContext);
			base.Destroy();
		}

		TElCustomCryptoProvider GetProvider(int OpType)
		{
			if (FCryptoProvider != null)
				return FCryptoProvider;
			TElCustomCryptoKey Key = FKeyMaterial.FKey;
			if (Key != null && Key.CryptoProvider != null && Key.CryptoProvider.IsOperationSupported(OpType, FAlgorithm, __Global.ConvertSymmetricCryptoMode(FMode), Key, null))
				return Key.CryptoProvider;
			TElCustomCryptoProviderManager Manager = FCryptoProviderManager ?? SBCryptoProvManager.__Global.DefaultCryptoProviderManager();
			TElCustomCryptoProvider Result = Manager.GetSuitableProvider(OpType, FAlgorithm, __Global.ConvertSymmetricCryptoMode(FMode), Key, null);
			if (Result == null)
				throw new EElSymmetricCryptoError(string.Format(__Global.SUnsupportedAlgorithm, FAlgorithm));
			return Result;
		}

		bool IsAEAD
		{
			get { return FMode == TSBSymmetricCryptoMode.cmGCM || FMode == TSBSymmetricCryptoMode.cmCCM; }
		}

		/// <summary>
		/// The context properties the provider's context is made with: GCM and CCM take the
		/// nonce and a tag of one block, CCM also the sizes of associated data and payload.
		/// </summary>
		protected virtual TElCPParameters MakeParams()
		{
			TElCPParameters Params = new TElCPParameters();
			Params.Add(SBCryptoProv.__Global.SB_CTXPROP_PADDING_TYPE,
				FPadding == TSBSymmetricCipherPadding.cpPKCS5 ? BufferTypeOfString("pkcs#5") : EmptyBuffer());
			if (IsAEAD)
			{
				Params.Add(SBCryptoProv.__Global.SB_CTXPROP_AEAD_NONCE, FNonce ?? EmptyBuffer());
				Params.Add(SBCryptoProv.__Global.SB_CTXPROP_AEAD_TAG_SIZE, SBCryptoProvUtils.__Global.GetBufferFromInteger(FBlockSize));
			}
			if (FMode == TSBSymmetricCryptoMode.cmCCM)
			{
				Params.Add(SBCryptoProv.__Global.SB_CTXPROP_CCM_ASSOCIATED_DATA_SIZE, SBCryptoProvUtils.__Global.GetBufferFromInteger(FAssociatedData == null ? 0 : FAssociatedData.Length));
				Params.Add(SBCryptoProv.__Global.SB_CTXPROP_CCM_PAYLOAD_SIZE, SBCryptoProvUtils.__Global.GetBufferFromInteger(FPayloadSize));
			}
			return Params;
		}

		void Init(bool Encrypt)
		{
			if (FKeyMaterial == null)
				throw new EElSymmetricCryptoError(__Global.SKeyMaterialIsNotSet);
			if (FContext != null)
				FContext.CryptoProvider.ReleaseCryptoContext(ref FContext);
			TElCPParameters Params = MakeParams();
			try
			{
				int Mode = __Global.ConvertSymmetricCryptoMode(FMode);
				if (Encrypt)
					FContext = GetProvider(SBCryptoProv.__Global.SB_OPTYPE_ENCRYPT).EncryptInit(FAlgorithm, Mode, FKeyMaterial.FKey, Params);
				else
					FContext = GetProvider(SBCryptoProv.__Global.SB_OPTYPE_DECRYPT).DecryptInit(FAlgorithm, Mode, FKeyMaterial.FKey, Params);
			}
			finally
			{
				object Obj = Params;
				FreeAndNil(ref Obj);
			}
			if (IsAEAD)
			{
				// The context starts with the associated data; setting the property ends it.
				byte[] Out = new byte[1];
				int Size = 1;
				if (FAssociatedData != null && FAssociatedData.Length > 0)
				{
					if (Encrypt)
						EncryptUpdate(FAssociatedData, 0, FAssociatedData.Length, ref Out, 0, ref Size);
					else
						DecryptUpdate(FAssociatedData, 0, FAssociatedData.Length, ref Out, 0, ref Size);
				}
				FContext.SetContextProp(SBCryptoProv.__Global.SB_CTXPROP_AEAD_ASSOCIATED_DATA, SBCryptoProvUtils.__Global.GetBufferFromBool(false));
			}
		}

		public void InitializeEncryption()
		{
			Init(true);
		}

		public void InitializeDecryption()
		{
			Init(false);
		}

		/// <summary>
		/// Encrypts a piece; OutSize is the room at OutIndex on entry and the bytes written on
		/// return.
		/// </summary>
		public void EncryptUpdate(byte[] InBuffer, int InIndex, int InSize, ref byte[] OutBuffer, int OutIndex, ref int OutSize)
		{
			FContext.CryptoProvider.EncryptUpdate(FContext, InBuffer, InIndex, InSize, ref OutBuffer, OutIndex, ref OutSize);
		}

		public void DecryptUpdate(byte[] InBuffer, int InIndex, int InSize, ref byte[] OutBuffer, int OutIndex, ref int OutSize)
		{
			FContext.CryptoProvider.DecryptUpdate(FContext, InBuffer, InIndex, InSize, ref OutBuffer, OutIndex, ref OutSize);
		}

		/// <summary>
		/// Ends the encryption: the padded last block (GCM and CCM: the last bytes and the tag)
		/// goes to OutBuffer and the context is released.
		/// </summary>
		public void FinalizeEncryption(ref byte[] OutBuffer, int OutIndex, ref int OutSize)
		{
			FContext.CryptoProvider.EncryptFinal(FContext, ref OutBuffer, OutIndex, ref OutSize);
			FContext.CryptoProvider.ReleaseCryptoContext(ref FContext);
		}

		public void FinalizeDecryption(ref byte[] OutBuffer, int OutIndex, ref int OutSize)
		{
			FContext.CryptoProvider.DecryptFinal(FContext, ref OutBuffer, OutIndex, ref OutSize);
			FContext.CryptoProvider.ReleaseCryptoContext(ref FContext);
		}

		bool DoProgress(long Total, long Current)
		{
			bool Cancel = false;
			if (FOnProgress != null)
				FOnProgress(this, Total, Current, ref Cancel);
			return !Cancel;
		}

		/// <summary>
		/// Runs a whole operation in pieces of the unit's block size, telling OnProgress after
		/// each. Output is collected and copied to OutBuffer; with too small an OutSize only the
		/// size needed is reported.
		/// </summary>
		void Run(bool Encrypt, byte[] InBuffer, int InIndex, int InSize, ref byte[] OutBuffer, int OutIndex, ref int OutSize)
		{
			int Needed = InSize + (Encrypt && (FPadding == TSBSymmetricCipherPadding.cpPKCS5 || IsAEAD) && FBlockSize > 1 ? FBlockSize : 0);
			// CCM is told the payload size before it starts: the input, less the tag on decryption.
			FPayloadSize = Encrypt ? InSize : InSize - FBlockSize;
			if (OutSize < Needed)
			{
				OutSize = Needed;
				return;
			}
			byte[] Output = new byte[Needed + Math.Max(FBlockSize, 1)];
			int Done = 0;
			int Written = 0;
			Init(Encrypt);
			DoProgress(InSize, 0);
			while (Done < InSize)
			{
				int Chunk = Math.Min(__Global.SYMMETRIC_BLOCK_SIZE, InSize - Done);
				int Size = Output.Length - Written;
				if (Encrypt)
					EncryptUpdate(InBuffer, InIndex + Done, Chunk, ref Output, Written, ref Size);
				else
					DecryptUpdate(InBuffer, InIndex + Done, Chunk, ref Output, Written, ref Size);
				Done += Chunk;
				Written += Size;
				if (!DoProgress(InSize, Done))
				{
					FContext.CryptoProvider.ReleaseCryptoContext(ref FContext);
					throw new EElSymmetricCryptoError("Operation cancelled");
				}
			}
			int Last = Output.Length - Written;
			if (Encrypt)
				FinalizeEncryption(ref Output, Written, ref Last);
			else
				FinalizeDecryption(ref Output, Written, ref Last);
			Written += Last;
			Move(Output, 0, OutBuffer, OutIndex, Written);
			OutSize = Written;
		}

		public void Encrypt(byte[] InBuffer, int InIndex, int InSize, ref byte[] OutBuffer, int OutIndex, ref int OutSize)
		{
			Run(true, InBuffer, InIndex, InSize, ref OutBuffer, OutIndex, ref OutSize);
		}

		public void Decrypt(byte[] InBuffer, int InIndex, int InSize, ref byte[] OutBuffer, int OutIndex, ref int OutSize)
		{
			Run(false, InBuffer, InIndex, InSize, ref OutBuffer, OutIndex, ref OutSize);
		}

		public TElSymmetricKeyMaterial KeyMaterial
		{
			get { return FKeyMaterial; }
			set { FKeyMaterial = value; }
		}

		/// <summary>
		/// The GCM or CCM nonce; the key material's IV stays empty in these modes.
		/// </summary>
		public byte[] Nonce
		{
			get { return FNonce; }
			set { FNonce = value; }
		}

		/// <summary>
		/// Data the GCM or CCM tag covers but that is not encrypted.
		/// </summary>
		public byte[] AssociatedData
		{
			get { return FAssociatedData; }
			set { FAssociatedData = value; }
		}

		public TSBSymmetricCipherPadding Padding
		{
			get { return FPadding; }
			set { FPadding = value; }
		}

		public int KeySize
		{
			get { return FKeySize; }
		}

		public int BlockSize
		{
			get { return FBlockSize; }
		}

		public event TSBProgressEvent OnProgress
		{
			add { FOnProgress = (TSBProgressEvent)Delegate.Combine(FOnProgress, value); }
			remove { FOnProgress = (TSBProgressEvent)Delegate.Remove(FOnProgress, value); }
		}
	}

	public class TElRC2SymmetricCrypto : TElSymmetricCrypto
	{
		public TElRC2SymmetricCrypto(TSBSymmetricCryptoMode Mode = TSBSymmetricCryptoMode.cmDefault, TElCustomCryptoProvider CryptoProvider = null) :
			base(SBConstants.__Global.SB_ALGORITHM_CNT_RC2, Mode, CryptoProvider)
		{
		}
	}

	public class TEl3DESSymmetricCrypto : TElSymmetricCrypto
	{
		public TEl3DESSymmetricCrypto(TSBSymmetricCryptoMode Mode = TSBSymmetricCryptoMode.cmDefault, TElCustomCryptoProvider CryptoProvider = null) :
			base(SBConstants.__Global.SB_ALGORITHM_CNT_3DES, Mode, CryptoProvider)
		{
		}
	}

	public class TElRC4SymmetricCrypto : TElSymmetricCrypto
	{
		public TElRC4SymmetricCrypto(TSBSymmetricCryptoMode Mode = TSBSymmetricCryptoMode.cmDefault, TElCustomCryptoProvider CryptoProvider = null) :
			base(SBConstants.__Global.SB_ALGORITHM_CNT_RC4, Mode, CryptoProvider)
		{
		}
	}

	public class TElGOST28147SymmetricCrypto : TElSymmetricCrypto
	{
		public TElGOST28147SymmetricCrypto(TSBSymmetricCryptoMode Mode = TSBSymmetricCryptoMode.cmDefault, TElCustomCryptoProvider CryptoProvider = null) :
			base(SBConstants.__Global.SB_ALGORITHM_CNT_GOST_28147_1989, Mode, CryptoProvider)
		{
		}

		/// <summary>
		/// The OID of the S-box parameter set; none leaves the cipher's own.
		/// </summary>
		public byte[] ParamSet { get; set; }

		/// <summary>
		/// CryptoPro key meshing (RFC 4357) after every 1024 bytes.
		/// </summary>
		public bool UseKeyMeshing { get; set; }

		protected override TElCPParameters MakeParams()
		{
			TElCPParameters Params = base.MakeParams();
			if (ParamSet != null && ParamSet.Length > 0)
				Params.Add(SBCryptoProv.__Global.SB_CTXPROP_GOST28147_1989_PARAMSET, ParamSet);
			Params.Add(SBCryptoProv.__Global.SB_CTXPROP_GOST28147_1989_USE_KEY_MESHING, SBCryptoProvUtils.__Global.GetBufferFromBool(UseKeyMeshing));
			return Params;
		}
	}

	/// <summary>
	/// Creates the symmetric crypto object of an algorithm, and tells its key and block sizes.
	/// </summary>
	public class TElSymmetricCryptoFactory : TSBDisposableBase
	{
		protected TElCustomCryptoProvider FCryptoProvider;
		protected TElCustomCryptoProviderManager FCryptoProviderManager;

		public TElSymmetricCryptoFactory()
		{
		}

		/// <summary>
		/// Key and block sizes in bytes as the provider (or the manager's providers) give them;
		/// false when no provider knows the algorithm.
		/// </summary>
		internal static bool GetLengths(int Algorithm, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider Provider, ref int KeyLen, ref int BlockLen)
		{
			if (!SBConstants.__Global.IsSymmetricKeyAlgorithm(Algorithm))
				return false;
			byte[] Key;
			byte[] Block;
			if (Provider != null)
			{
				Key = Provider.GetAlgorithmProperty(Algorithm, 0, SBCryptoProv.__Global.SB_ALGPROP_DEFAULT_KEY_SIZE);
				Block = Provider.GetAlgorithmProperty(Algorithm, 0, SBCryptoProv.__Global.SB_ALGPROP_BLOCK_SIZE);
			}
			else
			{
				if (Manager == null)
					Manager = SBCryptoProvManager.__Global.DefaultCryptoProviderManager();
				Key = Manager.GetAlgorithmProperty(Algorithm, 0, SBCryptoProv.__Global.SB_ALGPROP_DEFAULT_KEY_SIZE);
				Block = Manager.GetAlgorithmProperty(Algorithm, 0, SBCryptoProv.__Global.SB_ALGPROP_BLOCK_SIZE);
			}
			if ((Key == null ? 0 : Key.Length) == 0)
				return false;
			KeyLen = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(Key, 0);
			BlockLen = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(Block, 0);
			return true;
		}

		public bool GetDefaultKeyAndBlockLengths(int Algorithm, ref int KeyLen, ref int BlockLen)
		{
			return GetLengths(Algorithm, FCryptoProviderManager, FCryptoProvider, ref KeyLen, ref BlockLen);
		}

		/// <summary>
		/// The crypto object, or null for an algorithm no provider supports.
		/// </summary>
		public TElSymmetricCrypto CreateInstance(int Algorithm, TSBSymmetricCryptoMode Mode = TSBSymmetricCryptoMode.cmDefault)
		{
			int KeyLen = 0;
			int BlockLen = 0;
			if (!GetDefaultKeyAndBlockLengths(Algorithm, ref KeyLen, ref BlockLen))
				return null;
			return new TElSymmetricCrypto(Algorithm, Mode, FCryptoProviderManager, FCryptoProvider);
		}

		public TElSymmetricCrypto CreateInstance(byte[] OID, TSBSymmetricCryptoMode Mode = TSBSymmetricCryptoMode.cmDefault)
		{
			return CreateInstance(SBConstants.__Global.GetAlgorithmByOID(OID, false), Mode);
		}

		public TElCustomCryptoProviderManager CryptoProviderManager
		{
			get { return FCryptoProviderManager; }
			set { FCryptoProviderManager = value; }
		}
	}

	public class EElSymmetricCryptoError : ESecureBlackboxError
	{
		public EElSymmetricCryptoError(string Message) : base(Message)
		{
		}
	}
}

/*
 * Covers two areas: shared time-stamp protocol (TSP) definitions and a symmetric key wrapper. In
 * the TSP part, error codes are built from a facility base plus an optional protocol flag.
 * TElTSPInfo holds the fields of a time-stamp reply and starts with a random nonce.
 * TElTSPClass.ValidateImprint parses a DER message imprint and checks both its hash algorithm and
 * its digest. In the symmetric part, mode and padding enums are mapped to and from integer codes,
 * and TElSymmetricKeyMaterial keeps a provider-created key whose value and IV can be generated,
 * derived from a password, loaded or saved.
 */
using System;

/*  TSPCommon unit declaration   */
namespace SBTSPCommon
{
	using SBUtils;
	using SBConstants;
	using SBRandom;
	using SBX509Ext;
	using SBASN1Tree;

	[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
	public class __Global
	{
		/// <summary>
		/// Protocol errors add this flag to the facility base, so SB_TSP_ERROR_ABORTED is 0x14000 +
		/// 0x800 + 1 = 0x14801, while the unflagged codes below start at 0x14001; the two groups
		/// never overlap.
		/// </summary>
		public const int ERROR_FACILITY_TSP = 0x14000;
		public const int ERROR_TSP_PROTOCOL_ERROR_FLAG = 0x800;
		public static readonly TBufferTypeConst SB_TSP_OID_AUTHENTICODE_TIMESTAMP = (TBufferTypeConst)"";
		public static readonly TBufferTypeConst SB_TSP_OID_PKCS7_DATA = (TBufferTypeConst)"";
		public const int SB_TSP_ERROR_ABORTED = ERROR_FACILITY_TSP + ERROR_TSP_PROTOCOL_ERROR_FLAG + 1;
		public const int SB_TSP_ERROR_NO_REPLY = ERROR_FACILITY_TSP + ERROR_TSP_PROTOCOL_ERROR_FLAG + 2;
		public const int SB_TSP_ERROR_NO_PARAMETERS = ERROR_FACILITY_TSP + ERROR_TSP_PROTOCOL_ERROR_FLAG + 3;
		public const int SB_TSP_ERROR_NO_CERTIFICATES = ERROR_FACILITY_TSP + ERROR_TSP_PROTOCOL_ERROR_FLAG + 4;
		public const int SB_TSP_ERROR_WRONG_DATA = ERROR_FACILITY_TSP + ERROR_TSP_PROTOCOL_ERROR_FLAG + 5;
		public const int SB_TSP_ERROR_WRONG_IMPRINT = ERROR_FACILITY_TSP + ERROR_TSP_PROTOCOL_ERROR_FLAG + 6;
		public const int SB_TSP_ERROR_WRONG_NONCE = ERROR_FACILITY_TSP + ERROR_TSP_PROTOCOL_ERROR_FLAG + 7;
		public const int SB_TSP_ERROR_UNEXPECTED_CERTIFICATES = ERROR_FACILITY_TSP + ERROR_TSP_PROTOCOL_ERROR_FLAG + 8;

		public const int SB_TSP_ERROR_UNRECOGNIZED_FORMAT = ERROR_FACILITY_TSP + 1;
		public const int SB_TSP_ERROR_DATA_TOO_LONG = ERROR_FACILITY_TSP + 2;
		public const int SB_TSP_ERROR_UNSUPPORTED_REPLY = ERROR_FACILITY_TSP + 3;
		public const int SB_TSP_ERROR_GENERAL_ERROR = ERROR_FACILITY_TSP + 4;
		public const int SB_TSP_ERROR_REQUEST_REJECTED = ERROR_FACILITY_TSP + 5;

		/// <summary>
		/// These values are sparse (0, 2, 5, 14..17, 25), so code must match them one by one rather
		/// than treat them as a contiguous index range.
		/// </summary>
		public const short tfiBadAlg = 0;
		public const short tfiBadRequest = 2;
		public const short tfiBadDataFormat = 5;
		public const short tfiTimeNotAvailable = 14;
		public const short tfiUnacceptedPolicy = 15;
		public const short tfiUnacceptedExtension = 16;
		public const short tfiAddInfoNotAvailable = 17;
		public const short tfiSystemFailure = 25;

		internal const string SInvalidObjectType = "Invalid object type";
	};

	[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
	public class Unit : __Global
	{
	}

	/// <summary>
	/// Holds the fields of one time-stamp reply, with the accuracy and TSA name parts flagged by
	/// separate Set booleans because both are optional.
	/// </summary>
	[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
	public class TElTSPInfo : TSBDisposableBase
	{
		/// <summary>
		/// The setter goes through SetSerialNumber, which stores the result of CloneArray rather
		/// than the caller's reference; the getter hands out the field itself.
		/// </summary>
		public byte[] SerialNumber
		{
			get
			{
				return FSerialNumber;
			}
			set
			{
				this.SetSerialNumber(value);
			}
		}
		public virtual byte[] Nonce
		{
			get
			{
				return FNonce;
			}
			set
			{
				SetNonce(value);
			}
		}
		public virtual System.DateTime Time
		{
			get
			{
				return FTime;
			}
			set
			{
				FTime = value;
			}
		}
		public virtual int AccuracySec
		{
			get
			{
				return FAccuracySec;
			}
			set
			{
				FAccuracySec = value;
			}
		}
		public virtual int AccuracyMilli
		{
			get
			{
				return FAccuracyMilli;
			}
			set
			{
				FAccuracyMilli = value;
			}
		}
		public virtual int AccuracyMicro
		{
			get
			{
				return FAccuracyMicro;
			}
			set
			{
				FAccuracyMicro = value;
			}
		}
		/// <summary>
		/// Accuracy values are kept even when this flag is false, so readers should check it before
		/// trusting the three accuracy parts.
		/// </summary>
		public virtual bool AccuracySet
		{
			get
			{
				return FAccuracySet;
			}
			set
			{
				FAccuracySet = value;
			}
		}
		/// <summary>
		/// The getter exposes the owned name object; callers change it in place, and TSANameSet
		/// records whether it is meaningful.
		/// </summary>
		public virtual TElGeneralName TSAName
		{
			get
			{
				return FTSAName;
			}
		}
		public virtual bool TSANameSet
		{
			get
			{
				return FTSANameSet;
			}
			set
			{
				FTSANameSet = value;
			}
		}
		protected internal byte[] FNonce;
		protected internal byte[] FSerialNumber;
		protected internal System.DateTime FTime;
		protected internal bool FAccuracySet;
		protected internal int FAccuracySec;
		protected internal int FAccuracyMilli;
		protected internal int FAccuracyMicro;
		protected internal TElGeneralName FTSAName;
		protected internal bool FTSANameSet;
		protected internal virtual void SetNonce(byte[] Nonce)
		{
			FNonce = SBUtils.__Global.CloneBuffer(Nonce);
		}
		protected internal void SetSerialNumber(byte[] SN)
		{
			FSerialNumber = SBUtils.__Global.CloneArray(SN);
		}
		/// <summary>
		/// Every new instance starts with a fresh 8-byte random nonce, so two requests built
		/// without setting Nonce still differ.
		/// </summary>
		public TElTSPInfo() : base()
		{
			FTSAName = new TElGeneralName();
			SBUtils.__Global.SetLength(ref FNonce, 8);
			SBRandom.__Global.SBRndGenerate(FNonce, 0, (FNonce != null ? FNonce.Length : 0));
			// Forces the first byte into 1..127: 0x80 becomes (0x80|1)&0x7F = 0x01 and 0x00
			// becomes 0x01, so read as a big-endian signed integer the nonce is positive and has
			// no leading zero byte.
			FNonce[0] = (byte)((FNonce[0] | 1) & 0x7F);
		}
		public override void Destroy()
		{
			// FreeAndNil takes an Object by ref, so the field is passed through a temporary and
			// written back, leaving FTSAName null afterwards.
			Object o1 = FTSAName;
			SBUtils.__Global.FreeAndNil(ref o1);
			FTSAName = (TElGeneralName)o1;
			SBUtils.__Global.ReleaseArrays(ref FNonce, ref FSerialNumber);
			base.Destroy();
		}
		/// <summary>
		/// Copies every field. The TSA name is copied into the existing owned object rather than
		/// replaced, so Destroy still frees the instance this object created.
		/// </summary>
		public virtual void Assign(TElTSPInfo Source)
		{
			// Source is already typed TElTSPInfo, so this test only fails for null, which then
			// raises EConvertError instead of a NullReferenceException.
			if (!(Source is TElTSPInfo))
			{
				throw new EConvertError("Invalid object type");
			}
			FNonce = SBUtils.__Global.CloneBuffer(((TElTSPInfo)Source).FNonce);
			FSerialNumber = SBUtils.__Global.CloneArray(((TElTSPInfo)Source).FSerialNumber);
			FTime = ((TElTSPInfo)Source).FTime;
			FAccuracySet = ((TElTSPInfo)Source).FAccuracySet;
			FAccuracySec = ((TElTSPInfo)Source).FAccuracySec;
			FAccuracyMilli = ((TElTSPInfo)Source).FAccuracyMilli;
			FAccuracyMicro = ((TElTSPInfo)Source).FAccuracyMicro;
			FTSAName.Assign(Source.FTSAName);
			FTSANameSet = ((TElTSPInfo)Source).FTSANameSet;
		}
		/// <summary>
		/// Clears every field, including the nonce, unlike the constructor, which fills it with
		/// random bytes; callers that need a nonce after Reset must set one again. The name object
		/// is kept and only its type is set to unknown.
		/// </summary>
		public virtual void Reset()
		{
			FNonce = SBUtils.__Global.EmptyBuffer();
			FSerialNumber = SBUtils.__Global.EmptyArray();
			FTime = SBUtils.__Global.DateTimeFromOADate(0);
			FAccuracySet = false;
			FAccuracySec = 0;
			FAccuracyMilli = 0;
			FAccuracyMicro = 0;
			FTSAName.NameType = TSBGeneralName.gnUnknown;
			FTSANameSet = false;
		}
		public virtual MetaClass GetMetaClass()
		{
			return MetaClass.fInstance;
		}
		[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
		public class MetaClass
		{
			internal static readonly MetaClass fInstance;
			public static MetaClass Instance
			{
				get
				{
					return fInstance;
				}
			}

			public virtual Type ActualType
			{
				get
				{
					return typeof(TElTSPInfo);
				}
			}

			static MetaClass()
			{
				fInstance = new MetaClass();
			}

			public virtual object @new()
			{
				return new TElTSPInfo();
			}
		}
	};

	[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
	public class TElTSPClass : SBUtils.TSBControlBase
	{
		public TElTSPClass(TSBComponentBase Owner)
		{
		}
		public TElTSPClass() : this((TSBComponentBase)null)
		{
		}
		public override void Destroy()
		{
			base.Destroy();
		}
		/// <summary>
		/// Returns true only if Imprint decodes to exactly one constructed element holding at least
		/// two fields. The first field must be a constructed algorithm identifier with one or two
		/// fields whose first is an OID equal to the OID for Algorithm; the second must be an OCTET
		/// STRING equal in length and bytes to HashedData. Every failed check returns false.
		/// </summary>
		public bool ValidateImprint(int Algorithm, byte[] HashedData, byte[] Imprint)
		{
			bool result = false;

			TElASN1ConstrainedTag tag = new TElASN1ConstrainedTag();
			try
			{
				// A decoding exception is treated like a failed load and gives false rather than
				// reaching the caller.
				try
				{
					if (!tag.LoadFromBuffer(Imprint))
						return result;
				}
				catch (Exception)
				{
					return result;
				}

				if (tag.Count != 1)
					return result;

				TElASN1ConstrainedTag subtag = tag.GetField(0) as TElASN1ConstrainedTag;
				if (subtag == null || !subtag.IsConstrained)
					return result;

				if (subtag.Count < 2)
					return result;

				TElASN1ConstrainedTag algoTag = subtag.GetField(0) as TElASN1ConstrainedTag;
				if (algoTag == null || !algoTag.IsConstrained)
					return result;

				// One field means an OID with no parameters, two means OID plus parameters; any
				// other count is rejected.
				if (algoTag.Count != 1 && algoTag.Count != 2)
					return result;

				TElASN1SimpleTag simpleTag = algoTag.GetField(0) as TElASN1SimpleTag;
				if (simpleTag == null || simpleTag.TagId != (int)SBASN1Tree.__Global.SB_ASN1_OBJECT)
					return result;

				// An Algorithm with no known OID (null or empty) fails here, so unknown hash
				// identifiers never validate.
				var foid = SBConstants.__Global.GetOIDByHashAlgorithm(Algorithm);
				if ((foid == null || foid.Length == 0) || !SBUtils.__Global.CompareMem(simpleTag.Content, foid))
					return result; // different algorithms used

				// The digest is the second field of the outer sequence, after the algorithm
				// identifier; fields past the second are not examined.
				simpleTag = subtag.GetField(1) as TElASN1SimpleTag;
				if (simpleTag == null || simpleTag.TagId != (int)SBASN1Tree.__Global.SB_ASN1_OCTETSTRING)
					return result; // can't extract hash

				// comparing hashes
				if (((simpleTag.Content != null ? simpleTag.Content.Length : 0) != (HashedData != null ? HashedData.Length : 0)) || !SBUtils.__Global.CompareMem(HashedData, simpleTag.Content))
					return result;
			}
			finally
			{
				// Runs on every return path, including the early false returns, so the parsed tree
				// is always freed.
				Object o1 = tag;
				SBUtils.__Global.FreeAndNil(ref o1);
				tag = (TElASN1ConstrainedTag)o1;
			}

			result = true;

			return result;

		}
	};
}

/*  SymmetricCrypto  */
namespace SBSymmetricCrypto
{
	using SBUtils;
	using SBCustomCrypto;
	using SBCryptoProv;
	using SBCryptoProvManager;
	using SBPKCS5;
	using SBStrUtils;
	using System.IO;
	using SBRandom;

	[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
	public class __Global
	{
		internal const int SYMMETRIC_BLOCK_SIZE = 0x4000;
		internal const TSBSymmetricCryptoMode SYMMETRIC_DEFAULT_MODE = TSBSymmetricCryptoMode.cmCBC;
		internal const string SOutputBufferTooSmall = "Output buffer too small";
		internal const string SUnsupportedAlgorithm = "Unsupported algorithm {0}";
		internal const string SCryptoProviderError = "Crypto provider error {0}";
		internal const string SUseAnotherConstructor = "This constructor is pure virtual, please use another one";
		internal const string SCryptoAlreadyInitialized = "Symmetric crypto is already initialized";
		internal const string SInternalException = "Internal exception";
		internal const string SInvalidKeyFormat = "Invalid key format";
		internal const string SKeyMaterialIsNotSet = "Key material is not set";

		/// <summary>
		/// Codes are not in enum order: CFB8 maps to 3 and CTR to 4, and 5 is never produced. Any
		/// unlisted mode, including cmDefault, becomes 0.
		/// </summary>
		internal static int ConvertSymmetricCryptoMode(TSBSymmetricCryptoMode Value)
		{
			switch (Value)
			{
				case TSBSymmetricCryptoMode.cmECB:
					return 1;
				case TSBSymmetricCryptoMode.cmCBC:
					return 2;
				case TSBSymmetricCryptoMode.cmCTR:
					return 4;
				case TSBSymmetricCryptoMode.cmCFB8:
					return 3;
				case TSBSymmetricCryptoMode.cmCCM:
					return 6;
				case TSBSymmetricCryptoMode.cmGCM:
					return 7;
				default:
					return 0;
			}
		}


		/// <summary>
		/// Inverse of the mapping above, so for example cmCFB8 gives 3 and comes back as cmCFB8. 0,
		/// 5 and any unknown code all come back as cmDefault.
		/// </summary>
		internal static TSBSymmetricCryptoMode ConvertSymmetricCryptoMode(int Value)
		{
			switch (Value)
			{
				case 1:
					return TSBSymmetricCryptoMode.cmECB;
				case 2:
					return TSBSymmetricCryptoMode.cmCBC;
				case 4:
					return TSBSymmetricCryptoMode.cmCTR;
				case 3:
					return TSBSymmetricCryptoMode.cmCFB8;
				case 6:
					return TSBSymmetricCryptoMode.cmCCM;
				case 7:
					return TSBSymmetricCryptoMode.cmGCM;
				default:
					return TSBSymmetricCryptoMode.cmDefault;
			}
		}


		/// <summary>
		/// Only PKCS5 has a nonzero code. Every other padding maps to 0, which converts back to
		/// cpNone, so it does not round-trip unless it is cpNone.
		/// </summary>
		internal static int ConvertSymmetricCipherPadding(TSBSymmetricCipherPadding Padding)
		{
			switch (Padding)
			{
				case TSBSymmetricCipherPadding.cpPKCS5:
					return 1;
				default:
					return 0;
			}
		}


		internal static TSBSymmetricCipherPadding ConvertSymmetricCipherPadding(int Padding)
		{
			switch (Padding)
			{
				case 1:
					return TSBSymmetricCipherPadding.cpPKCS5;
				default:
					return TSBSymmetricCipherPadding.cpNone;
			}
		}

	};

	[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
	public class Unit : __Global
	{
	};

	[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
	[SBTypes.PopulateAsyncMethods(true)]
	public class TElSymmetricKeyMaterial : TElKeyMaterial
	{
		internal TElCustomCryptoProvider FProvider;
		internal TElCustomCryptoProviderManager FProviderManager;
		internal void SetKey(byte[] Value)
		{
			FKey.Value = Value;
		}

		internal void SetIV(byte[] Value)
		{
			FKey.IV = Value;
		}

		internal byte[] GetKey()
		{
			byte[] result = null;
			result = FKey.Value;
			return result;
		}

		internal byte[] GetIV()
		{
			byte[] result = null;
			result = FKey.IV;
			return result;
		}

		protected void Reset()
		{

		}

		protected override int GetBits()
		{
			int result = 0;
			result = FKey.Bits;
			return result;
		}

		protected override int GetAlgorithm()
		{
			int result = 0;
			result = FKey.Algorithm;
			return result;
		}

		/// <summary>
		/// Reports valid unconditionally, whether or not a key value has been set or generated.
		/// </summary>
		protected override bool GetValid()
		{
			bool result = false;
			result = true;
			return result;
		}

		protected void SetAlgorithm(int Value)
		{
			FKey.ChangeAlgorithm(Value);
		}

		/// <summary>
		/// With no provider, the default manager is asked for one that supports the same algorithm
		/// id that is then passed to CreateKey, so the key always comes from a provider that
		/// claimed support for it.
		/// </summary>
		public TElSymmetricKeyMaterial(TElCustomCryptoProvider Prov = null)
		{
			if (Prov == null)
				Prov = SBCryptoProvManager.__Global.DefaultCryptoProviderManager().GetSuitableProvider(28706, 0);
			FKey = Prov.CreateKey(28706, 0, null);
			FProvider = Prov;
		}

		/// <summary>
		/// The provider defaults to the key's own provider; if both Key and Prov are null, reading
		/// Key.CryptoProvider throws NullReferenceException.
		/// </summary>
		public TElSymmetricKeyMaterial(TElCustomCryptoKey Key, TElCustomCryptoProvider Prov = null)
		{
			if (Prov == null)
				Prov = Key.CryptoProvider;
			FKey = Key;
			FProvider = Prov;
		}

		/// <summary>
		/// Manager is only consulted when Prov is null. FProviderManager stores whatever Manager
		/// ends up as: the default manager if both were null, but null if only Prov was given.
		/// </summary>
		public TElSymmetricKeyMaterial(TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider Prov)
		{
			if (Prov == null)
			{
				if (Manager == null)
					Manager = SBCryptoProvManager.__Global.DefaultCryptoProviderManager();
				Prov = Manager.GetSuitableProvider(28706, 0);
			}
			FKey = Prov.CreateKey(28706, 0, null);
			FProvider = Prov;
			FProviderManager = Manager;
		}

		public TElSymmetricKeyMaterial(TElCustomCryptoKey Key, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider Prov)
		{
			if (Prov == null)
				Prov = Key.CryptoProvider;
			FKey = Key;
			FProvider = Prov;
			FProviderManager = Manager;
		}

		/// <summary>
		/// The key is released through its own CryptoProvider, not FProvider, so a key passed in
		/// with a different Prov still goes back to the provider that owns it.
		/// </summary>
		public override void Destroy()
		{
			Reset();
			if (FKey != null)
				FKey.CryptoProvider.ReleaseKey(ref FKey);
			FProvider = null;
			FProviderManager = null;
			base.Destroy();
		}

		/// <summary>
		/// The finalizer only calls Reset and swallows its exceptions; it does not release the key,
		/// so Destroy must be called for that.
		/// </summary>
		~TElSymmetricKeyMaterial()
		{
			try
			{
				Reset();
			}
			catch (Exception)
			{ /* ignore all exceptions to avoid destructor exceptions */ }
		}

		public override void Generate(int Bits)
		{
			FKey.Generate((int)Bits, null, null, null);
		}

		/// <summary>
		/// Bits must be a multiple of 8: 128 gives 16 random bytes, 0 gives an empty IV, and 100
		/// throws. The bytes are stored through the IV property into FKey.IV.
		/// </summary>
		public virtual void GenerateIV(int Bits)
		{
			byte[] Buffer = { };
			if ((Bits % 8) != 0)
				throw new EElSymmetricCryptoError("Invalid input block size");
			SBUtils.__Global.SetLength(ref Buffer, (int)(Bits >> 3));
			SBRandom.__Global.SBRndGenerate(Buffer, 0, (int)(Bits >> 3));
			IV = Buffer;
		}

		/// <summary>
		/// Uses an empty salt string, which the next overload converts to a UTF-8 byte array.
		/// </summary>
		public void DeriveKey(int Bits, string Password)
		{
			DeriveKey(Bits, Password, "");
		}

		public void DeriveKey(int Bits, string Password, string Salt)
		{
			// The PBE object is freed in finally, so it is released even when derivation throws;
			// the key is replaced only if DeriveKey returns.
			TElPKCS5PBE pkcs5 = new TElPKCS5PBE(28677, 28932, true);
			try
			{
				pkcs5.Salt = (byte[])SBStrUtils.__Global.StrToUTF8(Salt);
				byte[] key = pkcs5.DeriveKey(Password, (int)Bits);
				SetKey(key);
			}
			finally
			{
				Object o1 = pkcs5;
				SBUtils.__Global.FreeAndNil(ref o1);
				pkcs5 = (TElPKCS5PBE)o1;
			}
		}

		public void DeriveKey(int Bits, string Password, byte[] Salt)
		{
			TElPKCS5PBE pkcs5 = new TElPKCS5PBE(28677, 28932, true);
			try
			{
				pkcs5.Salt = Salt;
				byte[] key = pkcs5.DeriveKey(Password, (int)Bits);
				SetKey(key);
			}
			finally
			{
				Object o1 = pkcs5;
				SBUtils.__Global.FreeAndNil(ref o1);
				pkcs5 = (TElPKCS5PBE)o1;
			}
		}

		/// <summary>
		/// Only this overload sets IterationCount; the others keep the PBE object's own default.
		/// </summary>
		public void DeriveKey(int Bits, string Password, byte[] Salt, int Iterations)
		{
			TElPKCS5PBE pkcs5 = new TElPKCS5PBE(28677, 28932, true);
			try
			{
				pkcs5.Salt = Salt;
				pkcs5.IterationCount = Iterations;
				byte[] key = pkcs5.DeriveKey(Password, (int)Bits);
				SetKey(key);
			}
			finally
			{
				Object o1 = pkcs5;
				SBUtils.__Global.FreeAndNil(ref o1);
				pkcs5 = (TElPKCS5PBE)o1;
			}
		}

		/// <summary>
		/// Size is taken by ref to match Save, but here its value is only read and passed on.
		/// </summary>
		public virtual void Load(byte[] Buffer, int Index, ref int Size)
		{
			FKey.ImportSecret(Buffer, Index, Size, null);
		}

		public virtual void Save(ref byte[] Buffer, int Index, ref int Size)
		{
			FKey.ExportSecret(ref Buffer, Index, ref Size, null);
		}

		/// <summary>
		/// Calls Save twice: first with an empty buffer and zero size, then with the buffer resized
		/// to whatever tmpSize holds after the first call. Only tmpSize bytes, as left by the
		/// second call, go to the stream, and the temporary buffer is then released.
		/// </summary>
		public override void Save(Stream Stream)
		{
			byte[] tmpBuff = { };
			int tmpSize = 0;
			Save(ref tmpBuff, 0, ref tmpSize);
			SBUtils.__Global.SetLength(ref tmpBuff, tmpSize);
			Save(ref tmpBuff, 0, ref tmpSize);
			Stream.Write(tmpBuff, 0, tmpSize);
			SBUtils.__Global.ReleaseArray(ref tmpBuff);
		}

		public override void Persistentiate()
		{
			FKey.Persistentiate();
		}

		public byte[] Key
		{
			get
			{
				byte[] result = null;
				result = this.GetKey();
				return result;
			}
			set
			{
				this.SetKey(value);
			}
		}

		public byte[] IV
		{
			get
			{
				byte[] result = null;
				result = this.GetIV();
				return result;
			}
			set
			{
				this.SetIV(value);
			}
		}

		public int Algorithm
		{
			get
			{
				int result = 0;
				result = GetAlgorithm();
				return result;
			}
			set
			{
				this.SetAlgorithm(value);
			}
		}

		public virtual TElSymmetricKeyMaterial.MetaClass GetMetaClass()
		{
			return MetaClass.fInstance;
		}

		[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
		public class MetaClass
		{
			internal static readonly MetaClass fInstance;
			public static MetaClass Instance
			{
				get
				{
					return fInstance;
				}
			}

			public virtual Type ActualType
			{
				get
				{
					return typeof(TElSymmetricKeyMaterial);
				}
			}

			static MetaClass()
			{
				fInstance = new MetaClass();
			}

			public virtual object @new(TElCustomCryptoProvider Prov)
			{
				return new TElSymmetricKeyMaterial(Prov);
			}

			public virtual object @new(TElCustomCryptoKey Key, TElCustomCryptoProvider Prov)
			{
				return new TElSymmetricKeyMaterial(Key,Prov);
			}

			public virtual object @new(TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider Prov)
			{
				return new TElSymmetricKeyMaterial(Manager, Prov);
			}

			public virtual object @new(TElCustomCryptoKey Key, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider Prov)
			{
				return new TElSymmetricKeyMaterial(Key, Manager, Prov);
			}

		}
	};
}

using System;
using SBStrUtils;
using SBCamellia;
using SBDES;
using SBUtils;
using SBConstants;
using SBSerpent;
using SBCryptoProv;
namespace SBCryptoProvBuiltInSym
{
	internal partial class TElBuiltIn3DESSymmetricCrypto : TElBuiltInSymmetricCrypto
	{
		/// <summary>
		/// Holds the first part of the triple key
		/// </summary>
		protected uint[] FKey1;

		/// <summary>
		/// Holds the second part of the triple key
		/// </summary>
		protected uint[] FKey2;

		/// <summary>
		///  Holds the third part of the triple key
		/// </summary>
		protected uint[] FKey3;

		/// <summary>
		/// Validation happens before base.SetKeyMaterial so that an invalid key is rejected before
		/// it is stored. A null or empty IV is allowed; otherwise the IV must be exactly one 8-byte
		/// block.
		/// </summary>
		protected override void SetKeyMaterial(SBCryptoProv.TElCustomCryptoKey Material)
		{
			if ((Material.IV != null) && (Material.IV.Length != 0) && (Material.IV.Length != 8))
				throw new EElSymmetricCryptoError("Invalid key material");

			// The key must be exactly 24 bytes. A 16-byte two-key form is rejected.
			if ((Material.Value == null) || (Material.Value.Length != 24))
				throw new EElSymmetricCryptoError("Invalid key material");

			base.SetKeyMaterial(Material);
		}

		protected override void EncryptBlock8(ref UInt32 B0, ref UInt32 B1)
		{
			SBDES.__Global.EncryptEDE(ref B0, ref B1, FKey1, FKey2, FKey3);
		}

		/// <summary>
		/// Decryption reuses EncryptEDE. ExpandKeyForDecryption stores the reversed, inverted
		/// schedules in FKey1..FKey3, so the same routine runs D(K3), E(K2), D(K1).
		/// </summary>
		protected override void DecryptBlock8(ref UInt32 B0, ref UInt32 B1)
		{
			SBDES.__Global.EncryptEDE(ref B0, ref B1, FKey1, FKey2, FKey3);
		}

		/// <summary>
		/// The key bytes split as K1 = bytes 0..7, K2 = 8..15 and K3 = 16..23. The middle key gets
		/// a decryption schedule, giving the encrypt-decrypt-encrypt sequence.
		/// </summary>
		protected override void ExpandKeyForEncryption()
		{
			byte[] Key1 = SBUtils.__Global.SubArray(FKeyMaterial.Value, 0, 8);
			byte[] Key2 = SBUtils.__Global.SubArray(FKeyMaterial.Value, 8, 8);
			byte[] Key3 = SBUtils.__Global.SubArray(FKeyMaterial.Value, 16, 8);

			SBDES.__Global.ExpandKeyForEncryption(Key1, ref FKey1);
			SBDES.__Global.ExpandKeyForDecryption(Key2, ref FKey2);
			SBDES.__Global.ExpandKeyForEncryption(Key3, ref FKey3);
		}

		/// <summary>
		/// The key order is reversed and each stage is inverted: FKey1 holds K3 for decryption,
		/// FKey2 holds K2 for encryption, and FKey3 holds K1 for decryption. Swapping these breaks
		/// round-tripping with ExpandKeyForEncryption.
		/// </summary>
		protected override void ExpandKeyForDecryption()
		{
			byte[] Key1, Key2, Key3;

			Key1 = SBUtils.__Global.SubArray(FKeyMaterial.Value, 0, 8);
			Key2 = SBUtils.__Global.SubArray(FKeyMaterial.Value, 8, 8);
			Key3 = SBUtils.__Global.SubArray(FKeyMaterial.Value, 16, 8);
			SBDES.__Global.ExpandKeyForDecryption(Key3, ref FKey1);
			SBDES.__Global.ExpandKeyForEncryption(Key2, ref FKey2);
			SBDES.__Global.ExpandKeyForDecryption(Key1, ref FKey3);
		}

		// static methods 

		protected internal static bool IsAlgorithmSupported(Int32 AlgID)
		{
			// The static helpers forward to the metaclass singleton, so both paths give identical
			// answers.
			return TElBuiltIn3DESSymmetricCrypto.MetaClass.fInstance.IsAlgorithmSupported(AlgID);
		}

		protected internal static bool IsAlgorithmSupported(byte[] AlgOID)
		{
			return TElBuiltIn3DESSymmetricCrypto.MetaClass.fInstance.IsAlgorithmSupported(AlgOID);
		}

		protected internal static void GetDefaultKeyAndBlockLengths(Int32 AlgID, ref Int32 KeyLen, ref Int32 BlockLen)
		{
			TElBuiltIn3DESSymmetricCrypto.MetaClass.fInstance.GetDefaultKeyAndBlockLengths(AlgID, ref KeyLen, ref BlockLen);
		}

		protected internal static void GetDefaultKeyAndBlockLengths(byte[] OID, ref Int32 KeyLen, ref Int32 BlockLen)
		{
			TElBuiltIn3DESSymmetricCrypto.MetaClass.fInstance.GetDefaultKeyAndBlockLengths(OID, ref KeyLen, ref BlockLen);
		}

		/// <summary>
		/// Instructs the instance to initialize different algorithm-related data.
		///  Containing class' constructors are expected to call this constructor
		///  for the algorithm to function properly.
		/// </summary>
		/// <param name="AlgID">Selects the 3DES algorithm identifier.</param>
		/// <param name="Mode">Selects the chaining mode to use with the algorithm.</param>
		public TElBuiltIn3DESSymmetricCrypto(Int32 AlgID, TSBBuiltInSymmetricCryptoMode Mode = TSBBuiltInSymmetricCryptoMode.cmDefault)
			: base(Mode)
		{
			// Sizes are in bytes: an 8-byte block and a 24-byte key.
			if (AlgID == 28675)
			{
				FBlockSize = 8;
				FKeySize = 24;
			}
			else
				throw new EElSymmetricCryptoError(String.Format("Unsupported algorithm ({0})", AlgID));
		}

		/// <summary>
		/// Instructs the instance to initialize different algorithm-related data.
		///  Containing class' constructors are expected to call this constructor
		///  for the algorithm to function properly.
		/// </summary>
		/// <param name="AlgOID">3DES algorithm OID as a byte array.</param>
		/// <param name="Mode">Selects the chaining mode to use with the algorithm.</param>
		public TElBuiltIn3DESSymmetricCrypto(byte[] AlgOID, TSBBuiltInSymmetricCryptoMode Mode = TSBBuiltInSymmetricCryptoMode.cmDefault)
			: base(TSBBuiltInSymmetricCryptoMode.cmCBC)
		{
			// Only the DES-EDE3-CBC OID is accepted, and only with CBC or the default mode. Any
			// other mode throws.
			if (SBUtils.__Global.CompareContent(AlgOID, SBConstants.__Global.SB_OID_DES_EDE3_CBC))
			{
				if ((Mode != TSBBuiltInSymmetricCryptoMode.cmCBC) && (Mode != TSBBuiltInSymmetricCryptoMode.cmDefault))
					throw new EElSymmetricCryptoError("Invalid cipher mode of operation");

				FOID = AlgOID;
				FBlockSize = 8;
				FKeySize = 24;
			}
			else
				throw new EElSymmetricCryptoError(String.Format("Unsupported algorithm ({0})", SBStrUtils.__Global.OIDToStr(AlgOID)));
		}

		/// <summary>
		/// Creates a 3DES instance that uses the given chaining mode.
		/// </summary>
		public TElBuiltIn3DESSymmetricCrypto(TSBBuiltInSymmetricCryptoMode Mode = TSBBuiltInSymmetricCryptoMode.cmDefault)
			: this(28675, Mode)
		{
		}

		/// <summary>
		/// Returns a metaclass instance associated with the class
		/// </summary>
		/// <returns>TElBuiltIn3DESSymmetricCrypto's metaclass instance</returns>
		public override TElBuiltInSymmetricCrypto.MetaClass GetMetaClass()
		{
			return MetaClass.fInstance;
		}
	}

	internal partial class TElBuiltInCamelliaSymmetricCrypto : TElBuiltInSymmetricCrypto
	{
		/// <summary>
		/// Holds the value of the encryption/decryption key
		/// </summary>
		protected SBCamellia.TSBCamelliaExpandedKey FKey;

		/// <summary>
		/// A null or empty IV is allowed; otherwise it must be one 16-byte block. The key must be
		/// 16, 24 or 32 bytes even when the identifier left FKeySize at 0.
		/// </summary>
		protected override void SetKeyMaterial(SBCryptoProv.TElCustomCryptoKey Material)
		{
			if ((Material.IV != null) && (Material.IV.Length != 0) && (Material.IV.Length != 16))
				throw new EElSymmetricCryptoError("Invalid key material");

			if ((Material.Value == null) || ((Material.Value.Length != 16) && (Material.Value.Length != 24) && (Material.Value.Length != 32)))
				throw new EElSymmetricCryptoError("Invalid key material");

			base.SetKeyMaterial(Material);
		}

		protected override void EncryptBlock16(ref UInt32 B0, ref UInt32 B1, ref UInt32 B2, ref UInt32 B3)
		{
			// The last argument selects the longer schedule used for 24- and 32-byte keys. It
			// depends on FKeySize rather than on the key material's length.
			SBCamellia.__Global.EncryptBlock(ref B0, ref B1, ref B2, ref B3, FKey, FKeySize > 16);
		}

		/// <summary>
		/// EncryptBlock is used here as well, because ExpandKeyForDecryption has already prepared a
		/// schedule that inverts the cipher.
		/// </summary>
		protected override void DecryptBlock16(ref UInt32 B0, ref UInt32 B1, ref UInt32 B2, ref UInt32 B3)
		{
			SBCamellia.__Global.EncryptBlock(ref B0, ref B1, ref B2, ref B3, FKey, FKeySize > 16);
		}

		protected override void ExpandKeyForEncryption()
		{
			SBCamellia.__Global.ExpandKeyForEncryption(FKeyMaterial.Value, out FKey);
		}

		protected override void ExpandKeyForDecryption()
		{
			SBCamellia.__Global.ExpandKeyForDecryption(FKeyMaterial.Value, out FKey);
		}

		// static methods 

		protected internal static bool IsAlgorithmSupported(Int32 AlgID)
		{
			return TElBuiltInCamelliaSymmetricCrypto.MetaClass.fInstance.IsAlgorithmSupported(AlgID);
		}

		protected internal static bool IsAlgorithmSupported(byte[] AlgOID)
		{
			return TElBuiltInCamelliaSymmetricCrypto.MetaClass.fInstance.IsAlgorithmSupported(AlgOID);
		}

		protected internal static void GetDefaultKeyAndBlockLengths(Int32 AlgID, ref Int32 KeyLen, ref Int32 BlockLen)
		{
			TElBuiltInCamelliaSymmetricCrypto.MetaClass.fInstance.GetDefaultKeyAndBlockLengths(AlgID, ref KeyLen, ref BlockLen);
		}

		protected internal static void GetDefaultKeyAndBlockLengths(byte[] OID, ref Int32 KeyLen, ref Int32 BlockLen)
		{
			TElBuiltInCamelliaSymmetricCrypto.MetaClass.fInstance.GetDefaultKeyAndBlockLengths(OID, ref KeyLen, ref BlockLen);
		}

		/// <summary>
		/// Instructs the instance to initialize different algorithm-related data.
		///  Containing class' constructors are expected to call this constructor
		///  for the algorithm to function properly.
		/// </summary>
		/// <param name="AlgID">Selects one of Camellia algorithm identifiers.</param>
		/// <param name="Mode">Selects the chaining mode to use with the algorithm.</param>
		public TElBuiltInCamelliaSymmetricCrypto(Int32 AlgID, TSBBuiltInSymmetricCryptoMode Mode = TSBBuiltInSymmetricCryptoMode.cmDefault)
			: base(Mode)
		{
			// The key sizes in this switch must stay in step with GetDefaultKeyAndBlockLengths and
			// IsAlgorithmSupported in the metaclass.
			switch (AlgID)
			{
				case 28690:
					// Key size 0 means no size is fixed by the identifier.
					FKeySize = 0;
					FBlockSize = 16;
					break;
				case 28697:
					FBlockSize = 16;
					FKeySize = 16;
					break;
				case 28698:
					FBlockSize = 16;
					FKeySize = 24;
					break;
				case 28699:
					FBlockSize = 16;
					FKeySize = 32;
					break;
				default:
					throw new EElSymmetricCryptoError(String.Format("Unsupported algorithm ({0})", AlgID));
			}
		}

		/// <summary>
		/// Instructs the instance to initialize different algorithm-related data.
		///  Containing class' constructors are expected to call this constructor
		///  for the algorithm to function properly.
		/// </summary>
		/// <param name="AlgOID">Camellia algorithm OID as a byte array.</param>
		/// <param name="Mode">Selects the chaining mode to use with the algorithm.</param>
		public TElBuiltInCamelliaSymmetricCrypto(byte[] AlgOID, TSBBuiltInSymmetricCryptoMode Mode = TSBBuiltInSymmetricCryptoMode.cmDefault)
			: base(AlgOID, Mode)
		{
			// Each of the three OIDs fixes the key size and permits only CBC or the default mode.
			// Any other OID throws.
			if (SBUtils.__Global.CompareContent(AlgOID, SBConstants.__Global.SB_OID_CAMELLIA128_CBC))
			{
				if ((Mode != TSBBuiltInSymmetricCryptoMode.cmCBC) && (Mode != TSBBuiltInSymmetricCryptoMode.cmDefault))
					throw new EElSymmetricCryptoError("Invalid cipher mode of operation");

				FOID = AlgOID;
				FBlockSize = 16;
				FKeySize = 16;
			}
			else
			if (SBUtils.__Global.CompareContent(AlgOID, SBConstants.__Global.SB_OID_CAMELLIA192_CBC))
			{
				if ((Mode != TSBBuiltInSymmetricCryptoMode.cmCBC) && (Mode != TSBBuiltInSymmetricCryptoMode.cmDefault))
					throw new EElSymmetricCryptoError("Invalid cipher mode of operation");

				FOID = AlgOID;
				FBlockSize = 16;
				FKeySize = 24;
			}
			else
			if (SBUtils.__Global.CompareContent(AlgOID, SBConstants.__Global.SB_OID_CAMELLIA256_CBC))
			{
				if ((Mode != TSBBuiltInSymmetricCryptoMode.cmCBC) && (Mode != TSBBuiltInSymmetricCryptoMode.cmDefault))
					throw new EElSymmetricCryptoError("Invalid cipher mode of operation");

				FOID = AlgOID;
				FBlockSize = 16;
				FKeySize = 32;
			}
			else
				throw new EElSymmetricCryptoError(String.Format("Unsupported algorithm ({0})", SBStrUtils.__Global.OIDToStr(AlgOID)));
		}

		/// <summary>
		/// Creates a Camellia instance with an unspecified key size that uses the given chaining mode.
		/// </summary>
		public TElBuiltInCamelliaSymmetricCrypto(TSBBuiltInSymmetricCryptoMode Mode = TSBBuiltInSymmetricCryptoMode.cmDefault)
			: this(28690, Mode)
		{
		}

		/// <summary>
		/// Returns a metaclass instance associated with the class
		/// </summary>
		/// <returns>TElBuiltInCamelliaSymmetricCrypto's metaclass instance</returns>
		public override TElBuiltInSymmetricCrypto.MetaClass GetMetaClass()
		{
			return MetaClass.fInstance;
		}
	}

	internal partial class TElBuiltInSerpentSymmetricCrypto : TElBuiltInSymmetricCrypto
	{
		/// <summary>
		/// Holds the value of the encryption/decryption key
		/// </summary>
		protected uint[,] FKey;

		/// <summary>
		/// Same rules as Camellia: the IV must be null, empty or 16 bytes, and the key must be 16,
		/// 24 or 32 bytes.
		/// </summary>
		protected override void SetKeyMaterial(SBCryptoProv.TElCustomCryptoKey Material)
		{
			if ((Material.IV != null) && (Material.IV.Length != 0) && (Material.IV.Length != 16))
				throw new EElSymmetricCryptoError("Invalid key material");

			if ((Material.Value == null) || ((Material.Value.Length != 16) && (Material.Value.Length != 24) && (Material.Value.Length != 32)))
				throw new EElSymmetricCryptoError("Invalid key material");

			base.SetKeyMaterial(Material);
		}

		protected override void EncryptBlock16(ref UInt32 B0, ref UInt32 B1, ref UInt32 B2, ref UInt32 B3)
		{
			SBSerpent.__Global.EncryptBlock(ref B0, ref B1, ref B2, ref B3, FKey);
		}

		protected override void DecryptBlock16(ref UInt32 B0, ref UInt32 B1, ref UInt32 B2, ref UInt32 B3)
		{
			// Unlike 3DES and Camellia, Serpent has a separate decrypt routine, so one expanded
			// key serves both directions.
			SBSerpent.__Global.DecryptBlock(ref B0, ref B1, ref B2, ref B3, FKey);
		}

		protected override void ExpandKeyForEncryption()
		{
			SBSerpent.__Global.ExpandKey(FKeyMaterial.Value, ref FKey);
		}

		protected override void ExpandKeyForDecryption()
		{
			// This must stay identical to ExpandKeyForEncryption, because DecryptBlock expects the
			// encryption-order schedule.
			SBSerpent.__Global.ExpandKey(FKeyMaterial.Value, ref FKey);
		}

		// static methods 

		protected internal static bool IsAlgorithmSupported(Int32 AlgID)
		{
			return TElBuiltInSerpentSymmetricCrypto.MetaClass.fInstance.IsAlgorithmSupported(AlgID);
		}

		protected internal static bool IsAlgorithmSupported(byte[] AlgOID)
		{
			return TElBuiltInSerpentSymmetricCrypto.MetaClass.fInstance.IsAlgorithmSupported(AlgOID);
		}

		protected internal static void GetDefaultKeyAndBlockLengths(Int32 AlgID, ref Int32 KeyLen, ref Int32 BlockLen)
		{
			TElBuiltInSerpentSymmetricCrypto.MetaClass.fInstance.GetDefaultKeyAndBlockLengths(AlgID, ref KeyLen, ref BlockLen);
		}

		protected internal static void GetDefaultKeyAndBlockLengths(byte[] OID, ref Int32 KeyLen, ref Int32 BlockLen)
		{
			TElBuiltInSerpentSymmetricCrypto.MetaClass.fInstance.GetDefaultKeyAndBlockLengths(OID, ref KeyLen, ref BlockLen);
		}

		/// <summary>
		/// Instructs the instance to initialize different algorithm-related data.
		///  Containing class' constructors are expected to call this constructor
		///  for the algorithm to function properly.
		/// </summary>
		/// <param name="AlgID">Selects one of Serpent algorithm identifiers.</param>
		/// <param name="Mode">Selects the chaining mode to use with the algorithm.</param>
		public TElBuiltInSerpentSymmetricCrypto(Int32 AlgID, TSBBuiltInSymmetricCryptoMode Mode = TSBBuiltInSymmetricCryptoMode.cmDefault)
			: base(Mode)
		{
			// The key sizes here mirror the metaclass switch. 28693 leaves the key size unset (0).
			switch (AlgID)
			{
				case 28693:
					FKeySize = 0;
					FBlockSize = 16;
					break;
				case 28700:
					FKeySize = 16;
					FBlockSize = 16;
					break;
				case 28701:
					FKeySize = 24;
					FBlockSize = 16;
					break;
				case 28702:
					FKeySize = 32;
					FBlockSize = 16;
					break;
				default:
					throw new EElSymmetricCryptoError(String.Format("Unsupported algorithm ({0})", AlgID));
			}
		}

		/// <summary>
		/// Instructs the instance to initialize different algorithm-related data.
		///  Containing class' constructors are expected to call this constructor
		///  for the algorithm to function properly.
		/// </summary>
		/// <param name="AlgOID">Serpent algorithm OID as a byte array.</param>
		/// <param name="Mode">Selects the chaining mode to use with the algorithm.</param>
		public TElBuiltInSerpentSymmetricCrypto(byte[] AlgOID, TSBBuiltInSymmetricCryptoMode Mode = TSBBuiltInSymmetricCryptoMode.cmDefault)
			: base(AlgOID, Mode)
		{
			// Only CBC or the default mode is accepted with the three Serpent OIDs. Any other OID
			// throws.
			if (SBUtils.__Global.CompareContent(AlgOID, SBConstants.__Global.SB_OID_SERPENT128_CBC))
			{
				if ((Mode != TSBBuiltInSymmetricCryptoMode.cmCBC) && (Mode != TSBBuiltInSymmetricCryptoMode.cmDefault))
					throw new EElSymmetricCryptoError("Invalid cipher mode of operation");

				FKeySize = 16;
				FBlockSize = 16;
			}
			else
			if (SBUtils.__Global.CompareContent(AlgOID, SBConstants.__Global.SB_OID_SERPENT192_CBC))
			{
				if ((Mode != TSBBuiltInSymmetricCryptoMode.cmCBC) && (Mode != TSBBuiltInSymmetricCryptoMode.cmDefault))
					throw new EElSymmetricCryptoError("Invalid cipher mode of operation");

				FKeySize = 24;
				FBlockSize = 16;
			}
			else
			if (SBUtils.__Global.CompareContent(AlgOID, SBConstants.__Global.SB_OID_SERPENT256_CBC))
			{
				if ((Mode != TSBBuiltInSymmetricCryptoMode.cmCBC) && (Mode != TSBBuiltInSymmetricCryptoMode.cmDefault))
					throw new EElSymmetricCryptoError("Invalid cipher mode of operation");

				FKeySize = 32;
				FBlockSize = 16;
			}
			else
				throw new EElSymmetricCryptoError(String.Format("Unsupported algorithm ({0})", SBStrUtils.__Global.OIDToStr(AlgOID)));
		}

		/// <summary>
		/// Creates a 128-bit Serpent instance that uses the given chaining mode.
		/// </summary>
		public TElBuiltInSerpentSymmetricCrypto(TSBBuiltInSymmetricCryptoMode Mode = TSBBuiltInSymmetricCryptoMode.cmDefault)
			: this(28700, Mode)
		{
		}

		/// <summary>
		/// Returns a metaclass instance associated with the class
		/// </summary>
		/// <returns>TElBuiltInSerpentSymmetricCrypto's metaclass instance</returns>
		public override TElBuiltInSymmetricCrypto.MetaClass GetMetaClass()
		{
			return MetaClass.fInstance;
		}
	}
}

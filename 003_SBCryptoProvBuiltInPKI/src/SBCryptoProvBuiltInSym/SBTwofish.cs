/*
 * Wraps four block ciphers, Twofish, CAST-128, RC2 and DES, as built-in symmetric crypto classes
 * that plug block primitives into the shared TElBuiltInSymmetricCrypto base. Each class checks key
 * and IV lengths in SetKeyMaterial before passing the material to the base. When
 * ExpandKeyForEncryption or ExpandKeyForDecryption runs, it fills a per-instance FKey from
 * FKeyMaterial.Value, and the 8- or 16-byte block routines then work against that key.
 * Constructors pick block and key sizes from an algorithm ID or OID. A nested singleton MetaClass
 * per cipher answers support and default-length queries and builds instances, and each class's
 * static helpers forward to that singleton.
 */
namespace SBCryptoProvBuiltInSym {
	using System;
	using SBCryptoProv;
	using SBUtils;
	using SBTwofish;
	
	using SBConstants;

	
	using i32 = System.Int32;
	using SBCAST128;
	using SBDES;
	using SBRC2;
	using u32 = System.UInt32;
	using i16 = System.Int16;
	using i8 = System.SByte;
	using u16 = System.UInt16;
	using u8 = System.Byte;
	
	
	using SBStrUtils;

internal class TElBuiltInTwofishSymmetricCrypto : TElBuiltInSymmetricCrypto
{
	/// <summary>
	/// Expanded Twofish key schedule, filled by reference from FKeyMaterial.Value in both expansion
	/// overrides and read by every block call, so expansion must run before any block is processed.
	/// </summary>
	protected TTwofishExpandedKey FKey;
	protected override void SetKeyMaterial(TElCustomCryptoKey Material)
	{
		// The IV may be absent (length 0, also when null) or exactly 16 bytes, one Twofish block.
		// The key must be 16, 24 or 32 bytes, and a null key counts as length 0 and is rejected. A
		// failed check throws before the base stores anything.
		int b;
		    switch (b = ((Material.IV) != null ? Material.IV.Length : 0))
		    {
		        case 0:
		        case 16:
		            break;
		        default:
		            throw new EElSymmetricCryptoError("Invalid key material");
		    }
		    switch (b = ((Material.Value) != null ? Material.Value.Length : 0))
		    {
		        case 16:
		        case 24:
		        case 32:
		            break;
		        default:
		            throw new EElSymmetricCryptoError("Invalid key material");
		    }
		    // Reached only after both length checks pass, so FKeyMaterial never holds a rejected
		    // length.
		    base.SetKeyMaterial(Material);
	}
	
	/// <summary>
	/// The 16-byte block arrives as four 32-bit words and is transformed in place against FKey.
	/// </summary>
	protected override void EncryptBlock16(ref u32 B0, ref u32 B1, ref u32 B2, ref u32 B3)
	{
		SBTwofish.__Global.EncryptBlock(FKey, ref B0, ref B1, ref B2, ref B3);
	}
	
	protected override void DecryptBlock16(ref u32 B0, ref u32 B1, ref u32 B2, ref u32 B3)
	{
		SBTwofish.__Global.DecryptBlock(FKey, ref B0, ref B1, ref B2, ref B3);
	}
	
	/// <summary>
	/// Encryption and decryption build the same schedule; direction comes only from whether
	/// EncryptBlock or DecryptBlock is called afterwards.
	/// </summary>
	protected override void ExpandKeyForEncryption()
	{
		SBTwofish.__Global.ExpandKey(FKeyMaterial.Value, ref FKey);
	}
	
	protected override void ExpandKeyForDecryption()
	{
		SBTwofish.__Global.ExpandKey(FKeyMaterial.Value, ref FKey);
	}
	
	/// <summary>
	/// These static helpers forward to the MetaClass singleton, so class-level queries and the
	/// overridden instance methods give the same answers.
	/// </summary>
	protected internal static new bool IsAlgorithmSupported(i32 AlgID)
	{
		bool result;
		result = MetaClass.fInstance.IsAlgorithmSupported(AlgID);
		return result;
	}
	
	protected internal static new bool IsAlgorithmSupported(byte[] AlgOID)
	{
		bool result;
		result = MetaClass.fInstance.IsAlgorithmSupported(AlgOID);
		return result;
	}
	
	protected internal static new void GetDefaultKeyAndBlockLengths(i32 AlgID, ref i32 KeyLen, ref i32 BlockLen)
	{
		MetaClass.fInstance.GetDefaultKeyAndBlockLengths(AlgID, ref KeyLen, ref BlockLen);
	}
	
	protected internal static new void GetDefaultKeyAndBlockLengths(byte[] OID, ref i32 KeyLen, ref i32 BlockLen)
	{
		MetaClass.fInstance.GetDefaultKeyAndBlockLengths(OID, ref KeyLen, ref BlockLen);
	}
	
	/// <summary>
	/// ID 28689 sets only the 16-byte block and leaves FKeySize as the base set it, so key length
	/// is bounded only by SetKeyMaterial's 16/24/32 check. IDs 28694, 28695 and 28696 fix the key
	/// at 16, 24 and 32 bytes. Any other ID throws, with the number in the message.
	/// </summary>
	public TElBuiltInTwofishSymmetricCrypto(i32 AlgID, TSBBuiltInSymmetricCryptoMode Mode = TSBBuiltInSymmetricCryptoMode.cmDefault)
		: base(Mode)
	{
		if (AlgID == 28689)
		{
			FBlockSize = 16;
		}
		else if (AlgID == 28694)
		{
			FKeySize = 16;
			FBlockSize = 16;
		}
		else if (AlgID == 28695)
		{
			FKeySize = 24;
			FBlockSize = 16;
		}
		else if (AlgID == 28696)
		{
			FKeySize = 32;
			FBlockSize = 16;
		}
		else
		{
			throw new EElSymmetricCryptoError(string.Format("Unsupported algorithm ({0})", AlgID));
		}
	}
	
	/// <summary>
	/// Every OID is rejected here, matching MetaClass.IsAlgorithmSupported(byte[]), which returns
	/// false. The base is still built with cmDefault, and then the OID, rendered by OIDToStr, goes
	/// into the exception message.
	/// </summary>
	public TElBuiltInTwofishSymmetricCrypto(byte[] AlgOID, TSBBuiltInSymmetricCryptoMode Mode = TSBBuiltInSymmetricCryptoMode.cmDefault)
		: base(TSBBuiltInSymmetricCryptoMode.cmDefault)
	{
		throw new EElSymmetricCryptoError(string.Format("Unsupported algorithm ({0})", SBStrUtils.__Global.OIDToStr(AlgOID)));
	}
	
	/// <summary>
	/// Defaults to ID 28689, the one form that does not fix a key size.
	/// </summary>
	public TElBuiltInTwofishSymmetricCrypto(TSBBuiltInSymmetricCryptoMode Mode = TSBBuiltInSymmetricCryptoMode.cmDefault)
		: this(28689, Mode)
	{
	}
	
	public override TElBuiltInSymmetricCrypto.MetaClass GetMetaClass()
	{
		return MetaClass.fInstance;
	}
	public class MetaClass : TElBuiltInSymmetricCrypto.MetaClass
	{
		internal static readonly MetaClass fInstance;
		public MetaClass()
		{
		}

		public static new MetaClass Instance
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
				return typeof(TElBuiltInTwofishSymmetricCrypto);
			}
		}
		
		static MetaClass()
		{
			fInstance = new MetaClass();
		}
		
		/// <summary>
		/// Accepts exactly the four IDs the ID constructor accepts, so a true answer means
		/// construction by that ID will not throw.
		/// </summary>
		protected internal override bool IsAlgorithmSupported(i32 AlgID)
		{
			bool result;
			if ((AlgID == 28689) || (AlgID == 28694) || (AlgID == 28695) || (AlgID == 28696)) {
				result = true;
			}
			else
			{
				result = false;
			}
			return result;
		}
		
		/// <summary>
		/// Reports no OID as supported, so callers checking first never reach the throwing OID
		/// constructor.
		/// </summary>
		protected internal override bool IsAlgorithmSupported(byte[] AlgOID)
		{
			bool result
				= false;
			return result;
		}
		
		/// <summary>
		/// Mirrors the constructor. For example, 28695 yields KeyLen 24 and BlockLen 16, and 28689
		/// yields KeyLen 0 with BlockLen 16 because it has no fixed key. Unknown IDs yield 0 for
		/// both.
		/// </summary>
		protected internal override void GetDefaultKeyAndBlockLengths(i32 AlgID, ref i32 KeyLen, ref i32 BlockLen)
		{
			if (AlgID == 28694)
			{
				KeyLen = 16;
				BlockLen = 16;
			}
			else if (AlgID == 28695)
			{
				KeyLen = 24;
				BlockLen = 16;
			}
			else if (AlgID == 28696)
			{
				KeyLen = 32;
				BlockLen = 16;
			}
			else
			{
				KeyLen = 0;
				if (AlgID == 28689)
				{
					BlockLen = 16;
				}
				else
				{
					BlockLen = 0;
				}
			}

		}
		
		/// <summary>
		/// Reports 16/16 without looking at the OID.
		/// </summary>
		protected internal override void GetDefaultKeyAndBlockLengths(byte[] OID, ref i32 KeyLen, ref i32 BlockLen)
		{
			KeyLen = 16;
			BlockLen = 16;
		}
		
		/// <summary>
		/// Constructor exceptions for unsupported IDs or OIDs propagate unchanged to the caller.
		/// </summary>
		public override  object @new(i32 AlgID, TSBBuiltInSymmetricCryptoMode Mode)
		{
			object result;
			result = new TElBuiltInTwofishSymmetricCrypto(AlgID, Mode);
			return result;
		}
		
		public override  object @new(byte[] AlgOID, TSBBuiltInSymmetricCryptoMode Mode)
		{
			object result;
			result = new TElBuiltInTwofishSymmetricCrypto(AlgOID, Mode);
			return result;
		}
		
		public override  object @new(TSBBuiltInSymmetricCryptoMode Mode)
		{
			object result;
			result = new TElBuiltInTwofishSymmetricCrypto(Mode);
			return result;
		}
	}
}

internal class TElBuiltInCAST128SymmetricCrypto : TElBuiltInSymmetricCrypto
{
	/// <summary>
	/// Expanded CAST-128 subkeys; ExpandKey assigns the array through an out parameter, replacing
	/// whatever FKey held before.
	/// </summary>
	protected u32[] FKey;
	protected override void SetKeyMaterial(TElCustomCryptoKey Material)
	{
		int b;
		    // The IV must be absent or 8 bytes, one CAST-128 block. The key must be exactly 16
		    // bytes, with null treated as length 0 and rejected.
		    switch (b = ((Material.IV) != null ? Material.IV.Length : 0))
		    {
		        case 0:
		        case 8:
		            break;
		        default:
		            throw new EElSymmetricCryptoError("Invalid key material");
		    }
		    if (((Material.Value) != null ? Material.Value.Length : 0) != 16)
		        throw new EElSymmetricCryptoError("Invalid key material");

		    base.SetKeyMaterial(Material);
	}
	
	/// <summary>
	/// The 8-byte block is two 32-bit words processed in place; FKey is passed by reference to the
	/// library routine.
	/// </summary>
	protected override void EncryptBlock8(ref u32 B0, ref u32 B1)
	{
		SBCAST128.__Global.Encrypt16(ref B0, ref B1, ref FKey);
	}
	
	protected override void DecryptBlock8(ref u32 B0, ref u32 B1)
	{
		SBCAST128.__Global.Decrypt16(ref B0, ref B1, ref FKey);
	}
	
	/// <summary>
	/// Both directions expand the same schedule; Encrypt16 or Decrypt16 selects the direction.
	/// </summary>
	protected override void ExpandKeyForEncryption()
	{
		SBCAST128.__Global.ExpandKey(FKeyMaterial.Value, out FKey);
	}
	
	protected override void ExpandKeyForDecryption()
	{
		SBCAST128.__Global.ExpandKey(FKeyMaterial.Value, out FKey);
	}
	
	protected internal static new bool IsAlgorithmSupported(i32 AlgID)
	{
		bool result;
		result = MetaClass.fInstance.IsAlgorithmSupported(AlgID);
		return result;
	}
	
	protected internal static new bool IsAlgorithmSupported(byte[] AlgOID)
	{
		bool result;
		result = MetaClass.fInstance.IsAlgorithmSupported(AlgOID);
		return result;
	}
	
	protected internal static new void GetDefaultKeyAndBlockLengths(i32 AlgID, ref i32 KeyLen, ref i32 BlockLen)
	{
		MetaClass.fInstance.GetDefaultKeyAndBlockLengths(AlgID, ref KeyLen, ref BlockLen);
	}
	
	protected internal static new void GetDefaultKeyAndBlockLengths(byte[] OID, ref i32 KeyLen, ref i32 BlockLen)
	{
		MetaClass.fInstance.GetDefaultKeyAndBlockLengths(OID, ref KeyLen, ref BlockLen);
	}
	
	/// <summary>
	/// Only ID 28691 is accepted, fixing an 8-byte block and a 16-byte key; anything else throws.
	/// </summary>
	public TElBuiltInCAST128SymmetricCrypto(i32 AlgID, TSBBuiltInSymmetricCryptoMode Mode = TSBBuiltInSymmetricCryptoMode.cmDefault)
		: base(Mode)
	{
		if (AlgID == 28691)
		{
			FBlockSize = 8;
			FKeySize = 16;
		}
		else
		{
			throw new EElSymmetricCryptoError(string.Format("Unsupported algorithm ({0})", AlgID));
		}
	}
	
	/// <summary>
	/// The base constructor runs before the OID is checked. Only a content match with
	/// SB_OID_CAST5_CBC is accepted, and then only in CBC or default mode. FOID keeps the caller's
	/// array reference, not a copy.
	/// </summary>
	public TElBuiltInCAST128SymmetricCrypto(byte[] AlgOID, TSBBuiltInSymmetricCryptoMode Mode = TSBBuiltInSymmetricCryptoMode.cmDefault)
		: base(AlgOID, Mode)
	{
		if (SBUtils.__Global.CompareContent(AlgOID, SBConstants.__Global.SB_OID_CAST5_CBC))
		{
			if (!((Mode == TSBBuiltInSymmetricCryptoMode.cmCBC) 
				|| (Mode == TSBBuiltInSymmetricCryptoMode.cmDefault)))
				throw new EElSymmetricCryptoError("Invalid cipher mode of operation");

			FOID = AlgOID;
			FBlockSize = 8;
			FKeySize = 16;
		}
		else
		{
			throw new EElSymmetricCryptoError(string.Format("Unsupported algorithm ({0})", SBStrUtils.__Global.OIDToStr(AlgOID)));
		}
	}
	
	public TElBuiltInCAST128SymmetricCrypto(TSBBuiltInSymmetricCryptoMode Mode = TSBBuiltInSymmetricCryptoMode.cmDefault)
		: this(28691, Mode)
	{
	}
	
	public override TElBuiltInSymmetricCrypto.MetaClass GetMetaClass()
	{
		return MetaClass.fInstance;
	}
	public class MetaClass : TElBuiltInSymmetricCrypto.MetaClass
	{
		internal static readonly MetaClass fInstance;
		public MetaClass()
		{
		}

		public static new MetaClass Instance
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
				return typeof(TElBuiltInCAST128SymmetricCrypto);
			}
		}
		
		static MetaClass()
		{
			fInstance = new MetaClass();
		}
		
		/// <summary>
		/// Agrees with the ID constructor: true only for 28691.
		/// </summary>
		protected internal override bool IsAlgorithmSupported(i32 AlgID)
		{
			bool result;
			if (AlgID == 28691) {
				result = true;
			}
			else
			{
				result = false;
			}
			return result;
		}
		
		/// <summary>
		/// Uses the same content comparison as the OID constructor, so true here means that OID
		/// passes its first check. The mode check still applies.
		/// </summary>
		protected internal override bool IsAlgorithmSupported(byte[] AlgOID)
		{
			bool result
				= SBUtils.__Global.CompareContent(AlgOID, SBConstants.__Global.SB_OID_CAST5_CBC);
			return result;
		}
		
		/// <summary>
		/// Returns 16-byte key and 8-byte block for any ID, without checking it.
		/// </summary>
		protected internal override void GetDefaultKeyAndBlockLengths(i32 AlgID, ref i32 KeyLen, ref i32 BlockLen)
		{
			KeyLen = 16;
			BlockLen = 8;
		}
		
		/// <summary>
		/// Same 16/8 answer for any OID, supported or not.
		/// </summary>
		protected internal override void GetDefaultKeyAndBlockLengths(byte[] OID, ref i32 KeyLen, ref i32 BlockLen)
		{
			KeyLen = 16;
			BlockLen = 8;
		}
		
		public override  object @new(i32 AlgID, TSBBuiltInSymmetricCryptoMode Mode)
		{
			object result;
			result = new TElBuiltInCAST128SymmetricCrypto(AlgID, Mode);
			return result;
		}
		
		public override  object @new(byte[] AlgOID, TSBBuiltInSymmetricCryptoMode Mode)
		{
			object result;
			result = new TElBuiltInCAST128SymmetricCrypto(AlgOID, Mode);
			return result;
		}
		
		public override  object @new(TSBBuiltInSymmetricCryptoMode Mode)
		{
			object result;
			result = new TElBuiltInCAST128SymmetricCrypto(Mode);
			return result;
		}
	}
}

internal class TElBuiltInRC2SymmetricCrypto : TElBuiltInSymmetricCrypto
{
	/// <summary>
	/// The IV must be absent or 8 bytes. The key may be any length from 1 to 16 inclusive: a 5-byte
	/// key passes, while a 17-byte, empty or null key throws.
	/// </summary>
	protected override void SetKeyMaterial(TElCustomCryptoKey Material)
	{
		int b;
		    switch (b = ((Material.IV) != null ? Material.IV.Length : 0))
		    {
		        case 0:
		        case 8:
		            break;
		        default:
		            throw new EElSymmetricCryptoError("Invalid key material");
		    }
		    if ((((Material.Value) != null ? Material.Value.Length : 0) < 1) || (((Material.Value) != null ? Material.Value.Length : 0) > 16))
		        throw new EElSymmetricCryptoError("Invalid key material");
		    base.SetKeyMaterial(Material);
	}
	
	/// <summary>
	/// Works on two 32-bit words against the ushort schedule in FKey, declared further down.
	/// </summary>
	protected override void EncryptBlock8(ref u32 B0, ref u32 B1)
	{
		SBRC2.__Global.Encrypt(ref B0, ref B1,  FKey);
	}
	
	protected override void DecryptBlock8(ref u32 B0, ref u32 B1)
	{
		SBRC2.__Global.Decrypt(ref B0, ref B1,  FKey);
	}
	
	/// <summary>
	/// SetLength takes its array as an object by reference, so FKey goes through an object
	/// temporary and is cast back to ushort[]. ExpandKey then assigns FKey through its out
	/// parameter.
	/// </summary>
	protected override void ExpandKeyForEncryption()
	{
		{
			object tempRef_FKey = FKey;
			SBUtils.__Global.SetLength(ref tempRef_FKey, 64);
			FKey = ((ushort[])(tempRef_FKey));
		}
		SBRC2.__Global.ExpandKey(FKeyMaterial.Value, out FKey);
	}
	
	protected override void ExpandKeyForDecryption()
	{
		{
			object tempRef_FKey = FKey;
			SBUtils.__Global.SetLength(ref tempRef_FKey, 64);
			FKey = ((ushort[])(tempRef_FKey));
		}
		SBRC2.__Global.ExpandKey(FKeyMaterial.Value, out FKey);
	}
	
	protected internal static new bool IsAlgorithmSupported(i32 AlgID)
	{
		bool result;
		result = MetaClass.fInstance.IsAlgorithmSupported(AlgID);
		return result;
	}
	
	protected internal static new bool IsAlgorithmSupported(byte[] AlgOID)
	{
		bool result;
		result = MetaClass.fInstance.IsAlgorithmSupported(AlgOID);
		return result;
	}
	
	protected internal static new void GetDefaultKeyAndBlockLengths(i32 AlgID, ref i32 KeyLen, ref i32 BlockLen)
	{
		MetaClass.fInstance.GetDefaultKeyAndBlockLengths(AlgID, ref KeyLen, ref BlockLen);
	}
	
	protected internal static new void GetDefaultKeyAndBlockLengths(byte[] OID, ref i32 KeyLen, ref i32 BlockLen)
	{
		MetaClass.fInstance.GetDefaultKeyAndBlockLengths(OID, ref KeyLen, ref BlockLen);
	}
	
	/// <summary>
	/// 64-entry 16-bit RC2 key schedule, allocated by the field initializer and reassigned by
	/// either expansion.
	/// </summary>
	protected ushort[] FKey = new ushort[64];
	/// <summary>
	/// Only ID 28676 is accepted and only the 8-byte block is set. The key length is left to
	/// SetKeyMaterial's 1-to-16-byte range.
	/// </summary>
	public TElBuiltInRC2SymmetricCrypto(i32 AlgID, TSBBuiltInSymmetricCryptoMode Mode = TSBBuiltInSymmetricCryptoMode.cmDefault)
		: base(Mode)
	{
		if (AlgID == 28676)
		{
			FBlockSize = 8;
		}
		else
		{
			throw new EElSymmetricCryptoError(string.Format("Unsupported algorithm ({0})", AlgID));
		}
	}
	
	/// <summary>
	/// Same pattern as CAST-128: the base is built first, then only an SB_OID_RC2_CBC content match
	/// in CBC or default mode is accepted. FOID stores the caller's array.
	/// </summary>
	public TElBuiltInRC2SymmetricCrypto(byte[] AlgOID, TSBBuiltInSymmetricCryptoMode Mode = TSBBuiltInSymmetricCryptoMode.cmDefault)
		: base(AlgOID, Mode)
	{
		if (SBUtils.__Global.CompareContent(AlgOID, SBConstants.__Global.SB_OID_RC2_CBC))
		{
			if (!((Mode == TSBBuiltInSymmetricCryptoMode.cmCBC) 
				|| (Mode == TSBBuiltInSymmetricCryptoMode.cmDefault)))
				throw new EElSymmetricCryptoError("Invalid cipher mode of operation");

			FOID = AlgOID;
			FBlockSize = 8;
		}
		else
		{
			throw new EElSymmetricCryptoError(string.Format("Unsupported algorithm ({0})", SBStrUtils.__Global.OIDToStr(AlgOID)));
		}
	}
	
	public TElBuiltInRC2SymmetricCrypto(TSBBuiltInSymmetricCryptoMode Mode = TSBBuiltInSymmetricCryptoMode.cmDefault)
		: this(28676, Mode)
	{
	}
	
	public override TElBuiltInSymmetricCrypto.MetaClass GetMetaClass()
	{
		return MetaClass.fInstance;
	}
	public class MetaClass : TElBuiltInSymmetricCrypto.MetaClass
	{
		internal static readonly MetaClass fInstance;
		public MetaClass()
		{
		}

		public static new MetaClass Instance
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
				return typeof(TElBuiltInRC2SymmetricCrypto);
			}
		}
		
		static MetaClass()
		{
			fInstance = new MetaClass();
		}
		
		protected internal override bool IsAlgorithmSupported(i32 AlgID)
		{
			bool result;
			if (AlgID == 28676) {
				result = true;
			}
			else
			{
				result = false;
			}
			return result;
		}
		
		/// <summary>
		/// True only for the RC2-CBC OID, the same test the OID constructor applies before its mode
		/// check.
		/// </summary>
		protected internal override bool IsAlgorithmSupported(byte[] AlgOID)
		{
			bool result;
			if (SBUtils.__Global.CompareContent(AlgOID, SBConstants.__Global.SB_OID_RC2_CBC)) {
				result = true;
			}
			else
			{
				result = false;
			}
			return result;
		}
		
		/// <summary>
		/// Reports 16/8 for any ID. The key value is only a default, since SetKeyMaterial accepts 1
		/// to 16 bytes.
		/// </summary>
		protected internal override void GetDefaultKeyAndBlockLengths(i32 AlgID, ref i32 KeyLen, ref i32 BlockLen)
		{
			KeyLen = 16;
			BlockLen = 8;
		}
		
		protected internal override void GetDefaultKeyAndBlockLengths(byte[] OID, ref i32 KeyLen, ref i32 BlockLen)
		{
			KeyLen = 16;
			BlockLen = 8;
		}
		
		public override  object @new(i32 AlgID, TSBBuiltInSymmetricCryptoMode Mode)
		{
			object result;
			result = new TElBuiltInRC2SymmetricCrypto(AlgID, Mode);
			return result;
		}
		
		public override  object @new(byte[] AlgOID, TSBBuiltInSymmetricCryptoMode Mode)
		{
			object result;
			result = new TElBuiltInRC2SymmetricCrypto(AlgOID, Mode);
			return result;
		}
		
		public override  object @new(TSBBuiltInSymmetricCryptoMode Mode)
		{
			object result;
			result = new TElBuiltInRC2SymmetricCrypto(Mode);
			return result;
		}
	}
}

internal class TElBuiltInDESSymmetricCrypto : TElBuiltInSymmetricCrypto
{
	/// <summary>
	/// DES key schedule filled by reference; its contents differ between the encryption and
	/// decryption expansions.
	/// </summary>
	protected u32[] FKey;
	protected override void SetKeyMaterial(TElCustomCryptoKey Material)
	{
		// The IV must be absent or 8 bytes, and the key exactly 8 bytes, with null treated as
		// length 0 and rejected.
		int b;
		    switch (b = ((Material.IV) != null ? Material.IV.Length : 0))
		    {
		        case 0:
		        case 8:
		            break;
		        default:
		            throw new EElSymmetricCryptoError("Invalid key material");
		    }
		    if (((Material.Value) != null ? Material.Value.Length : 0) != 8)
		        throw new EElSymmetricCryptoError("Invalid key material");

		    base.SetKeyMaterial(Material);
	}
	
	protected override void EncryptBlock8(ref u32 B0, ref u32 B1)
	{
		SBDES.__Global.Encrypt(ref B0, ref B1, FKey);
	}
	
	/// <summary>
	/// Calls the same Encrypt routine as EncryptBlock8; only the schedule in FKey, built by
	/// ExpandKeyForDecryption, makes this decrypt. Running it after encryption expansion would
	/// apply the encryption schedule.
	/// </summary>
	protected override void DecryptBlock8(ref u32 B0, ref u32 B1)
	{
		SBDES.__Global.Encrypt(ref B0, ref B1, FKey);
	}
	
	protected override void ExpandKeyForEncryption()
	{
		// Builds the encryption-order schedule used by both block methods when encrypting.
		SBDES.__Global.ExpandKeyForEncryption(FKeyMaterial.Value, ref FKey);
	}
	
	protected override void ExpandKeyForDecryption()
	{
		// Builds the separate decryption schedule that DecryptBlock8 relies on.
		SBDES.__Global.ExpandKeyForDecryption(FKeyMaterial.Value, ref FKey);
	}
	
	protected internal static new bool IsAlgorithmSupported(i32 AlgID)
	{
		bool result;
		result = MetaClass.fInstance.IsAlgorithmSupported(AlgID);
		return result;
	}
	
	protected internal static new bool IsAlgorithmSupported(byte[] AlgOID)
	{
		bool result;
		result = MetaClass.fInstance.IsAlgorithmSupported(AlgOID);
		return result;
	}
	
	protected internal static new void GetDefaultKeyAndBlockLengths(i32 AlgID, ref i32 KeyLen, ref i32 BlockLen)
	{
		MetaClass.fInstance.GetDefaultKeyAndBlockLengths(AlgID, ref KeyLen, ref BlockLen);
	}
	
	protected internal static new void GetDefaultKeyAndBlockLengths(byte[] OID, ref i32 KeyLen, ref i32 BlockLen)
	{
		MetaClass.fInstance.GetDefaultKeyAndBlockLengths(OID, ref KeyLen, ref BlockLen);
	}
	
	/// <summary>
	/// Only ID 28674 is accepted, fixing an 8-byte block and an 8-byte key.
	/// </summary>
	public TElBuiltInDESSymmetricCrypto(i32 AlgID, TSBBuiltInSymmetricCryptoMode Mode = TSBBuiltInSymmetricCryptoMode.cmDefault)
		: base(Mode)
	{
		if (AlgID == 28674)
		{
			FBlockSize = 8;
			FKeySize = 8;
		}
		else
		{
			throw new EElSymmetricCryptoError(string.Format("Unsupported algorithm ({0})", AlgID));
		}
	}
	
	/// <summary>
	/// The base is built first. Then only an SB_OID_DES_CBC content match in CBC or default mode
	/// passes, and FOID keeps the caller's array.
	/// </summary>
	public TElBuiltInDESSymmetricCrypto(byte[] AlgOID, TSBBuiltInSymmetricCryptoMode Mode = TSBBuiltInSymmetricCryptoMode.cmDefault)
		: base(AlgOID, Mode)
	{
		if (SBUtils.__Global.CompareContent(AlgOID, SBConstants.__Global.SB_OID_DES_CBC))
		{
			if (!((Mode == TSBBuiltInSymmetricCryptoMode.cmCBC) 
				|| (Mode == TSBBuiltInSymmetricCryptoMode.cmDefault)))
				throw new EElSymmetricCryptoError("Invalid cipher mode of operation");

			FOID = AlgOID;
			FBlockSize = 8;
			FKeySize = 8;
		}
		else
		{
			throw new EElSymmetricCryptoError(string.Format("Unsupported algorithm ({0})", SBStrUtils.__Global.OIDToStr(AlgOID)));
		}
	}
	
	public TElBuiltInDESSymmetricCrypto(TSBBuiltInSymmetricCryptoMode Mode = TSBBuiltInSymmetricCryptoMode.cmDefault)
		: this(28674, Mode)
	{
	}
	
	public override TElBuiltInSymmetricCrypto.MetaClass GetMetaClass()
	{
		return MetaClass.fInstance;
	}
	public class MetaClass : TElBuiltInSymmetricCrypto.MetaClass
	{
		internal static readonly MetaClass fInstance;
		public MetaClass()
		{
		}

		public static new MetaClass Instance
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
				return typeof(TElBuiltInDESSymmetricCrypto);
			}
		}
		
		static MetaClass()
		{
			fInstance = new MetaClass();
		}
		
		protected internal override bool IsAlgorithmSupported(i32 AlgID)
		{
			bool result;
			if (AlgID == 28674) {
				result = true;
			}
			else
			{
				result = false;
			}
			return result;
		}
		
		/// <summary>
		/// Same content comparison as the OID constructor, so a true answer still leaves that
		/// constructor's mode check to pass.
		/// </summary>
		protected internal override bool IsAlgorithmSupported(byte[] AlgOID)
		{
			bool result
				= SBUtils.__Global.CompareContent(AlgOID, SBConstants.__Global.SB_OID_DES_CBC);
			return result;
		}
		
		/// <summary>
		/// Reports 8-byte key and block for any ID or OID, without checking it.
		/// </summary>
		protected internal override void GetDefaultKeyAndBlockLengths(i32 AlgID, ref i32 KeyLen, ref i32 BlockLen)
		{
			KeyLen = 8;
			BlockLen = 8;
		}
		
		protected internal override void GetDefaultKeyAndBlockLengths(byte[] OID, ref i32 KeyLen, ref i32 BlockLen)
		{
			KeyLen = 8;
			BlockLen = 8;
		}
		
		/// <summary>
		/// Factory methods return the cipher as object, and constructor exceptions pass straight
		/// through.
		/// </summary>
		public override  object @new(i32 AlgID, TSBBuiltInSymmetricCryptoMode Mode)
		{
			object result;
			result = new TElBuiltInDESSymmetricCrypto(AlgID, Mode);
			return result;
		}
		
		public override  object @new(byte[] AlgOID, TSBBuiltInSymmetricCryptoMode Mode)
		{
			object result;
			result = new TElBuiltInDESSymmetricCrypto(AlgOID, Mode);
			return result;
		}
		
		public override  object @new(TSBBuiltInSymmetricCryptoMode Mode)
		{
			object result;
			result = new TElBuiltInDESSymmetricCrypto(Mode);
			return result;
		}
	}
}

}

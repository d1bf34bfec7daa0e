using System;
using SBConstants;
using SBUtils;
using SBCryptoProv;
namespace SBCryptoProvBuiltInSym
{
	/// <summary>
	/// 3DES is a variation of Data Encryption Standard, a block cipher adopted 
	///  as an official Federal Information Processing Standard (FIPS), where each 
	///  data block is being encrypted by DES three times
	/// </summary>
	internal partial class TElBuiltIn3DESSymmetricCrypto : TElBuiltInSymmetricCrypto
	{
		/// <summary>
		/// This metaclass definition encapsulates various TElBuiltIn3DESSymmetricCrypto class 
		///  methods as well as provides constructors for the TElBuiltIn3DESSymmetricCrypto class.
		/// </summary>
		public new class MetaClass : TElBuiltInSymmetricCrypto.MetaClass 
		{
			/// <summary>
			/// Single shared metaclass instance. The static methods on
			/// TElBuiltIn3DESSymmetricCrypto and GetMetaClass both delegate to it, so it must exist
			/// before any of them run.
			/// </summary>
			internal readonly static SBCryptoProvBuiltInSym.TElBuiltIn3DESSymmetricCrypto.MetaClass fInstance;

			/// <summary>
			/// Initializes an instance of the metaclass. Only for internal use.
			/// </summary>
			public MetaClass() 
				: base()
			{
				// No extra initialization is needed
			}

			/// <summary>
			/// The static constructor runs before the first access to fInstance, so Instance never
			/// returns null.
			/// </summary>
			static MetaClass()
			{
				fInstance = new MetaClass();
			}

			public static SBCryptoProvBuiltInSym.TElBuiltIn3DESSymmetricCrypto.MetaClass Instance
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
					return typeof(SBCryptoProvBuiltInSym.TElBuiltIn3DESSymmetricCrypto);
				}
			}

			/// <summary>
			/// Accepts exactly one numeric identifier, the same one the AlgID constructor accepts.
			/// If another identifier is added here, the constructor must also accept it, or it will
			/// throw for an identifier reported as supported.
			/// </summary>
			protected internal override bool IsAlgorithmSupported(Int32 AlgID)
			{
				return AlgID == 28675;
			}

			/// <summary>
			/// The comparison is by content, so a different array holding the same OID bytes
			/// matches.
			/// </summary>
			protected internal override bool IsAlgorithmSupported(byte[] AlgOID)
			{
				bool ret = SBUtils.__Global.CompareContent(AlgOID, SBConstants.__Global.SB_OID_DES_EDE3_CBC);
				return ret;
			}

			/// <summary>
			/// The identifier is not inspected. Every input, including an unsupported one, yields
			/// 24 key bytes (three 8-byte DES keys) and 8-byte blocks.
			/// </summary>
			protected internal override void GetDefaultKeyAndBlockLengths(Int32 AlgID, ref Int32 KeyLen, ref Int32 BlockLen)
			{
				KeyLen = 24;
				BlockLen = 8;
			}

			/// <summary>
			/// As with the numeric overload, the OID is ignored and the fixed 3DES lengths are
			/// always reported.
			/// </summary>
			protected internal override void GetDefaultKeyAndBlockLengths(byte[] OID, ref Int32 KeyLen, ref Int32 BlockLen)
			{
				KeyLen = 24;
				BlockLen = 8;
			}

			/// <summary>
			/// Creates a new instance of TElBuiltIn3DESSymmetricCrypto
			/// </summary>
			/// <param name="AlgID">See the AlgID property for details</param>
			/// <param name="Mode">See the Mode property for details</param>
			/// <returns>A new instance of TElBuiltIn3DESSymmetricCrypto</returns>
			public override Object @new(Int32 AlgID, TSBBuiltInSymmetricCryptoMode Mode)
			{
				// Throws EElSymmetricCryptoError for any identifier other than the one
				// IsAlgorithmSupported accepts.
				return new TElBuiltIn3DESSymmetricCrypto(AlgID, Mode);
			}

			/// <summary>
			/// Creates a new instance of TElBuiltIn3DESSymmetricCrypto
			/// </summary>
			/// <param name="AlgOID">See the AlgOID property for details</param>
			/// <param name="Mode">See the Mode property for details</param>
			/// <returns>A new instance of TElBuiltIn3DESSymmetricCrypto</returns>
			public override Object @new(byte[] AlgOID, TSBBuiltInSymmetricCryptoMode Mode)
			{
				// Throws for an OID other than the DES-EDE3-CBC one, and for a Mode other than CBC
				// or default.
				return new TElBuiltIn3DESSymmetricCrypto(AlgOID, Mode);
			}

			/// <summary>
			/// Creates a new instance of TElBuiltIn3DESSymmetricCrypto.
			/// </summary>
			/// <param name="Mode">A chaining mode to be used with the cipher.</param>
			/// <returns>A new instance of TElBuiltIn3DESSymmetricCrypto</returns>
			public override Object @new(TSBBuiltInSymmetricCryptoMode Mode)
			{
				// Uses the single supported 3DES identifier.
				return new TElBuiltIn3DESSymmetricCrypto(Mode);
			}
		}
	}

	/// <summary>
	/// Camellia is a block cipher similar to AES. 
	///  Camellia provides key sizes of 128, 192 and 256 bits.
	/// </summary>
	internal partial class TElBuiltInCamelliaSymmetricCrypto : TElBuiltInSymmetricCrypto
	{
		/// <summary>
		/// This metaclass definition encapsulates various TElBuiltInCamelliaSymmetricCrypto class 
		///  methods as well as provides constructors for the TElBuiltInCamelliaSymmetricCrypto class.
		/// </summary>
		public new class MetaClass : TElBuiltInSymmetricCrypto.MetaClass 
		{
			/// <summary>
			/// Shared Camellia metaclass instance, created once by the static constructor and
			/// returned by Instance and GetMetaClass.
			/// </summary>
			internal readonly static SBCryptoProvBuiltInSym.TElBuiltInCamelliaSymmetricCrypto.MetaClass fInstance;

			/// <summary>
			/// Initializes an instance of the metaclass. Only for internal use.
			/// </summary>
			public MetaClass() 
				: base()
			{
				// No extra initialization is needed
			}

			static MetaClass()
			{
				fInstance = new MetaClass();
			}

			public static SBCryptoProvBuiltInSym.TElBuiltInCamelliaSymmetricCrypto.MetaClass Instance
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
					return typeof(SBCryptoProvBuiltInSym.TElBuiltInCamelliaSymmetricCrypto);
				}
			}

			/// <summary>
			/// Four identifiers are accepted. One (28690) carries no key size, and three fix the
			/// key at 16, 24 or 32 bytes. The set must match the switch in the AlgID constructor.
			/// </summary>
			protected internal override bool IsAlgorithmSupported(Int32 AlgID)
			{
				return ((AlgID == 28690) || (AlgID == 28697) || (AlgID == 28698) || (AlgID == 28699));
			}

			protected internal override bool IsAlgorithmSupported(byte[] AlgOID)
			{
				bool ret = (SBUtils.__Global.CompareContent(AlgOID, SBConstants.__Global.SB_OID_CAMELLIA128_CBC) || SBUtils.__Global.CompareContent(AlgOID, SBConstants.__Global.SB_OID_CAMELLIA192_CBC) || SBUtils.__Global.CompareContent(AlgOID, SBConstants.__Global.SB_OID_CAMELLIA256_CBC));
				return ret;
			}

			/// <summary>
			/// An identifier without a fixed key size, including 28690, yields KeyLen 0. BlockLen
			/// is always 16, even for identifiers this class does not support.
			/// </summary>
			protected internal override void GetDefaultKeyAndBlockLengths(Int32 AlgID, ref Int32 KeyLen, ref Int32 BlockLen)
			{
				// Key lengths are in bytes. For example, 16 bytes is 128 bits and 32 bytes is 256
				// bits.
				if (AlgID == 28697)
				{
					KeyLen = 16;
				}
				else if (AlgID == 28698)
				{
					KeyLen = 24;
				}
				else if (AlgID == 28699)
				{
					KeyLen = 32;
				}
				else
					KeyLen = 0;

				BlockLen = 16;
			}

			/// <summary>
			/// An unrecognised OID yields KeyLen 0. BlockLen is still reported as 16.
			/// </summary>
			protected internal override void GetDefaultKeyAndBlockLengths(byte[] OID, ref Int32 KeyLen, ref Int32 BlockLen)
			{
				if (SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_CAMELLIA128_CBC))
				{
					KeyLen = 16;
				}
				else
				if (SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_CAMELLIA192_CBC))
				{
					KeyLen = 24;
				}
				else
				if (SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_CAMELLIA256_CBC))
				{
					KeyLen = 32;
				}
				else
					KeyLen = 0;

				BlockLen = 16;
			}

			/// <summary>
			/// Creates a new instance of TElBuiltInCamelliaSymmetricCrypto
			/// </summary>
			/// <param name="AlgID">See the AlgID property for details</param>
			/// <param name="Mode">See the Mode property for details</param>
			/// <returns>A new instance of TElBuiltInCamelliaSymmetricCrypto</returns>
			public override Object @new(Int32 AlgID, TSBBuiltInSymmetricCryptoMode Mode)
			{
				// An identifier outside the four accepted ones throws in the constructor.
				return new TElBuiltInCamelliaSymmetricCrypto(AlgID, Mode);
			}

			/// <summary>
			/// Creates a new instance of TElBuiltInCamelliaSymmetricCrypto
			/// </summary>
			/// <param name="AlgOID">See the AlgOID property for details</param>
			/// <param name="Mode">See the Mode property for details</param>
			/// <returns>A new instance of TElBuiltInCamelliaSymmetricCrypto</returns>
			public override Object @new(byte[] AlgOID, TSBBuiltInSymmetricCryptoMode Mode)
			{
				return new TElBuiltInCamelliaSymmetricCrypto(AlgOID, Mode);
			}

			/// <summary>
			/// Creates a new instance of TElBuiltInCamelliaSymmetricCrypto.
			/// </summary>
			/// <param name="Mode">A chaining mode to be used with the cipher.</param>
			/// <returns>A new instance of TElBuiltInCamelliaSymmetricCrypto</returns>
			public override Object @new(TSBBuiltInSymmetricCryptoMode Mode)
			{
				// Uses the identifier without a fixed key size, so the key length is taken from
				// whatever key material is supplied later.
				return new TElBuiltInCamelliaSymmetricCrypto(Mode);
			}

		}
	}

	/// <summary>
	/// Serpent is a block cipher that encrypts 128-bit blocks with 128-, 192-, or 256-bit keys. 
	///  It was one of the five finalists of the Advanced Encryption Standard competition.
	/// </summary>
	internal partial class TElBuiltInSerpentSymmetricCrypto : TElBuiltInSymmetricCrypto
	{
		/// <summary>
		/// This metaclass definition encapsulates various TElBuiltInSerpentSymmetricCrypto class 
		///  methods as well as provides constructors for the TElBuiltInSerpentSymmetricCrypto class.
		/// </summary>
		public new class MetaClass : TElBuiltInSymmetricCrypto.MetaClass 
		{
			/// <summary>
			/// Shared Serpent metaclass instance, created once by the static constructor.
			/// </summary>
			internal readonly static SBCryptoProvBuiltInSym.TElBuiltInSerpentSymmetricCrypto.MetaClass fInstance;

			/// <summary>
			/// Initializes an instance of the metaclass. Only for internal use.
			/// </summary>
			public MetaClass() 
				: base()
			{
				// No extra initialization is needed
			}

			static MetaClass()
			{
				fInstance = new MetaClass();
			}

			public static SBCryptoProvBuiltInSym.TElBuiltInSerpentSymmetricCrypto.MetaClass Instance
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
					return typeof(SBCryptoProvBuiltInSym.TElBuiltInSerpentSymmetricCrypto);
				}
			}

			protected internal override bool IsAlgorithmSupported(Int32 AlgID)
			{
				// 28693 has no fixed key size. The other three fix the key at 16, 24 or 32 bytes
				// and match the AlgID constructor's switch.
				return ((AlgID == 28693) || (AlgID == 28700) || (AlgID == 28701) || (AlgID == 28702));
			}

			protected internal override bool IsAlgorithmSupported(byte[] AlgOID)
			{
				bool ret = (SBUtils.__Global.CompareContent(AlgOID, SBConstants.__Global.SB_OID_SERPENT128_CBC) || SBUtils.__Global.CompareContent(AlgOID, SBConstants.__Global.SB_OID_SERPENT192_CBC) || SBUtils.__Global.CompareContent(AlgOID, SBConstants.__Global.SB_OID_SERPENT256_CBC));
				return ret;
			}

			protected internal override void GetDefaultKeyAndBlockLengths(Int32 AlgID, ref Int32 KeyLen, ref Int32 BlockLen)
			{
				// Unlike Camellia, an unknown identifier reports BlockLen 0 here. Only 28693 gets
				// 16 bytes together with KeyLen 0.
				switch (AlgID)
				{
					case 28700: 
						KeyLen = 16; 
						BlockLen = 16; 
						break;
					case 28701: 
						KeyLen = 24; 
						BlockLen = 16; 
						break;
					case 28702: 
						KeyLen = 32; 
						BlockLen = 16; 
						break;
					default:
						KeyLen = 0;
						// 28693 is supported but has no fixed key length, so only the block length
						// is reported for it.
						BlockLen = AlgID == 28693 ? 16 : 0;
						break;
				}
			}

			/// <summary>
			/// An OID that matches none of the three Serpent OIDs reports both lengths as 0.
			/// </summary>
			protected internal override void GetDefaultKeyAndBlockLengths(byte[] OID, ref Int32 KeyLen, ref Int32 BlockLen)
			{
				if (SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_SERPENT128_CBC))
				{
					KeyLen = 16;
					BlockLen = 16;
				} 
				else
				if (SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_SERPENT192_CBC))
				{
					KeyLen = 24;
					BlockLen = 16;
				} 
				else
				if (SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_SERPENT256_CBC))
				{
					KeyLen = 32;
					BlockLen = 16;
				} 
				else {
					KeyLen = 0;
					BlockLen = 0;
				}
			}

			/// <summary>
			/// Creates a new instance of TElBuiltInSerpentSymmetricCrypto
			/// </summary>
			/// <param name="AlgID">See the AlgID property for details</param>
			/// <param name="Mode">See the Mode property for details</param>
			/// <returns>A new instance of TElBuiltInSerpentSymmetricCrypto</returns>
			public override Object @new(Int32 AlgID, TSBBuiltInSymmetricCryptoMode Mode)
			{
				return new TElBuiltInSerpentSymmetricCrypto(AlgID, Mode);
			}

			/// <summary>
			/// Creates a new instance of TElBuiltInSerpentSymmetricCrypto
			/// </summary>
			/// <param name="AlgOID">See the AlgOID property for details</param>
			/// <param name="Mode">See the Mode property for details</param>
			/// <returns>A new instance of TElBuiltInSerpentSymmetricCrypto</returns>
			public override Object @new(byte[] AlgOID, TSBBuiltInSymmetricCryptoMode Mode)
			{
				return new TElBuiltInSerpentSymmetricCrypto(AlgOID, Mode);
			}

			/// <summary>
			/// Creates a new instance of TElBuiltInSerpentSymmetricCrypto.
			/// </summary>
			/// <param name="Mode">A chaining mode to be used with the cipher.</param>
			/// <returns>A new instance of TElBuiltInSerpentSymmetricCrypto</returns>
			public override Object @new(TSBBuiltInSymmetricCryptoMode Mode)
			{
				// Delegates to the AlgID constructor with 28700, so the key size is fixed at 16
				// bytes.
				return new TElBuiltInSerpentSymmetricCrypto(Mode);
			}

		}
	}
}

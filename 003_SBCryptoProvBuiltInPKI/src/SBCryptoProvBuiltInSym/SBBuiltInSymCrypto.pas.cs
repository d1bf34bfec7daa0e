/*
 * Defines the provider's symmetric-crypto exception and two built-in block ciphers, AES and
 * Blowfish, both derived from TElBuiltInSymmetricCrypto. Each cipher checks key material in
 * SetKeyMaterial and builds its key schedule in ExpandKeyForEncryption or ExpandKeyForDecryption.
 * It then transforms one block of 32-bit words per call in its block overrides. Both ciphers
 * accept a numeric algorithm ID or a CBC OID, and the OID form allows only cmCBC or cmDefault
 * mode. A nested MetaClass per cipher holds one static instance that answers support and
 * default-length queries and creates objects via @new, and the static helpers forward to it.
 */
using System;
namespace SBCryptoProvBuiltInSym
{
using System.Runtime.InteropServices;
	using System.Runtime.CompilerServices;
	using SBAES;
	using SBCryptoProvBuiltIn;
	using SBBlowfish;
	using SBUtils;
	using SBConstants;
	using SBCryptoProv;
	
	/// <summary>
	/// Raised for bad key material, unsupported algorithms and invalid modes, both by the ciphers
	/// here and by the GOST wrapper. All overloads pass straight through to the base error; the
	/// Code overloads carry a numeric error code.
	/// </summary>
	[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
	public class EElSymmetricCryptoError : ESecureBlackboxError
	{
		
		public EElSymmetricCryptoError(string Message) : base(Message)
		{
		}
		
		public EElSymmetricCryptoError(string Message, int Code, int Fake = 0) : base(Message, Code, Fake)
		{
		}
		
		public EElSymmetricCryptoError(string Message, int Code, bool InsertCodeToErrorMessage, int Fake = 0) : base(Message, Code, InsertCodeToErrorMessage, Fake)
		{
		}
	}
	
	/// <summary>
	/// AES with 16-, 24- or 32-byte keys. FKeySize selects both the round function and the schedule
	/// array used for each block.
	/// </summary>
	[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
	internal class TElBuiltInAESSymmetricCrypto : TElBuiltInSymmetricCrypto
	{
		
		/// <summary>
		/// One expanded round-key array per key length, each filled by the key expansion branch
		/// whose FKeySize it matches.
		/// </summary>
		protected uint[] FKey128;
		
		protected uint[] FKey192;
		
		protected uint[] FKey256;
		
		/// <summary>
		/// The IV must be 0 or 16 bytes and the key 16, 24 or 32 bytes. A null key counts as length
		/// 0 and so fails the key check.
		/// </summary>
		protected override void SetKeyMaterial(TElCustomCryptoKey Material)
		{
			int ivLengthValid = 0;
			int keyLengthValid = 0;
			if ((Material.IV == null ? 0 : ((System.Array)Material.IV).Length) == 0 || (Material.IV == null ? 0 : ((System.Array)Material.IV).Length) == 16)
				ivLengthValid = 1;
			if (ivLengthValid == 0)
				throw new EElSymmetricCryptoError("Invalid key material");
			// Only the three AES key lengths set the flag; for example, a 20-byte key leaves it at
			// 0 and throws below.
			switch ((Material.Value == null ? 0 : ((System.Array)Material.Value).Length))
			{
				case 16:
				case 24:
				case 32:
					keyLengthValid = 1;
					break;
			}
			if (keyLengthValid == 0)
				throw new EElSymmetricCryptoError("Invalid key material");
			base.SetKeyMaterial(Material);
		}
		
		/// <summary>
		/// FKeySize, set by the constructors to 16, 24 or 32, picks the matching round function and
		/// schedule for this block.
		/// </summary>
		protected override void EncryptBlock16(ref uint B0, ref uint B1, ref uint B2, ref uint B3)
		{
			if (FKeySize == 16)
			{
				SBAES.__Global.Encrypt128(ref B0, ref B1, ref B2, ref B3, FKey128);
			}
			else if (FKeySize == 24)
			{
				SBAES.__Global.Encrypt192(ref B0, ref B1, ref B2, ref B3, FKey192);
			}
			else if (FKeySize == 32)
			{
				SBAES.__Global.Encrypt256(ref B0, ref B1, ref B2, ref B3, FKey256);
			}
		}
		
		/// <summary>
		/// Mirrors EncryptBlock16, but uses the arrays that ExpandKeyForDecryption has converted.
		/// </summary>
		protected override void DecryptBlock16(ref uint B0, ref uint B1, ref uint B2, ref uint B3)
		{
			if (FKeySize == 16)
			{
				SBAES.__Global.Decrypt128(ref B0, ref B1, ref B2, ref B3, FKey128);
			}
			else if (FKeySize == 24)
			{
				SBAES.__Global.Decrypt192(ref B0, ref B1, ref B2, ref B3, FKey192);
			}
			else if (FKeySize == 32)
			{
				SBAES.__Global.Decrypt256(ref B0, ref B1, ref B2, ref B3, FKey256);
			}
		}
		
		/// <summary>
		/// Builds only the encryption schedule for the constructor's key size, leaving the other
		/// two arrays as they were.
		/// </summary>
		protected override void ExpandKeyForEncryption()
		{
			if (FKeySize == 16)
			{
				SBAES.__Global.ExpandKeyForEncryption128(FKeyMaterial.Value, out FKey128);
			}
			else if (FKeySize == 24)
			{
				SBAES.__Global.ExpandKeyForEncryption192(FKeyMaterial.Value, out FKey192);
			}
			else if (FKeySize == 32)
			{
				SBAES.__Global.ExpandKeyForEncryption256(FKeyMaterial.Value, out FKey256);
			}
		}
		
		/// <summary>
		/// The decryption schedule is derived in place from the encryption schedule: each branch
		/// first expands for encryption, then converts that same array.
		/// </summary>
		protected override void ExpandKeyForDecryption()
		{
			if (FKeySize == 16)
			{
				SBAES.__Global.ExpandKeyForEncryption128(FKeyMaterial.Value, out FKey128);
				SBAES.__Global.ExpandKeyForDecryption128(ref FKey128);
			}
			else if (FKeySize == 24)
			{
				SBAES.__Global.ExpandKeyForEncryption192(FKeyMaterial.Value, out FKey192);
				SBAES.__Global.ExpandKeyForDecryption192(ref FKey192);
			}
			else if (FKeySize == 32)
			{
				SBAES.__Global.ExpandKeyForEncryption256(FKeyMaterial.Value, out FKey256);
				SBAES.__Global.ExpandKeyForDecryption256(ref FKey256);
			}
		}
		
		protected internal static bool IsAlgorithmSupported(int AlgID)
		{
			return TElBuiltInAESSymmetricCrypto.MetaClass.fInstance.IsAlgorithmSupported(AlgID);
		}
		
		protected internal static bool IsAlgorithmSupported(byte[] AlgOID)
		{
			return TElBuiltInAESSymmetricCrypto.MetaClass.fInstance.IsAlgorithmSupported(AlgOID);
		}
		
		protected internal static void GetDefaultKeyAndBlockLengths(int AlgID, ref int KeyLen, ref int BlockLen)
		{
			TElBuiltInAESSymmetricCrypto.MetaClass.fInstance.GetDefaultKeyAndBlockLengths(AlgID, ref KeyLen, ref BlockLen);
		}
		
		protected internal static void GetDefaultKeyAndBlockLengths(byte[] OID, ref int KeyLen, ref int BlockLen)
		{
			TElBuiltInAESSymmetricCrypto.MetaClass.fInstance.GetDefaultKeyAndBlockLengths(OID, ref KeyLen, ref BlockLen);
		}
		
		/// <summary>
		/// IDs 28677, 28678 and 28679 select 16-, 24- and 32-byte keys, and the block size is 16 in
		/// every case.
		/// </summary>
		public TElBuiltInAESSymmetricCrypto(int AlgID, TSBBuiltInSymmetricCryptoMode Mode = TSBBuiltInSymmetricCryptoMode.cmDefault) : base(Mode)
		{
			if (AlgID == 28677)
			{
				FKeySize = 16;
			}
			else if (AlgID == 28678)
			{
				FKeySize = 24;
			}
			else if (AlgID == 28679)
			{
				FKeySize = 32;
			}
			else
			{
				throw new EElSymmetricCryptoError(string.Format("Unsupported algorithm ({0})", AlgID));
			}
			FBlockSize = 16;
		}
		
		/// <summary>
		/// Each AES OID fixes the key size and permits only cmCBC or cmDefault. Any other mode
		/// throws before FOID is set.
		/// </summary>
		public TElBuiltInAESSymmetricCrypto(byte[] AlgOID, TSBBuiltInSymmetricCryptoMode Mode = TSBBuiltInSymmetricCryptoMode.cmDefault) : base(Mode)
		{
			int modeValid128 = 0;
			int modeValid192 = 0;
			int modeValid256 = 0;
			if (SBUtils.__Global.CompareContent(AlgOID, SBConstants.__Global.SB_OID_AES128_CBC))
			{
				if (Mode == TSBBuiltInSymmetricCryptoMode.cmCBC || Mode == TSBBuiltInSymmetricCryptoMode.cmDefault)
					modeValid128 = 1;
				if (modeValid128 == 0)
				{
					throw new EElSymmetricCryptoError("Invalid cipher mode of operation");
				}
				FOID = AlgOID;
				FKeySize = 16;
			}
			else if (SBUtils.__Global.CompareContent(AlgOID, SBConstants.__Global.SB_OID_AES192_CBC))
			{
				if (Mode == TSBBuiltInSymmetricCryptoMode.cmCBC || Mode == TSBBuiltInSymmetricCryptoMode.cmDefault)
					modeValid192 = 1;
				if (modeValid192 == 0)
				{
					throw new EElSymmetricCryptoError("Invalid cipher mode of operation");
				}
				FOID = AlgOID;
				FKeySize = 24;
			}
			else if (SBUtils.__Global.CompareContent(AlgOID, SBConstants.__Global.SB_OID_AES256_CBC))
			{
				if (Mode == TSBBuiltInSymmetricCryptoMode.cmCBC || Mode == TSBBuiltInSymmetricCryptoMode.cmDefault)
					modeValid256 = 1;
				if (modeValid256 == 0)
				{
					throw new EElSymmetricCryptoError("Invalid cipher mode of operation");
				}
				FOID = AlgOID;
				FKeySize = 32;
			}
			else
			{
				throw new EElSymmetricCryptoError(string.Format("Unsupported algorithm ({0})", SBStrUtils.__Global.OIDToStr(AlgOID)));
			}
			FBlockSize = 16;
		}
		
		/// <summary>
		/// The default constructor uses ID 28677, which gives a 16-byte key.
		/// </summary>
		public TElBuiltInAESSymmetricCrypto(TSBBuiltInSymmetricCryptoMode Mode = TSBBuiltInSymmetricCryptoMode.cmDefault) : this(28677, Mode)
		{
		}
		
		public override TElBuiltInSymmetricCrypto.MetaClass GetMetaClass()
		{
			return TElBuiltInAESSymmetricCrypto.MetaClass.fInstance;
		}
		
		[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
		public new class MetaClass : TElBuiltInSymmetricCrypto.MetaClass
		{
			
			internal static readonly TElBuiltInAESSymmetricCrypto.MetaClass fInstance;
			
			public MetaClass() : base()
			{
			}
			
			public static new TElBuiltInAESSymmetricCrypto.MetaClass Instance
			{
				get
				{
					return fInstance;
				}
			}
			
			public override System.Type ActualType
			{
				get
				{
					return typeof(TElBuiltInAESSymmetricCrypto);
				}
			}
			
			static MetaClass()
			{
				fInstance = new TElBuiltInAESSymmetricCrypto.MetaClass();
			}
			
			/// <summary>
			/// Accepts exactly the three IDs the constructor handles.
			/// </summary>
			protected internal override bool IsAlgorithmSupported(int AlgID)
			{
				return (AlgID == 28677 || AlgID == 28678 || AlgID == 28679);
			}
			
			protected internal override bool IsAlgorithmSupported(byte[] AlgOID)
			{
				return (SBUtils.__Global.CompareContent(AlgOID, SBConstants.__Global.SB_OID_AES128_CBC) || SBUtils.__Global.CompareContent(AlgOID, SBConstants.__Global.SB_OID_AES192_CBC) || SBUtils.__Global.CompareContent(AlgOID, SBConstants.__Global.SB_OID_AES256_CBC));
			}
			
			/// <summary>
			/// Maps each supported ID to its lengths; for example, 28678 gives KeyLen 24 and
			/// BlockLen 16. Unknown IDs get 0 for both rather than an exception.
			/// </summary>
			protected internal override void GetDefaultKeyAndBlockLengths(int AlgID, ref int KeyLen, ref int BlockLen)
			{
				switch (AlgID)
				{
					case 28677:
						KeyLen = 16;
						BlockLen = 16;
						
						break;
					case 28678:
						KeyLen = 24;
						BlockLen = 16;
						
						break;
					case 28679:
						KeyLen = 32;
						BlockLen = 16;
						
						break;
					default:
						KeyLen = 0;
						BlockLen = 0;
						
						break;
				}
			}
			
			/// <summary>
			/// Same mapping by OID, with 0 and 0 for an OID that matches none of the three.
			/// </summary>
			protected internal override void GetDefaultKeyAndBlockLengths(byte[] OID, ref int KeyLen, ref int BlockLen)
			{
				if (SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_AES128_CBC))
				{
					KeyLen = 16;
					BlockLen = 16;
				}
				else if (SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_AES192_CBC))
				{
					KeyLen = 24;
					BlockLen = 16;
				}
				else if (SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_AES256_CBC))
				{
					KeyLen = 32;
					BlockLen = 16;
				}
				else
				{
					KeyLen = 0;
					BlockLen = 0;
				}
			}
			
			public override System.Object @new(int AlgID, TSBBuiltInSymmetricCryptoMode Mode)
			{
				return new TElBuiltInAESSymmetricCrypto(AlgID, Mode);
			}
			
			public override System.Object @new(byte[] AlgOID, TSBBuiltInSymmetricCryptoMode Mode)
			{
				return new TElBuiltInAESSymmetricCrypto(AlgOID, Mode);
			}
			
			public override System.Object @new(TSBBuiltInSymmetricCryptoMode Mode)
			{
				return new TElBuiltInAESSymmetricCrypto(Mode);
			}
		}
	}
	
	/// <summary>
	/// Blowfish with 8-byte blocks. Encryption runs through the SBBlowfish context, while
	/// decryption uses a BouncyCastle BlowfishEngine keyed with the same bytes.
	/// ExpandKeyForDecryption therefore has to run before DecryptBlock8 is called.
	/// </summary>
	[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
	internal class TElBuiltInBlowfishSymmetricCrypto : TElBuiltInSymmetricCrypto
	{
		
		/// <summary>
		/// Key schedule built by SBBlowfish.Initialize, which both expansion methods fill.
		/// </summary>
		protected TSBBlowfishContext FContext;
		
		/// <summary>
		/// Requires an IV of 0 or 8 bytes and a key of 4 to 56 bytes inclusive; for example, a
		/// 3-byte or a 57-byte key throws.
		/// </summary>
		protected override void SetKeyMaterial(TElCustomCryptoKey Material)
		{
			int ivLengthValid = 0;
			if ((Material.IV == null ? 0 : ((System.Array)Material.IV).Length) == 0 || (Material.IV == null ? 0 : ((System.Array)Material.IV).Length) == 8)
				ivLengthValid = 1;
			if (ivLengthValid == 0)
				throw new EElSymmetricCryptoError("Invalid key material");
			if ((Material.Value == null ? 0 : ((System.Array)Material.Value).Length) < 4 || (Material.Value == null ? 0 : ((System.Array)Material.Value).Length) > 56)
				throw new EElSymmetricCryptoError("Invalid key material");
			base.SetKeyMaterial(Material);
		}
		
		protected override void ExpandKeyForEncryption()
		{
			SBBlowfish.__Global.Initialize(ref FContext, FKeyMaterial.Value);
		}
		
		protected override void ExpandKeyForDecryption()
		{
			SBBlowfish.__Global.Initialize(ref FContext, FKeyMaterial.Value);
			// A new engine is created on each decryption expansion, and Init with false selects
			// the decrypt direction.
			FDecryptEngine = new Org.BouncyCastle.Crypto.Engines.BlowfishEngine();
			FDecryptEngine.Init(false, new Org.BouncyCastle.Crypto.Parameters.KeyParameter(FKeyMaterial.Value));
		}

		/// <summary>
		/// The inverse cipher, which the Blowfish unit does not hold.
		/// </summary>
		Org.BouncyCastle.Crypto.IBlockCipher FDecryptEngine;

		/// <summary>
		/// The block words are read least significant byte first; Blowfish's halves are
		/// big-endian, so each word is byte-swapped on the way in and out.
		/// </summary>
		protected override void EncryptBlock8(ref uint B0, ref uint B1)
		{
			uint L = System.Buffers.Binary.BinaryPrimitives.ReverseEndianness(B0);
			uint R = System.Buffers.Binary.BinaryPrimitives.ReverseEndianness(B1);
			SBBlowfish.__Global.EncryptBlock(ref FContext, ref L, ref R);
			// Swapping back returns the halves to the caller's word layout.
			B0 = System.Buffers.Binary.BinaryPrimitives.ReverseEndianness(L);
			B1 = System.Buffers.Binary.BinaryPrimitives.ReverseEndianness(R);
		}

		/// <summary>
		/// Works on bytes rather than words. UIntsToBlock8 and BlockToUInts8 do the packing, and
		/// the engine transforms the single 8-byte buffer in place.
		/// </summary>
		protected override void DecryptBlock8(ref uint B0, ref uint B1)
		{
			byte[] Block = new byte[8];
			UIntsToBlock8(B0, B1, Block);
			FDecryptEngine.ProcessBlock(Block, 0, Block, 0);
			SBUtils.__Global.BlockToUInts8(Block, ref B0, ref B1);
		}
		
		protected internal static bool IsAlgorithmSupported(int AlgID)
		{
			return TElBuiltInBlowfishSymmetricCrypto.MetaClass.fInstance.IsAlgorithmSupported(AlgID);
		}
		
		protected internal static bool IsAlgorithmSupported(byte[] AlgOID)
		{
			return TElBuiltInBlowfishSymmetricCrypto.MetaClass.fInstance.IsAlgorithmSupported(AlgOID);
		}
		
		protected internal static void GetDefaultKeyAndBlockLengths(int AlgID, ref int KeyLen, ref int BlockLen)
		{
			TElBuiltInBlowfishSymmetricCrypto.MetaClass.fInstance.GetDefaultKeyAndBlockLengths(AlgID, ref KeyLen, ref BlockLen);
		}
		
		protected internal static void GetDefaultKeyAndBlockLengths(byte[] OID, ref int KeyLen, ref int BlockLen)
		{
			TElBuiltInBlowfishSymmetricCrypto.MetaClass.fInstance.GetDefaultKeyAndBlockLengths(OID, ref KeyLen, ref BlockLen);
		}
		
		/// <summary>
		/// Only ID 28688 is accepted, with 8-byte blocks.
		/// </summary>
		public TElBuiltInBlowfishSymmetricCrypto(int AlgID, TSBBuiltInSymmetricCryptoMode Mode = TSBBuiltInSymmetricCryptoMode.cmDefault) : base(Mode)
		{
			if (AlgID == 28688)
			{
				FBlockSize = 8;
			}
			else
			{
				throw new EElSymmetricCryptoError(string.Format("Unsupported algorithm ({0})", AlgID));
			}
		}
		
		/// <summary>
		/// Unlike the other constructors, this one passes the OID to the base constructor as well.
		/// Only the Blowfish CBC OID with cmCBC or cmDefault is accepted, and it sets 8-byte blocks
		/// and a 16-byte key size.
		/// </summary>
		public TElBuiltInBlowfishSymmetricCrypto(byte[] AlgOID, TSBBuiltInSymmetricCryptoMode Mode = TSBBuiltInSymmetricCryptoMode.cmDefault) : base(AlgOID, Mode)
		{
			int modeValid = 0;
			if (SBUtils.__Global.CompareContent(AlgOID, SBConstants.__Global.SB_OID_BLOWFISH_CBC))
			{
				if (Mode == TSBBuiltInSymmetricCryptoMode.cmCBC || Mode == TSBBuiltInSymmetricCryptoMode.cmDefault)
					modeValid = 1;
				if (modeValid == 0)
				{
					throw new EElSymmetricCryptoError("Invalid cipher mode of operation");
				}
				FOID = AlgOID;
				FBlockSize = 8;
				FKeySize = 16;
			}
			else
			{
				throw new EElSymmetricCryptoError(string.Format("Unsupported algorithm ({0})", SBStrUtils.__Global.OIDToStr(AlgOID)));
			}
		}
		
		/// <summary>
		/// The default constructor is the ID 28688 path.
		/// </summary>
		public TElBuiltInBlowfishSymmetricCrypto(TSBBuiltInSymmetricCryptoMode Mode = TSBBuiltInSymmetricCryptoMode.cmDefault) : this(28688, Mode)
		{
		}
		
		public override TElBuiltInSymmetricCrypto.MetaClass GetMetaClass()
		{
			return TElBuiltInBlowfishSymmetricCrypto.MetaClass.fInstance;
		}
		
		[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
		public new class MetaClass : TElBuiltInSymmetricCrypto.MetaClass
		{
			
			internal static readonly TElBuiltInBlowfishSymmetricCrypto.MetaClass fInstance;
			
			public MetaClass() : base()
			{
			}
			
			public static new TElBuiltInBlowfishSymmetricCrypto.MetaClass Instance
			{
				get
				{
					return fInstance;
				}
			}
			
			public override System.Type ActualType
			{
				get
				{
					return typeof(TElBuiltInBlowfishSymmetricCrypto);
				}
			}
			
			static MetaClass()
			{
				fInstance = new TElBuiltInBlowfishSymmetricCrypto.MetaClass();
			}
			
			protected internal override bool IsAlgorithmSupported(int AlgID)
			{
				return (AlgID == 28688);
			}
			
			protected internal override bool IsAlgorithmSupported(byte[] AlgOID)
			{
				return SBUtils.__Global.CompareContent(AlgOID, SBConstants.__Global.SB_OID_BLOWFISH_CBC);
			}
			
			/// <summary>
			/// Returns 16 and 8 for any ID or OID, whether supported or not.
			/// </summary>
			protected internal override void GetDefaultKeyAndBlockLengths(int AlgID, ref int KeyLen, ref int BlockLen)
			{
				KeyLen = 16;
				BlockLen = 8;
			}
			
			protected internal override void GetDefaultKeyAndBlockLengths(byte[] OID, ref int KeyLen, ref int BlockLen)
			{
				KeyLen = 16;
				BlockLen = 8;
			}
			
			public override System.Object @new(int AlgID, TSBBuiltInSymmetricCryptoMode Mode)
			{
				return new TElBuiltInBlowfishSymmetricCrypto(AlgID, Mode);
			}
			
			public override System.Object @new(byte[] AlgOID, TSBBuiltInSymmetricCryptoMode Mode)
			{
				return new TElBuiltInBlowfishSymmetricCrypto(AlgOID, Mode);
			}
			
			public override System.Object @new(TSBBuiltInSymmetricCryptoMode Mode)
			{
				return new TElBuiltInBlowfishSymmetricCrypto(Mode);
			}
		}
	}
}

/*
 * Implements two built-in ciphers with 16-byte blocks on top of TElBuiltInSymmetricCrypto. One
 * hands each block to SeedCoding together with the raw 16-byte key; the other runs Rabbit_Cipher
 * over a keyed context. Each class is chosen by a numeric algorithm ID or by an OID. A nested
 * singleton MetaClass answers whether an ID or OID is supported, reports 16-byte key and block
 * lengths, and constructs instances. Key material arrives through SetKeyMaterial, which checks
 * lengths and stores the key or keys the context before calling the base implementation; the block
 * methods then use that stored state.
 */
using System;
using System.Runtime.InteropServices;
using SBSeed;
using SBRabbit;

namespace SBCryptoProvBuiltInSym
{
	/// <summary>
	/// Keeps the 16-byte key in FKey with no separate key schedule: both expand methods are empty,
	/// and SeedCoding receives FKey for every block.
	/// </summary>
	[StructLayout(LayoutKind.Auto, CharSet=CharSet.Auto)]
	internal class TElBuiltInSEEDSymmetricCrypto : TElBuiltInSymmetricCrypto
	{
		protected byte[] FKey = new byte[16];
		
		/// <summary>
		/// Accepts exactly 16 key bytes; a null value counts as length 0 and is rejected. The bytes
		/// are moved into FKey before the material is passed to the base class.
		/// </summary>
		protected override void SetKeyMaterial(SBCryptoProv.TElCustomCryptoKey Material){
			if (((Material.Value != null) ? Material.Value.Length : 0) != 16){
				throw new EElSymmetricCryptoError("Invalid key material");
			}
			
			SBUtils.__Global.Move(Material.Value, 0, FKey, 0, 16);
			base.SetKeyMaterial(Material);
		}
		
		/// <summary>
		/// Only algorithm ID 28704 is accepted; any other ID throws.
		/// </summary>
		public TElBuiltInSEEDSymmetricCrypto(int AlgID, TSBBuiltInSymmetricCryptoMode Mode = TSBBuiltInSymmetricCryptoMode.cmDefault) : base(Mode){
			if (AlgID == 28704){
				FBlockSize = 16;
				FKeySize = 16;
			}
			else
			{
				throw new EElSymmetricCryptoError(String.Format("Unsupported algorithm ({0})", new object[]{AlgID}));
			}
		}
		
		/// <summary>
		/// Accepts only the SEED OID, and with it only the default or CBC mode; both checks run
		/// after the base constructor has run.
		/// </summary>
		public TElBuiltInSEEDSymmetricCrypto(byte[] AlgOID, TSBBuiltInSymmetricCryptoMode Mode = TSBBuiltInSymmetricCryptoMode.cmDefault) : base(AlgOID, Mode){
			if (SBUtils.__Global.CompareContent(AlgOID, SBConstants.__Global.SB_OID_SEED)){
				switch (Mode)
				{
					case TSBBuiltInSymmetricCryptoMode.cmDefault:
					case TSBBuiltInSymmetricCryptoMode.cmCBC:
						break;
					
					default:
						throw new EElSymmetricCryptoError("Invalid cipher mode of operation");
					
				}
				
				FOID = AlgOID;
				FBlockSize = 16;
				FKeySize = 16;
			}
			else
			{
				throw new EElSymmetricCryptoError(String.Format("Unsupported algorithm ({0})", new object[]{SBStrUtils.__Global.OIDToStr(AlgOID)}));
			}
		}
		
		/// <summary>
		/// Chains to the ID constructor with the class's one supported ID, then replaces FKey with
		/// a new zeroed 16-byte array.
		/// </summary>
		public TElBuiltInSEEDSymmetricCrypto(TSBBuiltInSymmetricCryptoMode Mode = TSBBuiltInSymmetricCryptoMode.cmDefault) : this(28704, Mode){
			FKey = new byte[16];
		}
		
		public override TElBuiltInSymmetricCrypto.MetaClass GetMetaClass(){
			return TElBuiltInSEEDSymmetricCrypto.MetaClass.fInstance;
		}
		
		/// <summary>
		/// The last argument selects the direction, 0 here and 1 in DecryptBlock16, and the four
		/// words are transformed in place.
		/// </summary>
		protected override void EncryptBlock16(ref uint B0, ref uint B1, ref uint B2, ref uint B3){
			SBSeed.__Global.SeedCoding(ref B0, ref B1, ref B2, ref B3, FKey, 0);
		}
		
		protected override void DecryptBlock16(ref uint B0, ref uint B1, ref uint B2, ref uint B3){
			SBSeed.__Global.SeedCoding(ref B0, ref B1, ref B2, ref B3, FKey, 1);
		}
		
		protected override void ExpandKeyForEncryption(){
			
		}
		
		protected override void ExpandKeyForDecryption(){
			
		}
		
		/// <summary>
		/// These static helpers forward to the MetaClass singleton, so support checks and length
		/// queries need no instance.
		/// </summary>
		protected internal static bool IsAlgorithmSupported(int AlgID){
			return TElBuiltInSEEDSymmetricCrypto.MetaClass.fInstance.IsAlgorithmSupported(AlgID);
		}
		
		protected internal static bool IsAlgorithmSupported(byte[] AlgOID){
			return TElBuiltInSEEDSymmetricCrypto.MetaClass.fInstance.IsAlgorithmSupported(AlgOID);
		}
		
		protected internal static void GetDefaultKeyAndBlockLengths(int AlgID, ref int KeyLen, ref int BlockLen){
			TElBuiltInSEEDSymmetricCrypto.MetaClass.fInstance.GetDefaultKeyAndBlockLengths(AlgID, ref KeyLen, ref BlockLen);
		}
		
		protected internal static void GetDefaultKeyAndBlockLengths(byte[] OID, ref int KeyLen, ref int BlockLen){
			TElBuiltInSEEDSymmetricCrypto.MetaClass.fInstance.GetDefaultKeyAndBlockLengths(OID, ref KeyLen, ref BlockLen);
		}
		
		#region Metaclass
		/// <summary>
		/// One shared instance, created by the static constructor, serves as the factory and
		/// capability table for the SEED class.
		/// </summary>
		[StructLayout(LayoutKind.Auto, CharSet=CharSet.Auto)]
		public class MetaClass : TElBuiltInSymmetricCrypto.MetaClass
		{
			internal static readonly TElBuiltInSEEDSymmetricCrypto.MetaClass fInstance;
			
			public static TElBuiltInSEEDSymmetricCrypto.MetaClass Instance{
				get{
					return fInstance;
				}
			}
			
			public override Type ActualType{
				get{
					return typeof(TElBuiltInSEEDSymmetricCrypto);
				}
			}
			
			static MetaClass(){
				fInstance = new TElBuiltInSEEDSymmetricCrypto.MetaClass();
			}
			
			protected internal override bool IsAlgorithmSupported(int AlgID){
				bool result;
				if (AlgID == 28704){
					result = true;
				}
				else
				{
					result = false;
				}
				return result;
			}
			
			protected internal override bool IsAlgorithmSupported(byte[] AlgOID){
				bool result = SBUtils.__Global.CompareContent(AlgOID, SBConstants.__Global.SB_OID_SEED);
				return result;
			}
			
			/// <summary>
			/// Returns 16 and 16 whatever ID or OID is passed, including unsupported ones.
			/// </summary>
			protected internal override void GetDefaultKeyAndBlockLengths(int AlgID, ref int KeyLen, ref int BlockLen){
				KeyLen = 16;
				BlockLen = 16;
			}
			
			protected internal override void GetDefaultKeyAndBlockLengths(byte[] OID, ref int KeyLen, ref int BlockLen){
				KeyLen = 16;
				BlockLen = 16;
			}
			
			public override object @new(int AlgID, TSBBuiltInSymmetricCryptoMode Mode){
				return new TElBuiltInSEEDSymmetricCrypto(AlgID, Mode);
			}
			
			public override object @new(byte[] AlgOID, TSBBuiltInSymmetricCryptoMode Mode){
				return new TElBuiltInSEEDSymmetricCrypto(AlgOID, Mode);
			}
			
			public override object @new(TSBBuiltInSymmetricCryptoMode Mode){
				return new TElBuiltInSEEDSymmetricCrypto(Mode);
			}
		}
		#endregion
	}
	
	/// <summary>
	/// Wraps a Rabbit_Context that SetKeyMaterial keys and that each processed block passes
	/// through, while the base class treats it as a cipher with 16-byte blocks.
	/// </summary>
	[StructLayout(LayoutKind.Auto, CharSet=CharSet.Auto)]
	internal class TElBuiltInRabbitSymmetricCrypto : TElBuiltInSymmetricCrypto
	{
		protected Rabbit_Context FContext;
		
		/// <summary>
		/// Requires a 16-byte key and an IV that is either absent (null or empty) or 16 bytes; an
		/// 8-byte IV, for instance, throws. The key is loaded first and the IV is applied to the
		/// keyed context afterwards; that step is skipped when no IV is given.
		/// </summary>
		protected override void SetKeyMaterial(SBCryptoProv.TElCustomCryptoKey Material){
			if (((Material.Value != null) ? Material.Value.Length : 0) != 16){
				throw new EElSymmetricCryptoError("Invalid key material");
			}
			
			if (((Material.IV != null) ? Material.IV.Length : 0) != 0 && ((Material.IV != null) ? Material.IV.Length : 0) != 16){
				throw new EElSymmetricCryptoError("Invalid key material");
			}
			
			SBRabbit.__Global.Rabbit_Init(ref FContext, Material.Value);
			if (((Material.IV != null) ? Material.IV.Length : 0) != 0){
				SBRabbit.__Global.Rabbit_IVInit(ref FContext, Material.IV);
			}
			
			base.SetKeyMaterial(Material);
		}
		
		/// <summary>
		/// Only algorithm ID 28705 is accepted; any other ID throws.
		/// </summary>
		public TElBuiltInRabbitSymmetricCrypto(int AlgID, TSBBuiltInSymmetricCryptoMode Mode = TSBBuiltInSymmetricCryptoMode.cmDefault) : base(Mode){
			if (AlgID == 28705){
				FBlockSize = 16;
				FKeySize = 16;
			}
			else
			{
				throw new EElSymmetricCryptoError(String.Format("Unsupported algorithm ({0})", new object[]{AlgID}));
			}
		}
		
		/// <summary>
		/// Same checks as the SEED OID constructor, but against SB_OID_RABBIT.
		/// </summary>
		public TElBuiltInRabbitSymmetricCrypto(byte[] AlgOID, TSBBuiltInSymmetricCryptoMode Mode = TSBBuiltInSymmetricCryptoMode.cmDefault) : base(AlgOID, Mode){
			if (SBUtils.__Global.CompareContent(AlgOID, SBConstants.__Global.SB_OID_RABBIT)){
				switch (Mode)
				{
					case TSBBuiltInSymmetricCryptoMode.cmDefault:
					case TSBBuiltInSymmetricCryptoMode.cmCBC:
						break;
					
					default:
						throw new EElSymmetricCryptoError("Invalid cipher mode of operation");
					
				}
				
				FOID = AlgOID;
				FBlockSize = 16;
				FKeySize = 16;
			}
			else
			{
				throw new EElSymmetricCryptoError(String.Format("Unsupported algorithm ({0})", new object[]{SBStrUtils.__Global.OIDToStr(AlgOID)}));
			}
		}
		
		/// <summary>
		/// Allocates the eight-word X, C and K arrays for both the working and master Rabbit
		/// instances inside FContext, after the chained constructor has set the sizes.
		/// </summary>
		public TElBuiltInRabbitSymmetricCrypto(TSBBuiltInSymmetricCryptoMode Mode = TSBBuiltInSymmetricCryptoMode.cmDefault) : this(28705, Mode){
			FContext = default(Rabbit_Context);
			FContext.Rabbit = default(Rabbit_Instance);
			FContext.Rabbit.X = new uint[8];
			FContext.Rabbit.C = new uint[8];
			FContext.Rabbit.K = new uint[8];
			FContext.Rabbit_Master = default(Rabbit_Instance);
			FContext.Rabbit_Master.X = new uint[8];
			FContext.Rabbit_Master.C = new uint[8];
			FContext.Rabbit_Master.K = new uint[8];
		}
		
		public override TElBuiltInSymmetricCrypto.MetaClass GetMetaClass(){
			return TElBuiltInRabbitSymmetricCrypto.MetaClass.fInstance;
		}
		
		/// <summary>
		/// Packs the four words into a 16-byte buffer and runs Rabbit_Cipher into a second buffer,
		/// passing FContext by ref so its state can change. The result is then unpacked back into
		/// the words, and both buffers are allocated and released for every block.
		/// </summary>
		protected override void EncryptBlock16(ref uint B0, ref uint B1, ref uint B2, ref uint B3){
			byte[] Src = null;
			byte[] Dest = null;
			SBUtils.__Global.SetLength(ref Src, 16);
			SBUtils.__Global.SetLength(ref Dest, 16);
			
			UIntsToBlock16(B0, B1, B2, B3, Src);
			SBRabbit.__Global.Rabbit_Cipher(ref FContext, Src, ref Dest);
			SBUtils.__Global.BlockToUints16(Dest, ref B0, ref B1, ref B2, ref B3);
			
			SBUtils.__Global.ReleaseArray(ref Src);
			SBUtils.__Global.ReleaseArray(ref Dest);
		}
		
		/// <summary>
		/// Same steps and the same Rabbit_Cipher call as EncryptBlock16, so the direction makes no
		/// difference to what this method does.
		/// </summary>
		protected override void DecryptBlock16(ref uint B0, ref uint B1, ref uint B2, ref uint B3){
			byte[] Src = null;
			byte[] Dest = null;
			SBUtils.__Global.SetLength(ref Src, 16);
			SBUtils.__Global.SetLength(ref Dest, 16);
			
			UIntsToBlock16(B0, B1, B2, B3, Src);
			SBRabbit.__Global.Rabbit_Cipher(ref FContext, Src, ref Dest);
			SBUtils.__Global.BlockToUints16(Dest, ref B0, ref B1, ref B2, ref B3);
			
			SBUtils.__Global.ReleaseArray(ref Src);
			SBUtils.__Global.ReleaseArray(ref Dest);
		}
		
		/// <summary>
		/// Empty: keying happens in SetKeyMaterial through Rabbit_Init.
		/// </summary>
		protected override void ExpandKeyForEncryption(){
			
		}
		
		protected override void ExpandKeyForDecryption(){
			
		}
		
		protected internal static bool IsAlgorithmSupported(int AlgID){
			return TElBuiltInRabbitSymmetricCrypto.MetaClass.fInstance.IsAlgorithmSupported(AlgID);
		}
		
		protected internal static bool IsAlgorithmSupported(byte[] AlgOID){
			return TElBuiltInRabbitSymmetricCrypto.MetaClass.fInstance.IsAlgorithmSupported(AlgOID);
		}
		
		protected internal static void GetDefaultKeyAndBlockLengths(int AlgID, ref int KeyLen, ref int BlockLen){
			TElBuiltInRabbitSymmetricCrypto.MetaClass.fInstance.GetDefaultKeyAndBlockLengths(AlgID, ref KeyLen, ref BlockLen);
		}
		
		protected internal static void GetDefaultKeyAndBlockLengths(byte[] OID, ref int KeyLen, ref int BlockLen){
			TElBuiltInRabbitSymmetricCrypto.MetaClass.fInstance.GetDefaultKeyAndBlockLengths(OID, ref KeyLen, ref BlockLen);
		}
		
		#region Metaclass
		/// <summary>
		/// Singleton factory and capability table for the Rabbit class, built by its static
		/// constructor.
		/// </summary>
		[StructLayout(LayoutKind.Auto, CharSet=CharSet.Auto)]
		public class MetaClass : TElBuiltInSymmetricCrypto.MetaClass
		{
			internal static readonly TElBuiltInRabbitSymmetricCrypto.MetaClass fInstance;
			
			public static TElBuiltInRabbitSymmetricCrypto.MetaClass Instance{
				get{
					return fInstance;
				}
			}
			
			public override Type ActualType{
				get{
					return typeof(TElBuiltInRabbitSymmetricCrypto);
				}
			}
			
			static MetaClass(){
				fInstance = new TElBuiltInRabbitSymmetricCrypto.MetaClass();
			}
			
			protected internal override bool IsAlgorithmSupported(int AlgID){
				bool result;
				if (AlgID == 28705){
					result = true;
				}
				else
				{
					result = false;
				}
				return result;
			}
			
			/// <summary>
			/// An OID is supported only when its content equals SB_OID_RABBIT.
			/// </summary>
			protected internal override bool IsAlgorithmSupported(byte[] AlgOID){
				bool result = SBUtils.__Global.CompareContent(AlgOID, SBConstants.__Global.SB_OID_RABBIT);
				return result;
			}
			
			/// <summary>
			/// Fixed at 16 and 16 regardless of the argument.
			/// </summary>
			protected internal override void GetDefaultKeyAndBlockLengths(int AlgID, ref int KeyLen, ref int BlockLen){
				KeyLen = 16;
				BlockLen = 16;
			}
			
			protected internal override void GetDefaultKeyAndBlockLengths(byte[] OID, ref int KeyLen, ref int BlockLen){
				KeyLen = 16;
				BlockLen = 16;
			}
			
			public override object @new(int AlgID, TSBBuiltInSymmetricCryptoMode Mode){
				return new TElBuiltInRabbitSymmetricCrypto(AlgID, Mode);
			}
			
			public override object @new(byte[] AlgOID, TSBBuiltInSymmetricCryptoMode Mode){
				return new TElBuiltInRabbitSymmetricCrypto(AlgOID, Mode);
			}
			
			public override object @new(TSBBuiltInSymmetricCryptoMode Mode){
				return new TElBuiltInRabbitSymmetricCrypto(Mode);
			}
		}
		#endregion
	}
}

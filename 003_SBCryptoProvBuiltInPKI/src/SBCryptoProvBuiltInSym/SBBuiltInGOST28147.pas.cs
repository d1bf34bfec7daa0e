/*
 * Wraps a GOST 28147-89 block cipher engine (TElGOST) as a built-in symmetric crypto by overriding
 * the per-block and key-setup hooks of TElBuiltInSymmetricCrypto. The engine always runs in ECB
 * mode, one 8-byte block at a time. Constructors accept the numeric ID 28707 or the matching OID,
 * and take the key and block sizes from the engine class. Key expansion rebuilds the engine from
 * the stored key material and resets a block counter. When key meshing is on in cmCFB8 mode, the
 * block methods use that counter to re-derive the key and IV every 128 blocks. ParamSet and SBoxes
 * swap the substitution table on the engine, and the nested MetaClass answers support and
 * default-length queries through one shared instance.
 */
using System;
namespace SBCryptoProvBuiltInSym
{
using System.Runtime.InteropServices;
	using System.Runtime.CompilerServices;
	using SBGOST2814789;
	using SBCryptoProv;
	using SBCryptoProvBuiltIn;
	using SBUtils;
	
	
	[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
	public class TElBuiltInGOST28147SymmetricCrypto : TElBuiltInSymmetricCrypto
	{
		
		/// <summary>
		/// Engine instance. The constructors create it, InitializeCipher resets and reuses it
		/// rather than reallocating it, and Destroy frees it.
		/// </summary>
		protected TElGOST fGOST;
		
		/// <summary>
		/// Counts blocks since the last key meshing and restarts at 0 on every key expansion and
		/// after each meshing. Meshing therefore happens just before block 129 is processed, and
		/// again every 128 blocks after that.
		/// </summary>
		protected int FProcessedBlocks;
		
		/// <summary>
		/// Set to false by both constructors, and only acted on when the mode is cmCFB8.
		/// </summary>
		protected bool FUseKeyMeshing;
		
		/// <summary>
		/// Accepts an IV of 0 or 8 bytes (null counts as 0) and a key exactly as long as the
		/// engine's KeySize. Anything else throws before the base class stores the material.
		/// </summary>
		protected override void SetKeyMaterial(TElCustomCryptoKey Material)
		{
			int ivLengthValid = 0;
			if ((Material.IV == null ? 0 : ((System.Array)Material.IV).Length) == 0 || (Material.IV == null ? 0 : ((System.Array)Material.IV).Length) == 8)
				ivLengthValid = 1;
			if (ivLengthValid == 0)
				throw new EElSymmetricCryptoError("Invalid key material");
			if (Material.Value == null || ((System.Array)Material.Value).Length != TElGOST.MetaClass.Instance.KeySize())
				throw new EElSymmetricCryptoError("Invalid key material");
			base.SetKeyMaterial(Material);
		}
		
		/// <summary>
		/// Derives a new key by decrypting the fixed 32-byte meshing constant under the current key
		/// and installs it. It then encrypts the IV words, passed by ref, once in ECB under the new
		/// key to produce the next IV.
		/// </summary>
		protected void DoKeyMeshing(ref uint IV0, ref uint IV1)
		{
			byte[] key = null;
			byte[] iv = null;
			byte[] tmp = null;
			byte[] syncKey = null;
			SBUtils.__Global.SetLength(ref key, 32);
			SBUtils.__Global.SetLength(ref iv, 8);
			SBUtils.__Global.SetLength(ref tmp, 8);
			SBUtils.__Global.SetLength(ref syncKey, 32);
			SBUtils.__Global.Move(SBGOSTCommon.__Global.SB_GOST_CRYPTOPRO_KEYMESH_C, 0, syncKey, 0, 32);
			int i = 0;
			int outPos = 0;
			// Runs i = 0..3 to cover all 32 bytes, at offsets 0, 8, 16 and 24 in both the input
			// and the output.
			for (i = 0; i <= 3; i++)
			{
				fGOST.Decrypt_Block(syncKey, i * 8, 8, ref key, out outPos, i * 8);
			}
			// The engine is reset and rekeyed before the IV step, so the new IV comes from the
			// meshed key rather than the old one.
			fGOST.Reset();
			fGOST.Key = key;
			fGOST.Mode = TSBGOST28147CryptMode.cmECB;
			// IV0 and IV1 are packed into bytes, encrypted, and unpacked back into the same ref
			// words.
			UIntsToBlock8(IV0, IV1, iv);
			fGOST.Encrypt_Block(iv, 0, 8, ref tmp, out outPos, 0);
			SBUtils.__Global.BlockToUInts8(tmp, ref IV0, ref IV1);
		}
		
		protected override void EncryptBlock8(ref uint B0, ref uint B1)
		{
			// The counter is checked before this block is transformed. At 128 blocks in cmCFB8, B0
			// and B1 are first meshed as an IV and then encrypted under the new key.
			if (FUseKeyMeshing)
			{
				if (FProcessedBlocks == 128 && (TSBBuiltInSymmetricCryptoMode) FMode == TSBBuiltInSymmetricCryptoMode.cmCFB8)
				{
					DoKeyMeshing(ref B0, ref B1);
					FProcessedBlocks = 0;
				}
				// The counter grows for every block whenever meshing is on, in any mode, but it is
				// only reset here in cmCFB8 or on key expansion.
				FProcessedBlocks++;
			}
			fGOST.EncryptBlock(ref B0, ref B1);
		}
		
		protected override void DecryptBlock8(ref uint B0, ref uint B1)
		{
			// Uses the same meshing check and counter as EncryptBlock8, so both directions mesh at
			// the same block counts.
			if (FUseKeyMeshing)
			{
				if (FProcessedBlocks == 128 && (TSBBuiltInSymmetricCryptoMode) FMode == TSBBuiltInSymmetricCryptoMode.cmCFB8)
				{
					DoKeyMeshing(ref B0, ref B1);
					FProcessedBlocks = 0;
				}
				FProcessedBlocks++;
			}
			fGOST.DecryptBlock(ref B0, ref B1);
		}
		
		/// <summary>
		/// Both directions set up the engine the same way, and the counter restarts so meshing
		/// intervals count from the fresh key.
		/// </summary>
		protected override void ExpandKeyForEncryption()
		{
			InitializeCipher();
			FProcessedBlocks = 0;
		}
		
		protected override void ExpandKeyForDecryption()
		{
			InitializeCipher();
			FProcessedBlocks = 0;
		}
		
		/// <summary>
		/// These static helpers forward to the shared MetaClass instance, so support and lengths
		/// can be queried without creating a crypto object.
		/// </summary>
		protected internal static bool IsAlgorithmSupported(int AlgID)
		{
			return TElBuiltInGOST28147SymmetricCrypto.MetaClass.fInstance.IsAlgorithmSupported(AlgID);
		}
		
		protected internal static bool IsAlgorithmSupported(byte[] AlgOID)
		{
			return TElBuiltInGOST28147SymmetricCrypto.MetaClass.fInstance.IsAlgorithmSupported(AlgOID);
		}
		
		protected internal static void GetDefaultKeyAndBlockLengths(int AlgID, ref int KeyLen, ref int BlockLen)
		{
			TElBuiltInGOST28147SymmetricCrypto.MetaClass.fInstance.GetDefaultKeyAndBlockLengths(AlgID, ref KeyLen, ref BlockLen);
		}
		
		protected internal static void GetDefaultKeyAndBlockLengths(byte[] OID, ref int KeyLen, ref int BlockLen)
		{
			TElBuiltInGOST28147SymmetricCrypto.MetaClass.fInstance.GetDefaultKeyAndBlockLengths(OID, ref KeyLen, ref BlockLen);
		}
		
		/// <summary>
		/// Either resets the existing engine or creates one, then loads the stored key and IV in
		/// ECB mode. Key material must already have been set through SetKeyMaterial.
		/// </summary>
		protected void InitializeCipher()
		{
			if (fGOST != null)
				fGOST.Reset();
			else
				fGOST = new TElGOST();
			fGOST.Mode = TSBGOST28147CryptMode.cmECB;
			fGOST.Key = FKeyMaterial.Value;
			fGOST.IV = FKeyMaterial.IV;
		}
		
		/// <summary>
		/// Maps a parameter-set OID to its built-in substitution table text and loads it into the
		/// engine. It throws if there is no engine yet, or if the OID is not one of the five
		/// listed.
		/// </summary>
		protected void SetParamSet(byte[] Value)
		{
			string str = null;
			if (fGOST == null)
			{
				throw new EElSymmetricCryptoError("Invalid context");
			}
			if (SBUtils.__Global.CompareContent(Value, SBConstants.__Global.SB_OID_GOST_28147_1989_PARAM_CP_TEST))
			{
				str = "4CDE389C2989EFB6FFEB56C55EC29B029875613B113F896003970C798AA1D55DE210AD43375DB38EB42C77E7CD46CAFAD66A201F70F41EA4AB03F22165B844D8";
			}
			else if (SBUtils.__Global.CompareContent(Value, SBConstants.__Global.SB_OID_GOST_28147_1989_PARAM_CP_A))
			{
				str = "93EEB31B67475ADA3E6A1D2F292C9C9588BD8170BA31D2AC1FD3F06E70890B08A5C0E78642F245C2E65B2943FCA43459CB0FC8F104787F37DD15AEBD519666E4";
			}
			else if (SBUtils.__Global.CompareContent(Value, SBConstants.__Global.SB_OID_GOST_28147_1989_PARAM_CP_B))
			{
				str = "80E7285041C57324B200C2AB1AADF6BE349B94985D265D1305D1AEC79CB2BB3129731C7AE75A4142A38C07D9CFFFDF06DB346A6F686E80FD7619E985FE4835EC";
			}
			else if (SBUtils.__Global.CompareContent(Value, SBConstants.__Global.SB_OID_GOST_28147_1989_PARAM_CP_C))
			{
				str = "10838CA7B126D994C750BB602D0101859B4548DAD49D5EE205FA122FF2A8240E483B97FC5E7233368FC9C651ECD7E5BBA96E6A4D7AEFF019661CAFC333B47D78";
			}
			else if (SBUtils.__Global.CompareContent(Value, SBConstants.__Global.SB_OID_GOST_28147_1989_PARAM_CP_D))
			{
				str = "FB110831C6C5C00A23BE8F66A40C93F86CFAD21F4FE725EB5E60AE90025DBB2477A671DC9DD23A83E84B64C5D084574915994CB7BA33E9AD897FFD523128167E";
			}
			else
			{
				throw new EElBuiltInCryptoProviderError("Invalid property value");
			}
			fGOST.Init(TElGOST.MetaClass.Instance.MakeSubstBlock(str));
		}
		
		/// <summary>
		/// Takes a raw 128-byte S-box table, turns the bytes into a string and builds the
		/// substitution block from it. A null value or any other length throws.
		/// </summary>
		protected void SetSBoxes(byte[] Value)
		{
			if (Value == null || ((System.Array)Value).Length != 128)
				throw new EElBuiltInCryptoProviderError("Invalid property value");
			fGOST.Init(TElGOST.MetaClass.Instance.MakeSubstBlock(SBUtils.__Global.StringOfBytes(Value)));
		}
		
		/// <summary>
		/// Frees the engine through an object ref and writes the result back into the field, then
		/// runs the base teardown.
		/// </summary>
		public override void Destroy()
		{
			if (fGOST != null)
			{
				object obj = fGOST;
				SBUtils.__Global.FreeAndNil(ref obj);
				fGOST = (TElGOST) obj;
			}
			base.Destroy();
		}
		
		/// <summary>
		/// Only ID 28707 is accepted here. Block and key sizes come from the engine class, and key
		/// meshing starts off.
		/// </summary>
		public TElBuiltInGOST28147SymmetricCrypto(int AlgID, TSBBuiltInSymmetricCryptoMode Mode = TSBBuiltInSymmetricCryptoMode.cmDefault) : base(Mode)
		{
			if (AlgID == 28707)
			{
				fGOST = new TElGOST();
				FBlockSize = TElGOST.MetaClass.Instance.BlockSize();
				FKeySize = TElGOST.MetaClass.Instance.KeySize();
				FUseKeyMeshing = false;
			}
			else
			{
				throw new EElSymmetricCryptoError(string.Format("Unsupported algorithm ({0})", AlgID));
			}
		}
		
		/// <summary>
		/// Same setup as the ID constructor, but this path also records the OID in FOID, which the
		/// ID path leaves unset.
		/// </summary>
		public TElBuiltInGOST28147SymmetricCrypto(byte[] AlgOID, TSBBuiltInSymmetricCryptoMode Mode = TSBBuiltInSymmetricCryptoMode.cmDefault) : base(Mode)
		{
			if (SBUtils.__Global.CompareContent(AlgOID, SBConstants.__Global.SB_OID_GOST_28147_1989))
			{
				fGOST = new TElGOST();
				FOID = AlgOID;
				FBlockSize = TElGOST.MetaClass.Instance.BlockSize();
				FKeySize = TElGOST.MetaClass.Instance.KeySize();
				FUseKeyMeshing = false;
			}
			else
			{
				throw new EElSymmetricCryptoError(string.Format("Unsupported algorithm ({0})", SBStrUtils.__Global.OIDToStr(AlgOID)));
			}
		}
		
		/// <summary>
		/// The default constructor is the ID 28707 path.
		/// </summary>
		public TElBuiltInGOST28147SymmetricCrypto(TSBBuiltInSymmetricCryptoMode Mode = TSBBuiltInSymmetricCryptoMode.cmDefault) : this(28707, Mode)
		{
		}
		
		/// <summary>
		/// This property is write-only. It needs the engine that the constructors create, and
		/// throws without it.
		/// </summary>
		public byte[] ParamSet
		{
			set
			{
				SetParamSet(value);
			}
		}
		
		public byte[] SBoxes
		{
			set
			{
				SetSBoxes(value);
			}
		}
		
		public bool UseKeyMeshing
		{
			get
			{
				return FUseKeyMeshing;
			}
			set
			{
				FUseKeyMeshing = value;
			}
		}
		
		public override TElBuiltInSymmetricCrypto.MetaClass GetMetaClass()
		{
			return TElBuiltInGOST28147SymmetricCrypto.MetaClass.fInstance;
		}
		
		[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
		public new class MetaClass : TElBuiltInSymmetricCrypto.MetaClass
		{
			
			internal static readonly TElBuiltInGOST28147SymmetricCrypto.MetaClass fInstance;
			
			public MetaClass() : base()
			{
			}
			
			public static new TElBuiltInGOST28147SymmetricCrypto.MetaClass Instance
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
					return typeof(TElBuiltInGOST28147SymmetricCrypto);
				}
			}
			
			static MetaClass()
			{
				fInstance = new TElBuiltInGOST28147SymmetricCrypto.MetaClass();
			}
			
			protected internal override bool IsAlgorithmSupported(int AlgID)
			{
				return (AlgID == 28707);
			}
			
			protected internal override bool IsAlgorithmSupported(byte[] AlgOID)
			{
				return SBUtils.__Global.CompareContent(AlgOID, SBConstants.__Global.SB_OID_GOST_28147_1989);
			}
			
			/// <summary>
			/// Returns the engine's sizes whatever ID is passed, including unsupported ones.
			/// </summary>
			protected internal override void GetDefaultKeyAndBlockLengths(int AlgID, ref int KeyLen, ref int BlockLen)
			{
				KeyLen = TElGOST.MetaClass.Instance.KeySize();
				BlockLen = TElGOST.MetaClass.Instance.BlockSize();
			}
			
			protected internal override void GetDefaultKeyAndBlockLengths(byte[] OID, ref int KeyLen, ref int BlockLen)
			{
				KeyLen = TElGOST.MetaClass.Instance.KeySize();
				BlockLen = TElGOST.MetaClass.Instance.BlockSize();
			}
			
			public override System.Object @new(int AlgID, TSBBuiltInSymmetricCryptoMode Mode)
			{
				return new TElBuiltInGOST28147SymmetricCrypto(AlgID, Mode);
			}
			
			public override System.Object @new(byte[] AlgOID, TSBBuiltInSymmetricCryptoMode Mode)
			{
				return new TElBuiltInGOST28147SymmetricCrypto(AlgOID, Mode);
			}
			
			public override System.Object @new(TSBBuiltInSymmetricCryptoMode Mode)
			{
				return new TElBuiltInGOST28147SymmetricCrypto(Mode);
			}
		}
	}
}

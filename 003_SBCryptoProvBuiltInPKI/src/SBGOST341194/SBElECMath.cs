/*
 * Computes a 32-byte GOST R 34.11-94 digest on top of the block-cipher base class TElGOSTBase.
 * Callers either stream data with Reset, Update and Final, or use a Calculate overload that runs
 * all three. Update passes Hash_Block to Process_Data as the block callback, and Hash_Block
 * compresses each block into the chaining value fH and adds it into the running sum fSum.
 * Process_Block derives four cipher keys from fH and the block, using the jv and ju byte shuffles
 * and the shared rows in __Global.C, and encrypts fH into fS slice by slice. It then mixes fS with
 * jw word shifts. Every constructor calls Init_C so those rows exist before the first block.
 */
#region Using directives

using System;

using System . Text;

using System . IO;

using SBUtils;

using System . Runtime . InteropServices;

#endregion Using directives

#pragma warning disable

namespace SBGOST341194
{
	#region Global
	[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
	public partial class __Global
	{
		#region Constants
		/// <summary>
		/// Digest length in bytes. MetaClass.GetBlockSize returns the same value, so each
		/// compressed block and each working array is 32 bytes.
		/// </summary>
		public const
		System . Int32
			c_GOST_DigestSize = 32;
		/// <summary>
		/// Highest index of a 32-byte array. Loops written as Counter &lt;= c_GOST_DigestSize_1
		/// cover indices 0 through 31.
		/// </summary>
		internal const
		System . Int32
			c_GOST_DigestSize_1 = 31;
		#endregion Constants

		#region Variables
		/// <summary>
		/// Three 32-byte constant rows, used in the order C[0], C[1], C[2] by the three
		/// key-derivation passes in Process_Block. The static constructor creates the outer array
		/// with null rows, and Init_C fills them.
		/// </summary>
		internal static
			System . Byte [][]
			C;
		/// <summary>
		/// Source values for row C[1]. Init_C copies them element by element into a separate array,
		/// so this array is only read.
		/// </summary>
		public static
			readonly System . Byte []
			C3;
		#endregion Variables

		#region Methods
		internal static
		void Init_C()
		{
			// C[0] doubles as the initialised flag, so all three rows are filled together. The
			// check and the fill run under a lock on C, so a concurrent first call from two
			// constructors sees every row complete.
			lock(C)
			if(C[0] == null)
			{
				TElGOSTMD . MetaClass . Instance . SetLength_BA(ref C[0], c_GOST_DigestSize);
				TElGOSTMD . MetaClass . Instance . SetLength_BA(ref C[1], c_GOST_DigestSize);
				TElGOSTMD . MetaClass . Instance . SetLength_BA(ref C[2], c_GOST_DigestSize);
				// The loop below writes all 32 bytes of C[1], so only C[0] and C[2] need an
				// explicit zero fill.
				TElGOSTMD . MetaClass . Instance . FillArray(ref C[0], (System . Byte)0);
				TElGOSTMD . MetaClass . Instance . FillArray(ref C[2], (System . Byte)0);
				for(System . Int32 Counter = 0; Counter <= c_GOST_DigestSize_1; Counter++)
					C[1][Counter] = C3[Counter];
			}
		}

		/// <summary>
		/// Adds 32 bytes of toAdd, starting at StartIdx, into Res as little-endian 256-bit numbers
		/// with byte 0 least significant. The carry out of byte 31 is dropped, so the sum wraps
		/// modulo 2^256. Example: Res = FF 01 00 … and toAdd = 01 00 … gives 00 02 00 …, because
		/// 0xFF + 0x01 = 0x100 leaves 0 and carries 1. toAdd needs at least StartIdx + 32 bytes.
		/// </summary>
		internal static
		void Sum_Blocks
			(
				ref System . Byte [] Res,
				System . Byte [] toAdd,
				System . Int32 StartIdx
			)
		{
			System . Int32 Tmp = 0;
			for(System . Int32 Counter = 0; Counter <= c_GOST_DigestSize_1; Counter++)
			{
				// TmpInt is at most 255 + 255 + 1 = 511, so the carry left in Tmp is always 0 or
				// 1.
				Int32 TmpInt = Res[Counter] + toAdd[StartIdx + Counter] + Tmp;
				Res[Counter] = (System . Byte)(TmpInt & 0xFF);
				Tmp = TmpInt >> 8;
			}
		}

		/// <summary>
		/// Res may be V1 or V2 itself, because each index is read before it is written and no other
		/// index is touched. Process_Block relies on this in XOR_Blocks(ref fS, fS, fM).
		/// </summary>
		internal static
		void XOR_Blocks
			(
				ref System . Byte [] Res,
				System . Byte [] V1,
				System . Byte [] V2
			)
		{
			for(System . Int32 Counter = 0; Counter <= c_GOST_DigestSize_1; Counter++)
				Res[Counter] = (System . Byte)(V1[Counter]^V2[Counter]);
		}

		/// <summary>
		/// Writes V low byte first. V = 0x1234 puts 0x34 at Start_Idx and 0x12 at Start_Idx + 1, so
		/// Arr needs room up to Start_Idx + 1.
		/// </summary>
		internal static
		void Save_Short
			(
				ref System . Byte [] Arr,
				System . Int32 Start_Idx,
				System . UInt16 V
			)
		{
			Arr[Start_Idx] = (System . Byte)(V & 0xFF);
			Arr[Start_Idx + 1] = (System . Byte)((V >> 8) & 0xFF);
		}

		#endregion Methods
		#region Constructors

		/// <summary>
		/// Runs before any member of __Global is used, so C exists, with null rows, before Init_C
		/// locks on it.
		/// </summary>
		static
		__Global()
		{
			C = new System . Byte [3][];
			C3 = new System . Byte []
			{
				0,255,0,255,0,255,0,255,255,0,255,0,255,0,255,0,
				0,255,255,0,255,0,0,255,255,0,0,0,255,255,0,255
			};
		}
		#endregion Constructors
	}

	#endregion Global

	#region Unit
	/// <summary>
	/// Empty subclass that exposes the __Global members under the name Unit.
	/// </summary>
	[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
	public class Unit
		: __Global
	{
	}
	#endregion Unit

	#region GOSTRMD
	[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
	public partial class TElGOSTMD
		: SBGOSTCommon.TElGOSTBase
	{
		#region Variables
		/// <summary>
		/// Chaining value. Process_Block replaces it with fS at the end of each step, and Reset
		/// zeroes it.
		/// </summary>
		protected internal
			System . Byte []
			fH;
		/// <summary>
		/// Step output. int_Encrypt fills its four 8-byte slices, then the jw passes and XORs in
		/// Process_Block finish it.
		/// </summary>
		protected internal
			System . Byte []
			fS;
		/// <summary>
		/// Copy of the block being compressed, so the later steps no longer read the caller's
		/// buffer.
		/// </summary>
		protected internal
			System . Byte []
			fM;
		/// <summary>
		/// Key-derivation state that starts as a copy of fH. Each loop pass advances it with one ju
		/// step and an XOR with the next C row.
		/// </summary>
		protected internal
			System . Byte []
			fU;
		/// <summary>
		/// Key-derivation state that starts as a copy of the block. Each loop pass advances it with
		/// two ju steps.
		/// </summary>
		protected internal
			System . Byte []
			fV;
		/// <summary>
		/// fU XOR fV, the input that jv rearranges into the next key.
		/// </summary>
		protected internal
			System . Byte []
			fW;
		/// <summary>
		/// Scratch output for ju and jv. After jv it holds the key handed to int_SetKey.
		/// </summary>
		protected internal
			System . Byte []
			fTmp;
		/// <summary>
		/// Running 256-bit sum of every raw block passed to Hash_Block, added with Sum_Blocks.
		/// </summary>
		protected internal
			System . Byte []
			fSum;
		/// <summary>
		/// Grows by 32 on each Hash_Block call, so it counts the bytes that went through full
		/// blocks. Reset sets it to 0.
		/// </summary>
		protected internal
			System . Int64
			fTotalLen;
		#endregion Variables

		#region Methods

		#region Object Pascal unit: expanded statements (overloaded)
		/// <summary>
		/// Delegates to the singleton MetaClass, which returns 32.
		/// </summary>
		protected internal
		static
		UInt32 GetBlockSize()
		{
			return MetaClass.fInstance . GetBlockSize();
		}
		#endregion Object Pascal unit: expanded statements (overloaded)

		/// <summary>
		/// Compresses the 32 bytes at In_StartIdx into fH, then adds the same raw bytes, not the
		/// compressed result, into fSum. Both steps only read InBuf, so neither depends on the
		/// other's output.
		/// </summary>
		protected internal
		void Hash_Block
			(
				System . Byte [] InBuf,
				System . Int32 In_StartIdx
			)
		{
			Process_Block(InBuf, In_StartIdx);
			__Global . Sum_Blocks(ref fSum, InBuf, In_StartIdx);
			fTotalLen = fTotalLen + 32;
		}

		/// <summary>
		/// One compression step. Reads fH and 32 bytes of InBuf, uses fS, fM, fU, fV, fW and fTmp
		/// as scratch, and leaves the new chaining value in fH.
		/// </summary>
		protected internal
		void Process_Block
			(
				System . Byte [] InBuf,
				System . Int32 In_StartIdx
			)
		{
			GetMetaClass() . ArrayCopy(InBuf, In_StartIdx, ref fM, 0, 32);
			GetMetaClass() . ArrayCopy(fH, 0, ref fU, 0, 32);
			GetMetaClass() . ArrayCopy(fM, 0, ref fV, 0, 32);
			// The first key is jv(fH XOR block). It encrypts bytes 0–7 of fH into bytes 0–7 of fS.
			__Global . XOR_Blocks(ref fW, fU, fV);
			jv(ref fTmp, fW);
			int_SetKey(fTmp);
			int_Encrypt(fH, 0, ref fS, 0);
			// C.Length is 3, so i runs 2, 3, 4 and uses C[0], C[1], C[2]. That gives three more
			// keys, which encrypt fH at offsets 8, 16 and 24. Together with the first key, all 32
			// bytes of fS are written.
			for(System . Int32 i = 2; i <= ((System . Array)__Global.C).Length + 1; i++)
			{
				ju(ref fTmp, fU);
				__Global . XOR_Blocks(ref fU, fTmp, __Global.C[i - 2]);
				// fTmp sits between the two ju calls, so each call gets distinct input and output
				// arrays.
				ju(ref fTmp, fV);
				ju(ref fV, fTmp);
				__Global . XOR_Blocks(ref fW, fU, fV);
				jv(ref fTmp, fW);
				int_SetKey(fTmp);
				int_Encrypt(fH, (System . Int32)(i - 1) * 8, ref fS, (System . Int32)(i - 1) * 8);
			}
			// Mixing: 12 jw passes, XOR with the block, 1 pass, XOR with fH, then 61 passes. fH
			// must still hold the previous chaining value at the second XOR, which is why it is
			// overwritten only afterwards.
			for(System . Int32 i = 1; i <= 12; i++)
				jw(ref fS);
			__Global . XOR_Blocks(ref fS, fS, fM);
			jw(ref fS);
			__Global . XOR_Blocks(ref fS, fS, fH);
			for(System . Int32 i = 1; i <= 61; i++)
				jw(ref fS);
			GetMetaClass() . ArrayCopy(fS, 0, ref fH, 0, 32);
		}

		/// <summary>
		/// Delegates to the singleton MetaClass, which returns 32.
		/// </summary>
		public
		static
		System . Int32 DigestSize()
		{
			return MetaClass.fInstance . DigestSize();
		}

		#endregion Methods
		#region Constructors

		/// <summary>
		/// The hex literal is the same text as SB_GOSTR3411_94_CryptoProParamSet. MakeSubstBlock
		/// turns it into the table passed to the other constructor.
		/// </summary>
		public TElGOSTMD()
		: this(MetaClass.Instance . MakeSubstBlock("A57477D14FFA66E354C7424A60ECB41982909D751D4FC90B3B122F547908A0AFD13E1A38C7B181C6E65605870325EBFE9C6DF86D2EABDE20BA893C92F8D353BC"))
		{
		}

		/// <summary>
		/// Passes SubstBlock to the base class, makes sure the shared C rows exist, then sizes
		/// every working array to 32 bytes, including the base field fTail.
		/// </summary>
		public TElGOSTMD
			(
				System . Byte [,] SubstBlock
			)
		: base(SubstBlock)
		{
			__Global . Init_C();
			GetMetaClass() . SetLength_BA(ref fS, 32);
			GetMetaClass() . SetLength_BA(ref fH, 32);
			GetMetaClass() . SetLength_BA(ref fM, 32);
			GetMetaClass() . SetLength_BA(ref fU, 32);
			GetMetaClass() . SetLength_BA(ref fV, 32);
			GetMetaClass() . SetLength_BA(ref fW, 32);
			GetMetaClass() . SetLength_BA(ref fTmp, 32);
			GetMetaClass() . SetLength_BA(ref fSum, 32);
			GetMetaClass() . SetLength_BA(ref fTail, 32);
		}
		#endregion Constructors

		#region Destructors
		/// <summary>
		/// Releases the eight working arrays declared in this class before running the base
		/// teardown.
		/// </summary>
		public override
		void Destroy()
		{
			SBUtils.__Global.ReleaseArrays
			(
				ref fH,
				ref fS,
				ref fM,
				ref fU,
				ref fV,
				ref fW,
				ref fTmp,
				ref fSum
			);
			base.Destroy();
		}
		#endregion Destructors

		#region Object Pascal unit: expanded statements (overridden)
		/// <summary>
		/// Only fH, fSum and fTotalLen need clearing. Process_Block overwrites fM, fU, fV, fW, fTmp
		/// and every byte of fS before reading them.
		/// </summary>
		public override
		void Reset()
		{
			base . Reset();
			GetMetaClass() . FillArray(ref fH, 0);
			GetMetaClass() . FillArray(ref fSum, 0);
			fTotalLen = 0;
		}
		#endregion Object Pascal unit: expanded statements (overridden)

		#region Object Pascal unit: expanded statements (overridden)
		/// <summary>
		/// If Source is some other TElGOSTBase, only base.Clone runs and the fields of this class
		/// keep their current values.
		/// </summary>
		public override
		void Clone(SBGOSTCommon.TElGOSTBase Source)
		{
			base . Clone(Source);
			if(! ((Source) is TElGOSTMD))
				return ;
			TElGOSTMD S = (Source) as TElGOSTMD;
			fH = SBUtils.__Global.CloneArray(S.fH);
			fS = SBUtils.__Global.CloneArray(S.fS);
			fM = SBUtils.__Global.CloneArray(S.fM);
			fU = SBUtils.__Global.CloneArray(S.fU);
			fV = SBUtils.__Global.CloneArray(S.fV);
			fW = SBUtils.__Global.CloneArray(S.fW);
			fTmp = SBUtils.__Global.CloneArray(S.fTmp);
			fSum = SBUtils.__Global.CloneArray(S.fSum);
			fTotalLen = S.fTotalLen;
		}
		#endregion Object Pascal unit: expanded statements (overridden)

		#region Object Pascal unit: expanded statements (overloaded)
		public
		void Update
			(
				System . Byte [] In_Buf,
				System . UInt32 StartIndex,
				System . UInt32 Len
			)
		{
			// Process_Data in the base class receives Hash_Block as the callback it runs on the
			// data blocks.
			Process_Data(In_Buf, (System . Int32)StartIndex, (System . Int32)Len, Hash_Block);
		}
		#endregion Object Pascal unit: expanded statements (overloaded)

		#region Object Pascal unit: expanded statements (overloaded)
		/// <summary>
		/// One-shot digest. Reset runs first, so input given to earlier Update calls is discarded.
		/// </summary>
		public
		void Calculate
			(
				System . Byte [] In_Buf,
				System . UInt32 StartIndex,
				System . UInt32 Len,
				out System . Byte [] Digest
			)
		{
			Reset();
			Update(In_Buf, StartIndex, Len);
			Final(out Digest);
		}
		#endregion Object Pascal unit: expanded statements (overloaded)

		#region Object Pascal unit: expanded statements (overloaded)
		/// <summary>
		/// Hashes Count bytes read from Source's current position in chunks of at most 16384 bytes.
		/// It stops early if Read returns no bytes.
		/// </summary>
		public
		void Calculate
			(
				System . IO . Stream Source,
				System . UInt32 Count,
				out System . Byte [] Digest
			)
		{
			System . Byte []
				Buf = null;
			Reset();
			// Count 0 means "use Source.Length". With an empty stream Count stays 0, the loop
			// exits at once and Final runs on no input.
			if(Count == 0)
				Count = (System . UInt32)Source . Length;
			System . UInt32 BytesToGo = Count;
			System . UInt32 ReadBytes;
			// Example: with Count = 40000 the first request is 16384 bytes.
			if(BytesToGo <= 16384)
				ReadBytes = BytesToGo;
			else
				ReadBytes = 16384;
			GetMetaClass() . SetLength_BA(ref Buf, (System . Int32)ReadBytes);
			System . UInt32 Index = 0;
			while(true)
			{
				if(Index >= Count)
					break;
				// Only the bytes Read returns are hashed. A read of no bytes ends the loop at the end
				// of the data.
				System . Int32 Got = Source . Read(Buf, 0, (System . Int32)ReadBytes);
				if(Got <= 0)
					break;
				Update(Buf, 0, (System . UInt32)Got);
				Index = Index + (System . UInt32)Got;
				// Shrinks the request for the last chunk. Continuing the 40000 example: after
				// 16384 bytes, 32768 <= 40000 keeps 16384; after 32768 bytes, 49152 > 40000 sets
				// ReadBytes to 7232; the next read reaches 40000 and the loop ends.
				if(Index + 16384 > Count)
					ReadBytes = Count - Index;
			}
			// The buffer is released only after Final has produced the digest.
			Final(out Digest);
			SBUtils.__Global.ReleaseArray(ref Buf);
		}
		#endregion Object Pascal unit: expanded statements (overloaded)

		#region Object Pascal unit: expanded statements (overridden)
		/// <summary>
		/// Every instance shares the single MetaClass object for helpers such as ArrayCopy and
		/// SetLength_BA.
		/// </summary>
		public override
		SBGOSTCommon.TElGOSTBase.MetaClass GetMetaClass()
		{
			return MetaClass.fInstance;
		}
		#endregion Object Pascal unit: expanded statements (overridden)

		/// <summary>
		/// Writes V[8..31] into Res[0..23] and V[0..7] XOR V[8..15] into Res[24..31]. The XOR bytes
		/// are saved in b first, because the copy moves V's bytes away from where they were read.
		/// </summary>
		private
		void ju
			(
				ref System . Byte [] Res,
				System . Byte [] V
			)
		{
			System . Byte []
				b = new System . Byte[8];
			for(int i = 0; i <= 7; i++)
				b[i] = (System . Byte)(V[i] ^ V[i + 8]);
			GetMetaClass() . ArrayCopy(V, 8, ref Res, 0, 24);
			for(int i = 0; i <= 7; i++)
				Res[i + 24] = b[i];
		}

		/// <summary>
		/// Transposes bytes so that Res[4i + k] = V[i + 8k]. For example, Res[0..3] are V[0], V[8],
		/// V[16], V[24], and Res[4] is V[1]. Res and V must be distinct arrays, since writing
		/// Res[1] = V[8] in place would destroy V[1] before it is read. The callers pass fTmp and
		/// fW.
		/// </summary>
		private
		void jv
			(
				ref System . Byte [] Res,
				System . Byte [] V
			)
		{
			for(int i = 0; i <= 7; i++)
			{
				Int32 j = i * 4;
				Res[j + 0] = V[i];
				Res[j + 1] = V[i + 8];
				Res[j + 2] = V[i + 16];
				Res[j + 3] = V[i + 24];
			}
		}

		/// <summary>
		/// XORs the 16-bit words at byte offsets 0, 2, 4, 6, 24 and 30 into r. It then shifts the
		/// array down by two bytes, dropping the first word, and stores r low byte first in bytes
		/// 30 and 31.
		/// </summary>
		private
		void jw
			(
				ref System . Byte [] Arr
			)
		{
			UInt16 r = (UInt16)(
				__Global . Get_Short(Arr, 0) ^
				__Global . Get_Short(Arr, 2) ^
				__Global . Get_Short(Arr, 4) ^
				__Global . Get_Short(Arr, 6) ^
				__Global . Get_Short(Arr, 24) ^
				__Global . Get_Short(Arr, 30));
			GetMetaClass() . ArrayCopy(Arr, 2, ref Arr, 0, 30);
			__Global . Save_Short(ref Arr, 30, r);
		}

		#region Inner Types

		#region MetaClass
		/// <summary>
		/// Holds the one instance, fInstance, created by the static constructor. It supplies array
		/// helpers, the fixed sizes and factory methods for TElGOSTMD.
		/// </summary>
		[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
		public new class MetaClass
			: SBGOSTCommon.TElGOSTBase.MetaClass
		{
			#region Fields
			internal static readonly MetaClass fInstance;
			#endregion Fields

			public MetaClass()
			{
			}

			public static MetaClass Instance
			{
				get
				{
					return fInstance;
				}
			}

			/// <summary>
			/// Reports TElGOSTMD as the class this MetaClass creates.
			/// </summary>
			public override
			System.Type ActualType
			{
				get
				{
					return typeof (TElGOSTMD);
				}
			}

            static
            MetaClass()
            {
                fInstance = new MetaClass();
            }

            #region Object Pascal unit: expanded statements (overridden)
            /// <summary>
            /// The block size equals the digest size, 32 bytes, matching the 32-byte blocks
            /// Hash_Block consumes.
            /// </summary>
            protected internal override
			UInt32 GetBlockSize()
			{
				UInt32 default_ = __Global . c_GOST_DigestSize;
				return default_;
			}
			#endregion Object Pascal unit: expanded statements (overridden)

			public virtual
			System . Int32 DigestSize()
			{
				System.Int32 default_ = __Global . c_GOST_DigestSize;
				return default_;
			}

			/// <summary>
			/// Creates an instance with the default substitution table, the same as calling the
			/// parameterless constructor.
			/// </summary>
			public
			object @new()
			{
				return new TElGOSTMD();
			}

			/// <summary>
			/// Creates an instance with the caller's substitution table.
			/// </summary>
			public
			object @new
				(
					System . Byte [,] SubstBlock
				)
			{
				return new TElGOSTMD(SubstBlock);
			}
		}
		#endregion MetaClass
		#endregion Inner Types
	}
	#endregion GOSTRMD
}

namespace SBGOSTCommon
{
	#region Global
	/// <summary>
	/// Shared GOST constants: sizes, substitution-table strings and parameter-set strings, plus one
	/// byte array set in the static constructor.
	/// </summary>
	[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
	public class __Global
	{
		#region Constants
		/// <summary>
		/// Eight bytes, the same as the stride between the fH slices Process_Block passes to
		/// int_Encrypt.
		/// </summary>
		public const
		System . Int32
			c_GOST_BlockSize = 8;
		/// <summary>
		/// Thirty-two bytes, the length of the fTmp key Process_Block passes to int_SetKey.
		/// </summary>
		public const
		System . Int32
			c_GOST_KeySize = 32;
		/// <summary>
		/// 128 hex characters in eight groups of 16. The text is identical to
		/// SB_GOSTR3411_94_TestParamSet.
		/// </summary>
		public const
		System . String
			SB_GOST3411_94_SBox =
			"4E5764D1AB8DCBBF" +
			"941A7A4D2CD11010" +
			"D6A057358D38F2F7" +
			"0F49D15AEA2F8D94" +
			"62EE4309B3F4A6A2" +
			"18C698E3C17CE57E" +
			"706B0966F7023C8B" +
			"5595BF2839B32ECC";
		public const
		System . String
			SB_GOST28147_89_TestParamSet =
			"4CDE389C2989EFB6" +
			"FFEB56C55EC29B02" +
			"9875613B113F8960" +
			"03970C798AA1D55D" +
			"E210AD43375DB38E" +
			"B42C77E7CD46CAFA" +
			"D66A201F70F41EA4" +
			"AB03F22165B844D8";
		public const
		System . String
			SB_GOST28147_89_CryptoPro_A_ParamSet =
			"93EEB31B67475ADA" +
			"3E6A1D2F292C9C95" +
			"88BD8170BA31D2AC" +
			"1FD3F06E70890B08" +
			"A5C0E78642F245C2" +
			"E65B2943FCA43459" +
			"CB0FC8F104787F37" +
			"DD15AEBD519666E4";
		public const
		System . String
			SB_GOST28147_89_CryptoPro_B_ParamSet =
			"80E7285041C57324" +
			"B200C2AB1AADF6BE" +
			"349B94985D265D13" +
			"05D1AEC79CB2BB31" +
			"29731C7AE75A4142" +
			"A38C07D9CFFFDF06" +
			"DB346A6F686E80FD" +
			"7619E985FE4835EC";
		public const
		System . String
			SB_GOST28147_89_CryptoPro_C_ParamSet =
			"10838CA7B126D994" +
			"C750BB602D010185" +
			"9B4548DAD49D5EE2" +
			"05FA122FF2A8240E" +
			"483B97FC5E723336" +
			"8FC9C651ECD7E5BB" +
			"A96E6A4D7AEFF019" +
			"661CAFC333B47D78";
		public const
		System . String
			SB_GOST28147_89_CryptoPro_D_ParamSet =
			"FB110831C6C5C00A" +
			"23BE8F66A40C93F8" +
			"6CFAD21F4FE725EB" +
			"5E60AE90025DBB24" +
			"77A671DC9DD23A83" +
			"E84B64C5D084574" +
			"915994CB7BA33E9A" +
			"D897FFD523128167" +
			"E";
		public const
		System . String
			SB_GOSTR3411_94_TestParamSet =
			"4E5764D1AB8DCBBF" +
			"941A7A4D2CD11010" +
			"D6A057358D38F2F7" +
			"0F49D15AEA2F8D94" +
			"62EE4309B3F4A6A2" +
			"18C698E3C17CE57E" +
			"706B0966F7023C8B" +
			"5595BF2839B32ECC";
		public const
		System . String
			SB_GOSTR3411_94_CryptoProParamSet =
			"A57477D14FFA66E3" +
			"54C7424A60ECB419" +
			"82909D751D4FC90B" +
			"3B122F547908A0AF" +
			"D13E1A38C7B181C6" +
			"E65605870325EBFE" +
			"9C6DF86D2EABDE20" +
			"BA893C92F8D353BC";
		/// <summary>
		/// Each parameter set from here on is a group of four constants with a shared name prefix:
		/// an integer _T and hex strings _P, _Q and _A.
		/// </summary>
		public const
		System . Int32
			SB_GOSTR3410_94_TestParamSet_T = 512;
		public const
		System . String
			SB_GOSTR3410_94_TestParamSet_P =
			"EE8172AE8996608F" +
			"B69359B89EB82A69" +
			"854510E2977A4D63" +
			"BC97322CE5DC3386" +
			"EA0A12B343E9190F" +
			"2317753984583978" +
			"6BB0C345D165976E" +
			"F2195EC9B1C379E3";
		public const
		System . String
			SB_GOSTR3410_94_TestParamSet_Q =
			"98915E7EC8265EDF" +
			"CDA31E88F24809DD" +
			"B064BDC7285DD50D" +
			"7289F0AC6F49DD2D";
		public const
		System . String
			SB_GOSTR3410_94_TestParamSet_A =
			"9E96031500C8774A" +
			"869582D4AFDE2127" +
			"AFAD2538B4B6270A" +
			"6F7C8837B50D50F2" +
			"06755984A49E5093" +
			"04D648BE2AB5AAB1" +
			"8EBE2CD46AC3D849" +
			"5B142AA6CE23E21C";
		public const
		System . Int32
			SB_GOSTR3410_94_CryptoPro_A_ParamSet_T = 1024;
		public const
		System . String
			SB_GOSTR3410_94_CryptoPro_A_ParamSet_P =
			"B4E25EFB018E3C8B" +
			"87505E2A67553C5E" +
			"DC56C2914B7E4F89" +
			"D23F03F03377E70A" +
			"2903489DD60E7841" +
			"8D3D851EDB5317C4" +
			"871E40B04228C3B7" +
			"902963C4B7D85D52" +
			"B9AA88F2AFDBEB28" +
			"DA8869D6DF846A1D" +
			"98924E925561BD69" +
			"300B9DDD05D247B5" +
			"922D967CBB026718" +
			"81C57D10E5EF72D3" +
			"E6DAD4223DC82AA1" +
			"F7D0294651A480DF";
		public const
		System . String
			SB_GOSTR3410_94_CryptoPro_A_ParamSet_Q =
			"972432A437178B30" +
			"BD96195B773789AB" +
			"2FFF15594B176DD1" +
			"75B63256EE5AF2CF";
		public const
		System . String
			SB_GOSTR3410_94_CryptoPro_A_ParamSet_A =
			"8FD36731237654BB" +
			"E41F5F1F8453E71C" +
			"A414FFC22C25D915" +
			"309E5D2E62A2A26C" +
			"7111F3FC79568DAF" +
			"A028042FE1A52A04" +
			"89805C0DE9A1A469" +
			"C844C7CABBEE625C" +
			"3078888C1D85EEA8" +
			"83F1AD5BC4E6776E" +
			"8E1A0750912DF64F" +
			"79956499F1E18247" +
			"5B0B60E2632ADCD8" +
			"CF94E9C54FD1F3B1" +
			"09D81F00BF2AB8CB" +
			"862ADF7D40B9369A";
		public const
		System . Int32
			SB_GOSTR3410_94_CryptoPro_B_ParamSet_T = 1024;
		public const
		System . String
			SB_GOSTR3410_94_CryptoPro_B_ParamSet_P =
			"C6971FC57524B30C" +
			"9018C5E621DE1549" +
			"9736854F56A6F8AE" +
			"E65A7A404632B1BC" +
			"F0349FFCAFCB0A10" +
			"3177971FC1612ADC" +
			"DB8C8CC938C70225" +
			"C8FD12AFF01B1D06" +
			"4E0AD6FDE6AB9159" +
			"166CB9F2FC171D92" +
			"F0CC7B6A6B2CD7FA" +
			"342ACBE2C9315A42" +
			"D576B1ECCE77A963" +
			"157F3D0BD96A8EB0" +
			"B0F3502AD238101B" +
			"05116334F1E5B7AB";
		public const
		System . String
			SB_GOSTR3410_94_CryptoPro_B_ParamSet_Q =
			"B09D634C10899CD7" +
			"D4C3A7657403E058" +
			"10B07C61A688BAB2" +
			"C37F475E308B0607";
		public const
		System . String
			SB_GOSTR3410_94_CryptoPro_B_ParamSet_A =
			"3D26B467D94A3FFC" +
			"9D71BF8DB8934084" +
			"137264F3C2E9EB16" +
			"DCA214B8BC7C8724" +
			"85336744934FD2EF" +
			"5943F9ED0B745B90" +
			"AA3EC8D70CDC9168" +
			"2478B664A2E1F8FB" +
			"56CEF2972FEE7EDB" +
			"084AF746419B854F" +
			"AD02CC3E3646FF2E" +
			"1A18DD4BEB3C44F7" +
			"F2745588029649674" +
			"546CC9187C207FB8" +
			"F2CECE8E2293F683" +
			"95C4704AF04BAB5";
		public const
		System . Int32
			SB_GOSTR3410_94_CryptoPro_C_ParamSet_T = 1024;
		public const
		System . String
			SB_GOSTR3410_94_CryptoPro_C_ParamSet_P =
			"9D88E6D7FE3313BD" +
			"2E745C7CDD2AB9EE" +
			"4AF3C8899E847DE7" +
			"4A33783EA68BC305" +
			"88BA1F738C6AAF8A" +
			"B350531F1854C383" +
			"7CC3C860FFD7E2E1" +
			"06C3F63B3D8A4C03" +
			"4CE73942A6C3D585" +
			"B599CF695ED7A3C4" +
			"A93B2B947B7157BB" +
			"1A1C043AB41EC856" +
			"6C6145E938A61190" +
			"6DE0D32E562494569" +
			"D7E999A0DDA5C879" +
			"BDD91FE124DF1E9";
		public const
		System . String
			SB_GOSTR3410_94_CryptoPro_C_ParamSet_Q =
			"FADD197ABD19A1B4" +
			"653EECF7ECA4D6A2" +
			"2B1F7F893B641F90" +
			"1641FBB555354FAF";
		public const
		System . String
			SB_GOSTR3410_94_CryptoPro_C_ParamSet_A =
			"7447ED7156310599" +
			"070B12609947A5C8" +
			"C8A8625CF1CF252B" +
			"407B331F93D639DD" +
			"D1BA392656DECA99" +
			"2DD035354329A1E9" +
			"5A6E32D6F47882D9" +
			"60B8F10ACAFF796D" +
			"13CD9611F853DAB6" +
			"D2623483E4678870" +
			"8493937A1A294425" +
			"98AEC2E0742022563" +
			"440FE9C18740ECE6" +
			"765AC05FAF024A64" +
			"B026E7E408840819" +
			"E962E7E5F401AE3";
		public const
		System . Int32
			SB_GOSTR3410_94_CryptoPro_D_ParamSet_T = 1024;
		public const
		System . String
			SB_GOSTR3410_94_CryptoPro_D_ParamSet_P =
			"80F102D32B0FD167" +
			"D069C27A307ADAD2" +
			"C466091904DBAA55" +
			"D5B8CC7026F2F7A1" +
			"919B890CB652C40E" +
			"054E1E9306735B43" +
			"D7B279EDDF910200" +
			"1CD9E1A831FE8A16" +
			"3EED89AB07CF2ABE" +
			"8242AC9DEDDDBF98" +
			"D62CDDD1EA4F5F15" +
			"D3A42A6677BDD293" +
			"B24260C0F27C0F1D" +
			"15948614D567B66F" +
			"A902BAA11A69AE3B" +
			"CEADBB83E399C9B5";
		public const
		System . String
			SB_GOSTR3410_94_CryptoPro_D_ParamSet_Q =
			"F0F544C418AAC234" +
			"F683F033511B65C2" +
			"1651A6078BDA2D69" +
			"BB9F732867502149";
		public const
		System . String
			SB_GOSTR3410_94_CryptoPro_D_ParamSet_A =
			"6BCC0B4FADB3889C" +
			"1E06ADD23CC09B8A" +
			"B6ECDEDF73F04632" +
			"595EE4250005D6AF" +
			"5F5ADE44CB1E26E6" +
			"263C672347CFA26F" +
			"9E9393681E6B7597" +
			"33784CDE5DBD9A14" +
			"A39369DFD99FA85C" +
			"C0D10241C4010343" +
			"F34A91393A706CF1" +
			"2677CBFA1F578D6B" +
			"6CFBE8A1242CFCC9" +
			"4B3B653A476E145E" +
			"3862C18CC3FED825" +
			"7CFEF74CDB205BF1";
		public const
		System . Int32
			SB_GOSTR3410_94_CryptoPro_XchA_ParamSet_T = 1024;
		public const
		System . String
			SB_GOSTR3410_94_CryptoPro_XchA_ParamSet_P =
			"CA3B3F2EEE9FD463" +
			"17D49595A9E7518E" +
			"6C63D8F4EB4D22D1" +
			"0D28AF0B8839F079" +
			"F8289E603B035307" +
			"84B9BB5A1E76859E" +
			"4850C670C7B71C0D" +
			"F84CA3E0D6C177FE" +
			"9F78A9D8433230A8" +
			"83CD82A2B2B5C7A3" +
			"306980278570CDB7" +
			"9BF01074A69C9623" +
			"348824B0C53791D5" +
			"3C6A78CAB69E1CFB" +
			"28368611A397F50F" +
			"541E16DB348DBE5F";
		public const
		System . String
			SB_GOSTR3410_94_CryptoPro_XchA_ParamSet_Q =
			"CAE4D85F80C14770" +
			"4B0CA48E85FB00A9" +
			"057AA4ACC44668E1" +
			"7F1996D7152690D9";
		public const
		System . String
			SB_GOSTR3410_94_CryptoPro_XchA_ParamSet_A =
			"BE27D652F2F1E339" +
			"DA734211B85B06AE" +
			"4DE236AA8FBEEB3F" +
			"1ADCC52CD4385377" +
			"7E834A6A51813867" +
			"8A8ADBD3A55C70A7" +
			"EAB1BA7A07195486" +
			"77AAF4E609FFB47F" +
			"6B9D7E45B0D06D83" +
			"D7ADC53310ABD857" +
			"83E7317F7EC73268" +
			"B6A9C08D260B85D8" +
			"485696CA39C17B17" +
			"F044D1E050489036" +
			"ABD381C5E6BF82BA" +
			"352A1AFF136601AF";
		public const
		System . Int32
			SB_GOSTR3410_94_CryptoPro_XchB_ParamSet_T = 1024;
		public const
		System . String
			SB_GOSTR3410_94_CryptoPro_XchB_ParamSet_P =
			"9286DBDA91ECCFC3" +
			"060AA5598318E2A6" +
			"39F5BA90A4CA6561" +
			"57B2673FB191CD05" +
			"89EE05F4CEF1BD13" +
			"508408271458C308" +
			"51CE7A4EF534742B" +
			"FB11F4743C8F787B" +
			"11193BA304C0E6BC" +
			"A25701BF88AF1CB9" +
			"B8FD4711D89F88E3" +
			"2B37D95316541BF1" +
			"E5DBB4989B3DF136" +
			"59B88C0F97A3C108" +
			"7B9F2D5317D557DC" +
			"D4AFC6D0A754E279";
		public const
		System . String
			SB_GOSTR3410_94_CryptoPro_XchB_ParamSet_Q =
			"C966E9B3B8B7CDD8" +
			"2FF0F83AF87036C3" +
			"8F42238EC50A876C" +
			"D390E43D67B6013F";
		public const
		System . String
			SB_GOSTR3410_94_CryptoPro_XchB_ParamSet_A =
			"7E9C3096676F51E3" +
			"B2F9884CF0AC2156" +
			"779496F410E049CE" +
			"D7E53D8B7B5B366B" +
			"1A6008E5196605A5" +
			"5E89C3190DABF80B" +
			"9F1163C979FCD183" +
			"28DAE5E9048811B3" +
			"70107BB7715F8209" +
			"1BB9DE0E33EE2FED" +
			"6255474F8769FCE5" +
			"EAFAEEF1CB5A32E0" +
			"D5C6C2F0FC0B3447" +
			"072947F5B4C38766" +
			"6993A333FC06568E" +
			"534AD56D2338D729";
		public const
		System . Int32
			SB_GOSTR3410_94_CryptoPro_XchC_ParamSet_T = 1024;
		public const
		System . String
			SB_GOSTR3410_94_CryptoPro_XchC_ParamSet_P =
			"B194036ACE14139D" +
			"36D64295AE6C50FC" +
			"4B7D65D8B340711" +
			"366CA93F383653908" +
			"EE637BE428051D86" +
			"612670AD7B402C09" +
			"B820FA77D9DA29C8" +
			"111A8496DA6C261A5" +
			"3ED252E4D8A69A20" +
			"376E6ADDB3BDCD3" +
			"31749A491A184B8FD" +
			"A6D84C31CF05F9119" +
			"B5ED35246EA4562D8" +
			"5928BA1136A8D0E5A" +
			"7E5C764BA8902029A" +
			"1336C631A1D";
		public const
		System . String
			SB_GOSTR3410_94_CryptoPro_XchC_ParamSet_Q =
			"96120477DF0F3896" +
			"628E6F4A88D83C93" +
			"204C210FF262BCCB" +
			"7DAE450355125259";
		public const
		System . String
			SB_GOSTR3410_94_CryptoPro_XchC_ParamSet_A =
			"3F1817052BAA7598FE3" +
			"E4F4FC5C5F616E122C" +
			"FF9EBD89EF81DC7CE" +
			"8BF56CC64B43586C8" +
			"0F1C4F56DD5718FDD" +
			"76300BE336784259CA" +
			"25AADE5A483F64C02A" +
			"20CF4A10F9C189C43" +
			"3DEFE31D263E6C9764" +
			"660A731ECCAECB74C" +
			"8279303731E8CF6920" +
			"5BC73E5A70BDF93E5B" +
			"B681DAB4EEB9C733CA" +
			"AB2F673C475E0ECA92" +
			"1D29782E";
		/// <summary>
		/// A 32-byte array, the same length as c_GOST_KeySize. It is static readonly rather than
		/// const because C# allows no const arrays, so the static constructor fills it.
		/// </summary>
		public static
			readonly System . Byte []
			SB_GOST_CRYPTOPRO_KEYMESH_C;
		#endregion Constants
		static
		__Global()
		{
			SB_GOST_CRYPTOPRO_KEYMESH_C = new System . Byte []
			{
				105,0,114,34,100,201,4,35,141,58,219,150,70,233,42,196,
				24,254,172,148,0,237,7,18,192,134,220,194,239,76,169,43,
			};
		}
	}
	#endregion Global

	#region Unit
	/// <summary>
	/// Empty subclass that exposes the SBGOSTCommon __Global constants under the name Unit.
	/// </summary>
	[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
	public class Unit
		: __Global
	{
	}
	#endregion Unit
}

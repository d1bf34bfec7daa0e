/*
 * Derives keys and pads from AES, compresses message bytes with the NH inner-product hash, folds
 * 64-bit words into polynomial accumulators modulo p64, and reduces each stream to a 32-bit word
 * modulo p36. NH_Update buffers input in 64-byte blocks and sends whole multiples of 64 through
 * NH_Transform and NH_Aux into one 64-bit state per output stream. IP_Short turns a buffer of
 * 64-bit words into the output words, and IP_Long does the same for the words in Poly_Accum; both
 * write each word most significant byte first. PDF_gen_XOR then XORs an AES block, chosen by the
 * nonce, over the result. State lives in TPDFContext, TNHContext and TUHASHContext passed by ref,
 * and PDF_Init and NH_Init must run before the methods that read them. The output length of 4, 8,
 * 12 or 16 bytes sets the number of 32-bit streams and which part of the pad is used.
 */
using System;
using System.Runtime.InteropServices;

using SBUtils;

namespace SBUMAC
{
	[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
	public partial class __Global
    {
		public const
		  System.Int32 AES_BLOCK_LEN = 16;
		public const
		  System.Int32 UMAC_KEY_LEN = 16;
		public const
		  System.Int32 L1_KEY_LEN = 1024;
		public const
		  System.Int32 L1_KEY_SHIFT = 16;
		/// <summary>
		/// Besides its padding meaning, this value also serves as the shift count of 32 in
		/// Save_UINT64, Poly_Hash and IP_Aux, so changing it changes those shifts too.
		/// </summary>
		public const
		  System.Int32 L1_PAD_BOUNDARY = 32;
		/// <summary>
		/// NH_Update collects input in HC.Data until it holds this many bytes, and it only passes
		/// multiples of this size to NH_Transform.
		/// </summary>
		public const
		  System.Int32 HASH_BUF_BYTES = 64;
		internal const
		  System.Int32 sizeof_UINT64 = 8;
		internal const
		  System.Int32 sizeof_UINT32 = 4;
		/// <summary>
		/// Equals 2^36 - 5, so 2^36 is congruent to 5 modulo this value; IP_Reduce_P36 relies on
		/// that to fold the high bits.
		/// </summary>
		internal const
		  System.UInt64 p36 = 0xFFFFFFFFBL;
		/// <summary>
		/// Equals 2^36 - 1 and masks the low 36 bits of a 64-bit value in IP_Reduce_P36.
		/// </summary>
		internal const
		  System.UInt64 m36 = 0xFFFFFFFFFL;
		/// <summary>
		/// Equals 2^64 - 59; Poly_Hash subtracts 59 (2^64 minus this value) from words it escapes,
		/// and IP_Long subtracts this value once to bring an accumulator below it.
		/// </summary>
		internal const
		  System.UInt64 p64 = 0xFFFFFFFFFFFFFFC5L;
		/// <summary>
		/// Idx counts 32-bit words, not bytes, and the low byte is written first: Idx 2 with V
		/// 0x11223344 sets bytes 8..11 to 44 33 22 11.
		/// </summary>
		internal static
		  void Save_UINT32 (ref byte[] Res, int Idx, uint V)
		{
			Idx *= 4;
			Res[Idx + 0] = (byte)(V & 0xFF);
			Res[Idx + 1] = (byte)((V & 0xFF00) >> 8);
			Res[Idx + 2] = (byte)((V & 0xFF0000) >> 16);
			Res[Idx + 3] = (byte)((V & 0xFF000000) >> 24);
		}
		/// <summary>
		/// Writes with the same word indexing and low-byte-first layout as Save_UINT32; PDF_gen_XOR
		/// uses it to update the two words of Ctx.Nonce.
		/// </summary>
		internal static
		  void zk (ref byte[] Res, int Idx, uint V)
		{
			Idx *= 4;
			Res[Idx + 0] = (byte)(V & 0xFF);
			Res[Idx + 1] = (byte)((V & 0xFF00) >> 8);
			Res[Idx + 2] = (byte)((V & 0xFF0000) >> 16);
			Res[Idx + 3] = (byte)((V & 0xFF000000) >> 24);
		}
		/// <summary>
		/// Idx counts 8-byte words, so Idx 1 fills bytes 8..15, least significant byte first; the
		/// 32-bit shift for byte 4 comes from L1_PAD_BOUNDARY.
		/// </summary>
		internal static
		  void Save_UINT64 (ref byte[] Res, int Idx, ulong V)
		{
			Idx *= 8;
			Res[Idx + 0] = (byte)(V & 0xFFL);
			Res[Idx + 1] = (byte)((V & 0xFF00L) >> 8);
			Res[Idx + 2] = (byte)((V & 0xFF0000L) >> 16);
			Res[Idx + 3] = (byte)((V & 0xFF000000L) >> 24);
			Res[Idx + 4] = (byte)((V & 0xFF00000000L) >> L1_PAD_BOUNDARY);
			Res[Idx + 5] = (byte)((V & 0xFF0000000000L) >> 40);
			Res[Idx + 6] = (byte)((V & 0xFF000000000000L) >> 48);
			Res[Idx + 7] = (byte)((V & 0xFF00000000000000L) >> 56);
		}
		/// <summary>
		/// A null array is checksummed as zero bytes.
		/// </summary>
		internal static
		  uint CRC32 (byte[] Arr)
		{
			return SBCRC.__Global.CRC32 (Arr, 0, (Arr != null) ? ((System.Array) Arr).Length : 0);
		}
		/// <summary>
		/// Writes each element as 8 bytes, low byte first, into a temporary buffer of Qnt * 8
		/// bytes, checksums that buffer, then releases it; a null or empty array gives the checksum
		/// of zero bytes.
		/// </summary>
		internal static
		  uint CRC32 (ulong[] Arr)
		{
			byte[] b = null;
			int Qnt = (Arr != null) ? ((System.Array) Arr).Length : 0;
			int Idx = Qnt * 8;
			SBUtils.__Global.SetLength (ref b, Idx);
			Idx = 0;
			int i1 = ((Arr != null) ? ((System.Array) Arr).Length : 0) - 1;
			// With an empty array i1 is -1, so the copy loop is skipped entirely.
			if (Idx <= i1)
			{
				i1++;
				do
				{
					Save_UINT64 (ref b, Idx, Arr[Idx]);
					++Idx;
				} while (Idx != i1);
			}
			uint _result = SBCRC.__Global.CRC32 (b, 0, Qnt * 8);
			SBUtils.__Global.ReleaseArray (ref b);
			return _result;
		}
		/// <summary>
		/// Same as the ulong overload but with 4 bytes per element, so an array of 3 values gives a
		/// 12-byte buffer.
		/// </summary>
		internal static
		  uint CRC32 (uint[] Arr)
		{
			byte[] b = null;
			int Qnt = (Arr != null) ? ((System.Array) Arr).Length : 0;
			int Idx = Qnt * 4;
			SBUtils.__Global.SetLength (ref b, Idx);
			Idx = 0;
			int i1 = ((Arr != null) ? ((System.Array) Arr).Length : 0) - 1;
			if (Idx <= i1)
			{
				i1++;
				do
				{
					Save_UINT32 (ref b, Idx, Arr[Idx]);
					++Idx;
				} while (Idx != i1);
			}
			uint _result = SBCRC.__Global.CRC32 (b, 0, Qnt * 4);
			SBUtils.__Global.ReleaseArray (ref b);
			return _result;
		}
		/// <summary>
		/// Unlike Save_UINT32, StartIndex is a byte offset and the most significant byte comes
		/// first: V 0x11223344 at offset 4 sets bytes 4..7 to 11 22 33 44.
		/// </summary>
		internal static
		  void STORE_UINT32_REVERSED (ref byte[] Arr, int StartIndex, uint V)
		{
			Arr[StartIndex + 3] = (byte)(V & 0xFF);
			Arr[StartIndex + 2] = (byte)((V & 0xFF00) >> 8);
			Arr[StartIndex + 1] = (byte)((V & 0xFF0000) >> 16);
			Arr[StartIndex + 0] = (byte)((V & 0xFF000000) >> 24);
		}
		/// <summary>
		/// Compares as unsigned 64-bit values and returns 1, 0 or -1; IP_Long uses it to test
		/// whether an accumulator has reached p64.
		/// </summary>
		internal static
		  int Cmp64 (ulong V1, ulong V2)
		{
			int _result;
			if (V1 > V2)
			{
				_result = 1;
			}
			else if (V1 == V2)
			{
				_result = 0;
			}
			else
			{
				_result = -1;
			}
			return _result;
		}
		/// <summary>
		/// Copies all of Src starting at index 0, so Dst must be at least as long as Src; a null
		/// Src copies nothing.
		/// </summary>
		internal static
		  void Copy_Array (ref byte[] Dst, byte[] Src)
		{
			int Idx = 0;
			int i = ((Src != null) ? ((System.Array) Src).Length : 0) - 1;
			if (Idx <= i)
			{
				i++;
				do
				{
					Dst[Idx] = Src[Idx];
					++Idx;
				} while (Idx != i);
			}
		}
		/// <summary>
		/// Reads Src from index 0 and writes from StartIndex; when Qnt is zero or negative nothing
		/// is copied.
		/// </summary>
		internal static
		  void Copy_Array (ref byte[] Dst, int StartIndex, byte[] Src, int Qnt)
		{
			int Idx = 0;
			int i = Qnt - 1;
			if (Idx <= i)
			{
				i++;
				do
				{
					Dst[StartIndex + Idx] = Src[Idx];
					++Idx;
				} while (Idx != i);
			}
		}
		/// <summary>
		/// Both arrays must hold Qnt bytes past their offsets; NH_Update uses this to move input
		/// into and out of the 64-byte buffer.
		/// </summary>
		internal static
		  void Copy_Array (ref byte[] Dst, int OffsetDst, byte[] Src, int OffsetSrc, int Qnt)
		{
			int Idx = 0;
			int i = Qnt - 1;
			if (Idx <= i)
			{
				i++;
				do
				{
					Dst[OffsetDst + Idx] = Src[OffsetSrc + Idx];
					++Idx;
				} while (Idx != i);
			}
		}
		internal static
		  void Copy_Array (ref ulong[] Dst, ulong[] Src)
		{
			int Idx = 0;
			int i = ((Src != null) ? ((System.Array) Src).Length : 0) - 1;
			if (Idx <= i)
			{
				i++;
				do
				{
					Dst[Idx] = Src[Idx];
					++Idx;
				} while (Idx != i);
			}
		}
		/// <summary>
		/// Zeroes nBytes bytes starting at OffsetDst; zero or negative nBytes leaves Dst unchanged.
		/// </summary>
		internal static
		  void Clear_Array (ref byte[] Dst, int OffsetDst, int nBytes)
		{
			int Idx = 0;
			int i = nBytes - 1;
			if (Idx <= i)
			{
				i++;
				do
				{
					Dst[Idx + OffsetDst] = 0;
					++Idx;
				} while (Idx != i);
			}
		}
		internal static
		  void Clear_Array (ref byte[] Dst)
		{
			int Idx = 0;
			int i = ((Dst != null) ? ((System.Array) Dst).Length : 0) - 1;
			if (Idx <= i)
			{
				i++;
				do
				{
					Dst[Idx] = 0;
					++Idx;
				} while (Idx != i);
			}
		}
		/// <summary>
		/// Both factors are widened before multiplying, so the full product is kept; the largest,
		/// (2^32 - 1)^2 = 2^64 - 2^33 + 1, still fits in a ulong.
		/// </summary>
		internal static
		  ulong Mult64 (uint V1, uint V2)
		{
			ulong _result = (ulong)V1 * (ulong)V2;
			return _result;
		}
		/// <summary>
		/// Fills nBytes of OutBuf by encrypting 16-byte counter blocks under Key; Idx chooses which
		/// derived key is produced (0 in PDF_Init, 1 in NH_Init), so the outputs for different Idx
		/// values differ.
		/// </summary>
		internal static
		  void KDF (ref byte[] OutBuf, uint[] Key, int Idx, int nBytes)
		{
			byte[] Stream = new byte[16];
			byte[] Output = new byte[16];
			int i = 0;
			int i1 = ((Stream != null) ? ((System.Array) Stream).Length : 0) - 1;
			if (i <= i1)
			{
				i1++;
				do
				{
					Stream[i] = 0;
					++i;
				} while (i != i1);
			}
			int Rp = 0;
			i = 1;
			int Lim = 15;
			// Block layout: byte 7 holds Idx and byte 15 holds a counter starting at 1, with all
			// other bytes zero; the counter is stored as a byte, so it only tells apart the first
			// 255 blocks.
			Stream[7] = (byte)Idx;
			Stream[Lim] = (byte)i;
			while (true)
			{
				// Each full 16-byte block uses the next counter value: for nBytes 40, counters 1
				// and 2 fill bytes 0..31 and the loop exits with 8 bytes left.
				if (nBytes < 16) { break; }
				SBAES.__Global.Encrypt128 (Stream, Key, out Output);
				Copy_Array (ref OutBuf, Rp, Output, 16);
				++i;
				Rp += 16;
				Stream[Lim] = (byte)i;
				nBytes -= 16;
			}
			// The remainder uses the counter already set for the next block (3 in the 40-byte
			// case), and only its first nBytes bytes are kept.
			if (nBytes > 0)
			{
				SBAES.__Global.Encrypt128 (Stream, Key, out Output);
				Copy_Array (ref OutBuf, Rp, Output, nBytes);
			}
		}
		/// <summary>
		/// Derives a 16-byte key with KDF index 0, expands it into Ctx.PRF_Key, and primes
		/// Ctx.Cache with the encryption of a zeroed Ctx.Nonce, so the cache check in PDF_gen_XOR
		/// matches the stored nonce from the first call on.
		/// </summary>
		internal static
		  void PDF_Init (ref TPDFContext Ctx, uint[] PRF_Key)
		{
			byte[] Key = null;
			byte[] Exp_Key = new byte[16];
			byte[] a7 = Exp_Key;
			int i8;
			if (Exp_Key != null)
			{
				i8 = ((System.Array) a7).Length;
			}
			else
			{
				i8 = 0;
			}
			SBUtils.__Global.SetLength (ref Key, i8);
			KDF (ref Key, PRF_Key, 0, 16);
			int i = 0;
			int i1 = ((Key != null) ? ((System.Array) Key).Length : 0) - 1;
			if (i <= i1)
			{
				i1++;
				do
				{
					Exp_Key[i] = Key[i];
					++i;
				} while (i != i1);
			}
			SBAES.__Global.ExpandKeyForEncryption128 (Exp_Key, out Ctx.PRF_Key);
			i = 0;
			// Clearing the nonce and encrypting it together keeps the invariant that Ctx.Cache is
			// always the encryption of Ctx.Nonce.
			int i2 = ((Ctx.Nonce != null) ? ((System.Array) Ctx.Nonce).Length : 0) - 1;
			if (i <= i2)
			{
				i2++;
				do
				{
					Ctx.Nonce[i] = 0;
					++i;
				} while (i != i2);
			}
			SBAES.__Global.Encrypt128 (Ctx.Nonce, Ctx.PRF_Key, out Ctx.Cache);
			SBUtils.__Global.ReleaseArray (ref Key);
		}
		/// <summary>
		/// XORs the first UMAC_OutputLen bytes of Buf with part of the AES encryption of the nonce,
		/// and re-encrypts only when the cached nonce words differ from the new ones.
		/// </summary>
		internal static
		  void PDF_gen_XOR (ref TPDFContext Ctx, byte[] Nonce, ref byte[] Buf, int UMAC_OutputLen)
		{
			byte ExtBits;
			byte[] PadNonceStream = null;
			byte[] NonceStream = null;
			SBUtils.__Global.SetLength (ref PadNonceStream, 4);
			SBUtils.__Global.SetLength (ref NonceStream, 8);
			Clear_Array (ref NonceStream);
			// At most 8 nonce bytes are used; a shorter nonce is padded with zeros and a longer
			// one is cut off.
			int Lim = (int)(SBUtils.__Global.Min ((long)((NonceStream != null) ? ((System.Array) NonceStream).Length : 0), (long)((Nonce != null) ? ((System.Array) Nonce).Length : 0)) - 1L);
			int i = 0;
			if (i <= Lim)
			{
				Lim++;
				do
				{
					NonceStream[i] = Nonce[i];
					++i;
				} while (i != Lim);
			}
			// For a 4-byte output the low two bits of the last nonce byte select one of four
			// 32-bit pad words; for 8 bytes the low bit selects one of two 64-bit words; longer
			// outputs use the block from its start.
			if (UMAC_OutputLen == 4)
			{
				ExtBits = 3;
			}
			else if (UMAC_OutputLen == 8)
			{
				ExtBits = 1;
			}
			else if (UMAC_OutputLen > 8)
			{
				ExtBits = 0;
			}
			else
			{
				ExtBits = 0;
			}
			int _ExtIdx;
			if (ExtBits != 0)
			{
				// Example: last nonce byte 0x06 gives _ExtIdx 2 for a 4-byte output (pad word 2)
				// and 0 for an 8-byte output (6 & 1 = 0).
				_ExtIdx = (int)NonceStream[7] & ExtBits;
			}
			else
			{
				_ExtIdx = 0;
			}
			Save_UINT32 (ref PadNonceStream, 0, Get_UINT32 (NonceStream, 1));
			// Clears the ExtBits positions in byte 3 of the copied second word, so those bits do
			// not take part in the cache comparison and are stored only through _ExtIdx.
			PadNonceStream[3] = (byte)(PadNonceStream[3] & ~ExtBits);
			// Ctx.Nonce, its words and Ctx.Cache are only rewritten when either word differs, so
			// nonces that match after masking share one AES call.
			if ((Get_UINT32 (PadNonceStream, 0) != Get_UINT32 (Ctx.Nonce, 1)) || (Get_UINT32 (NonceStream, 0) != Get_UINT32 (Ctx.Nonce, 0)))
			{
				zk (ref Ctx.Nonce, 0, Get_UINT32 (NonceStream, 0));
				zk (ref Ctx.Nonce, 1, Get_UINT32 (PadNonceStream, 0));
				SBAES.__Global.Encrypt128 (Ctx.Nonce, Ctx.PRF_Key, out Ctx.Cache);
			}
			// Output lengths other than 4, 8, 12 and 16 leave Buf unchanged; 12 uses the first
			// 64-bit pad word plus 32-bit word 2, and 16 uses both 64-bit words.
			if (UMAC_OutputLen == 4)
			{
				Save_UINT32 (ref Buf, 0, Get_UINT32 (Buf, 0) ^ Get_UINT32 (Ctx.Cache, _ExtIdx));
			}
			else if (UMAC_OutputLen == 8)
			{
				Save_UINT64 (ref Buf, 0, Get_UINT64 (Buf, 0) ^ Get_UINT64 (Ctx.Cache, _ExtIdx));
			}
			else if (UMAC_OutputLen == 12)
			{
				Save_UINT64 (ref Buf, 0, Get_UINT64 (Buf, 0) ^ Get_UINT64 (Ctx.Cache, 0));
				Save_UINT32 (ref Buf, 2, Get_UINT32 (Buf, 2) ^ Get_UINT32 (Ctx.Cache, 2));
			}
			else if (UMAC_OutputLen == 16)
			{
				Save_UINT64 (ref Buf, 0, Get_UINT64 (Buf, 0) ^ Get_UINT64 (Ctx.Cache, 0));
				Save_UINT64 (ref Buf, 1, Get_UINT64 (Buf, 1) ^ Get_UINT64 (Ctx.Cache, 1));
			}
			SBUtils.__Global.ReleaseArrays (ref PadNonceStream, ref NonceStream);
		}
		/// <summary>
		/// Empties the 64-byte input buffer, restarts the byte count that NH_Transform uses as the
		/// key offset, and zeroes every stream state, while keeping NH_Key.
		/// </summary>
		internal static
		  void NH_Reset (ref TNHContext Ctx)
		{
			Ctx.Bytes_Hashed = 0;
			Ctx.Next_Data_Empty = 0;
			int i = 0;
			int i1 = ((Ctx.Data != null) ? ((System.Array) Ctx.Data).Length : 0) - 1;
			if (i <= i1)
			{
				i1++;
				do
				{
					Ctx.Data[i] = 0;
					++i;
				} while (i != i1);
			}
			i = 0;
			int i2 = ((Ctx.State != null) ? ((System.Array) Ctx.State).Length : 0) - 1;
			if (i <= i2)
			{
				i2++;
				do
				{
					Ctx.State[i] = 0L;
					++i;
				} while (i != i2);
			}
		}
		/// <summary>
		/// Runs Num_Items 32-bit words, starting at word Idx, through SwapUInt32 and writes them
		/// back in place; the byte order of the host is not checked here.
		/// </summary>
		internal static
		  void Endian_Convert_if_LE_4 (ref byte[] Buf, int Idx, int Num_Items)
		{
			int i = 0;
			int i1 = Num_Items - 1;
			if (i <= i1)
			{
				i1++;
				do
				{
					Save_UINT32 (ref Buf, Idx + i, SBUtils.__Global.SwapUInt32 (Get_UINT32 (Buf, Idx + i)));
					++i;
				} while (i != i1);
			}
		}
		internal static
		  void Endian_Convert_if_LE_8 (ref ulong[] Buf, int Idx, int Num_Items)
		{
			int i = 0;
			int i1 = Num_Items - 1;
			if (i <= i1)
			{
				i1++;
				do
				{
					Buf[Idx + i] = SBUtils.__Global.SwapUInt64 (Buf[Idx + i]);
					++i;
				} while (i != i1);
			}
		}
		/// <summary>
		/// The whole NH_Key array is filled from KDF index 1 and its words are converted before
		/// NH_Reset, so NH_Key must already be allocated to its full length.
		/// </summary>
		internal static
		  void NH_Init (ref TNHContext Ctx, uint[] PRF_Key)
		{
			KDF (ref Ctx.NH_Key, PRF_Key, 1, (Ctx.NH_Key != null) ? ((System.Array) Ctx.NH_Key).Length : 0);
			Endian_Convert_if_LE_4 (ref Ctx.NH_Key, 0, ((Ctx.NH_Key != null) ? ((System.Array) Ctx.NH_Key).Length : 0) / 4);
			NH_Reset (ref Ctx);
		}
		/// <summary>
		/// One-stream NH: each 32-byte block adds the products of pairs (K0+D0)*(K4+D4) through
		/// (K3+D3)*(K7+D7) to State[0], and the key window moves 8 words per block.
		/// </summary>
		internal static
		  void NH_Aux4 (byte[] NH_Key, uint Key_Offset, byte[] Buf, uint BufOffset, ref ulong[] State, uint nBytes)
		{
			ulong State0;
			// Only whole 32-byte blocks are hashed; the remainder of nBytes modulo 32 is ignored,
			// and NH_Update only passes multiples of 64.
			int Num_Elements = (int)(nBytes / 32);
			uint Data_Offset;
			uint Key_Idx;
			Data_Offset = 0;
			Key_Idx = 0;
			State0 = State[0];
			while (true)
			{
				if (Num_Elements <= 0) { break; }
				uint D0 = Get_UINT32 (Buf, (int)BufOffset, (int)(Data_Offset + 0));
				uint D1 = Get_UINT32 (Buf, (int)BufOffset, (int)(Data_Offset + 1));
				uint D2 = Get_UINT32 (Buf, (int)BufOffset, (int)(Data_Offset + 2));
				uint D3 = Get_UINT32 (Buf, (int)BufOffset, (int)(Data_Offset + 3));
				uint D4 = Get_UINT32 (Buf, (int)BufOffset, (int)(Data_Offset + 4));
				uint D5 = Get_UINT32 (Buf, (int)BufOffset, (int)(Data_Offset + 5));
				uint D6 = Get_UINT32 (Buf, (int)BufOffset, (int)(Data_Offset + 6));
				uint D7 = Get_UINT32 (Buf, (int)BufOffset, (int)(Data_Offset + 7));
				uint K0 = Get_UINT32 (NH_Key, (int)Key_Offset, (int)(Key_Idx + 0));
				uint K1 = Get_UINT32 (NH_Key, (int)Key_Offset, (int)(Key_Idx + 1));
				uint K2 = Get_UINT32 (NH_Key, (int)Key_Offset, (int)(Key_Idx + 2));
				uint K3 = Get_UINT32 (NH_Key, (int)Key_Offset, (int)(Key_Idx + 3));
				uint K4 = Get_UINT32 (NH_Key, (int)Key_Offset, (int)(Key_Idx + 4));
				uint K5 = Get_UINT32 (NH_Key, (int)Key_Offset, (int)(Key_Idx + 5));
				uint K6 = Get_UINT32 (NH_Key, (int)Key_Offset, (int)(Key_Idx + 6));
				uint K7 = Get_UINT32 (NH_Key, (int)Key_Offset, (int)(Key_Idx + 7));
				// Sums such as K0 + D0 wrap modulo 2^32 as uint, and State0 wraps modulo 2^64;
				// both are part of the arithmetic.
				State0 += Mult64 (K0 + D0, K4 + D4);
				State0 += Mult64 (K1 + D1, K5 + D5);
				State0 += Mult64 (K2 + D2, K6 + D6);
				State0 += Mult64 (K3 + D3, K7 + D7);
				Data_Offset += 8;
				Key_Idx += 8;
				Num_Elements -= 1;
			}
			State[0] = State0;
		}
		/// <summary>
		/// Two streams over the same data: stream 1 uses the key shifted 4 words (16 bytes)
		/// further, so each block reads key words 0..11 relative to Key_Idx.
		/// </summary>
		internal static
		  void NH_Aux8 (byte[] NH_Key, uint Key_Offset, byte[] Buf, uint BufOffset, ref ulong[] State, uint nBytes)
		{
			ulong State0, State1;
			int Num_Elements = (int)(nBytes / 32);
			uint Data_Offset, Key_Idx;
			uint Key5, Key6, Key7;
			Data_Offset = 0;
			Key_Idx = 0;
			State0 = State[0];
			State1 = State[1];
			// Key words 0..3 are read once before the loop; afterwards they are carried over from
			// Key8..Key11, because the window moves 8 words and words 8..11 become words 0..3 of
			// the next block.
			uint Key0 = Get_UINT32 (NH_Key, (int)Key_Offset, (int)(Key_Idx + 0));
			uint Key1 = Get_UINT32 (NH_Key, (int)Key_Offset, (int)(Key_Idx + 1));
			uint Key2 = Get_UINT32 (NH_Key, (int)Key_Offset, (int)(Key_Idx + 2));
			uint Key3 = Get_UINT32 (NH_Key, (int)Key_Offset, (int)(Key_Idx + 3));
			while (true)
			{
				uint D0, D1, D2, D3, D4, D5, D6, D7;
				if (Num_Elements <= 0) { break; }
				D0 = Get_UINT32 (Buf, (int)BufOffset, (int)(Data_Offset + 0));
				D1 = Get_UINT32 (Buf, (int)BufOffset, (int)(Data_Offset + 1));
				D2 = Get_UINT32 (Buf, (int)BufOffset, (int)(Data_Offset + 2));
				D3 = Get_UINT32 (Buf, (int)BufOffset, (int)(Data_Offset + 3));
				D4 = Get_UINT32 (Buf, (int)BufOffset, (int)(Data_Offset + 4));
				D5 = Get_UINT32 (Buf, (int)BufOffset, (int)(Data_Offset + 5));
				D6 = Get_UINT32 (Buf, (int)BufOffset, (int)(Data_Offset + 6));
				D7 = Get_UINT32 (Buf, (int)BufOffset, (int)(Data_Offset + 7));
				uint Key4 = Get_UINT32 (NH_Key, (int)Key_Offset, (int)(Key_Idx + 4));
				Key5 = Get_UINT32 (NH_Key, (int)Key_Offset, (int)(Key_Idx + 5));
				Key6 = Get_UINT32 (NH_Key, (int)Key_Offset, (int)(Key_Idx + 6));
				Key7 = Get_UINT32 (NH_Key, (int)Key_Offset, (int)(Key_Idx + 7));
				uint Key8 = Get_UINT32 (NH_Key, (int)Key_Offset, (int)(Key_Idx + 8));
				uint Key9 = Get_UINT32 (NH_Key, (int)Key_Offset, (int)(Key_Idx + 9));
				uint Key10 = Get_UINT32 (NH_Key, (int)Key_Offset, (int)(Key_Idx + 10));
				uint Key11 = Get_UINT32 (NH_Key, (int)Key_Offset, (int)(Key_Idx + 11));
				State0 += Mult64 (Key0 + D0, Key4 + D4);
				State1 += Mult64 (Key4 + D0, Key8 + D4);
				State0 += Mult64 (Key1 + D1, Key5 + D5);
				State1 += Mult64 (Key5 + D1, Key9 + D5);
				State0 += Mult64 (Key2 + D2, Key6 + D6);
				State1 += Mult64 (Key6 + D2, Key10 + D6);
				State0 += Mult64 (Key3 + D3, Key7 + D7);
				State1 += Mult64 (Key7 + D3, Key11 + D7);
				Key0 = Key8;
				Key1 = Key9;
				Key2 = Key10;
				Key3 = Key11;
				Data_Offset += 8;
				Key_Idx += 8;
				Num_Elements -= 1;
			}
			State[0] = State0;
			State[1] = State1;
		}
		/// <summary>
		/// Three streams, each shifted 4 key words from the one before, so each block needs key
		/// words 0..15; the first 8 are carried over from the previous block and only 8 new words
		/// are read.
		/// </summary>
		internal static
		  void NH_Aux12 (byte[] NH_Key, uint Key_Offset, byte[] Buf, uint BufOffset, ref ulong[] State, uint nBytes)
		{
			ulong State0, State1, State2;
			int Num_Elements = (int)(nBytes / 32);
			uint Data_Offset, Key_Idx;
			uint Key0, Key1, Key2, Key3, Key4, Key5, Key6, Key7;
			Data_Offset = 0;
			Key_Idx = 0;
			State0 = State[0];
			State1 = State[1];
			State2 = State[2];
			Key0 = Get_UINT32 (NH_Key, (int)Key_Offset, (int)(Key_Idx + 0));
			Key1 = Get_UINT32 (NH_Key, (int)Key_Offset, (int)(Key_Idx + 1));
			Key2 = Get_UINT32 (NH_Key, (int)Key_Offset, (int)(Key_Idx + 2));
			Key3 = Get_UINT32 (NH_Key, (int)Key_Offset, (int)(Key_Idx + 3));
			Key4 = Get_UINT32 (NH_Key, (int)Key_Offset, (int)(Key_Idx + 4));
			Key5 = Get_UINT32 (NH_Key, (int)Key_Offset, (int)(Key_Idx + 5));
			Key6 = Get_UINT32 (NH_Key, (int)Key_Offset, (int)(Key_Idx + 6));
			Key7 = Get_UINT32 (NH_Key, (int)Key_Offset, (int)(Key_Idx + 7));
			while (true)
			{
				uint D0, D1, D2, D3, D4, D5, D6, D7, Key8, Key9, Key10, Key11;
				if (Num_Elements <= 0) { break; }
				D0 = Get_UINT32 (Buf, (int)BufOffset, (int)(Data_Offset + 0));
				D1 = Get_UINT32 (Buf, (int)BufOffset, (int)(Data_Offset + 1));
				D2 = Get_UINT32 (Buf, (int)BufOffset, (int)(Data_Offset + 2));
				D3 = Get_UINT32 (Buf, (int)BufOffset, (int)(Data_Offset + 3));
				D4 = Get_UINT32 (Buf, (int)BufOffset, (int)(Data_Offset + 4));
				D5 = Get_UINT32 (Buf, (int)BufOffset, (int)(Data_Offset + 5));
				D6 = Get_UINT32 (Buf, (int)BufOffset, (int)(Data_Offset + 6));
				D7 = Get_UINT32 (Buf, (int)BufOffset, (int)(Data_Offset + 7));
				Key8 = Get_UINT32 (NH_Key, (int)Key_Offset, (int)(Key_Idx + 8));
				Key9 = Get_UINT32 (NH_Key, (int)Key_Offset, (int)(Key_Idx + 9));
				Key10 = Get_UINT32 (NH_Key, (int)Key_Offset, (int)(Key_Idx + 10));
				Key11 = Get_UINT32 (NH_Key, (int)Key_Offset, (int)(Key_Idx + 11));
				uint Key12 = Get_UINT32 (NH_Key, (int)Key_Offset, (int)(Key_Idx + 12));
				uint Key13 = Get_UINT32 (NH_Key, (int)Key_Offset, (int)(Key_Idx + 13));
				uint Key14 = Get_UINT32 (NH_Key, (int)Key_Offset, (int)(Key_Idx + 14));
				uint Key15 = Get_UINT32 (NH_Key, (int)Key_Offset, (int)(Key_Idx + 15));
				State0 += Mult64 (Key0 + D0, Key4 + D4);
				State1 += Mult64 (Key4 + D0, Key8 + D4);
				State2 += Mult64 (Key8 + D0, Key12 + D4);
				State0 += Mult64 (Key1 + D1, Key5 + D5);
				State1 += Mult64 (Key5 + D1, Key9 + D5);
				State2 += Mult64 (Key9 + D1, Key13 + D5);
				State0 += Mult64 (Key2 + D2, Key6 + D6);
				State1 += Mult64 (Key6 + D2, Key10 + D6);
				State2 += Mult64 (Key10 + D2, Key14 + D6);
				State0 += Mult64 (Key3 + D3, Key7 + D7);
				State1 += Mult64 (Key7 + D3, Key11 + D7);
				State2 += Mult64 (Key11 + D3, Key15 + D7);
				Key0 = Key8;
				Key1 = Key9;
				Key2 = Key10;
				Key3 = Key11;
				Key4 = Key12;
				Key5 = Key13;
				Key6 = Key14;
				Key7 = Key15;
				Data_Offset += 8;
				Key_Idx += 8;
				Num_Elements -= 1;
			}
			State[0] = State0;
			State[1] = State1;
			State[2] = State2;
		}
		/// <summary>
		/// Four streams need key words 0..19 per block; 12 are carried over and 8 are read, so
		/// NH_Key must extend 48 bytes beyond the last hashed data block.
		/// </summary>
		internal static
		  void NH_Aux16 (byte[] NH_Key, uint Key_Offset, byte[] Buf, uint BufOffset, ref ulong[] State, uint nBytes)
		{
			ulong State0, State1, State2, State3;
			int Num_Elements = (int)(nBytes / 32);
			uint Data_Offset, Key_Idx;
			uint Key0, Key1, Key2, Key3, Key4, Key5, Key6, Key7, Key8, Key9, Key10, Key11;
			Data_Offset = 0;
			Key_Idx = 0;
			State0 = State[0];
			State1 = State[1];
			State2 = State[2];
			State3 = State[3];
			Key0 = Get_UINT32 (NH_Key, (int)Key_Offset, (int)(Key_Idx + 0));
			Key1 = Get_UINT32 (NH_Key, (int)Key_Offset, (int)(Key_Idx + 1));
			Key2 = Get_UINT32 (NH_Key, (int)Key_Offset, (int)(Key_Idx + 2));
			Key3 = Get_UINT32 (NH_Key, (int)Key_Offset, (int)(Key_Idx + 3));
			Key4 = Get_UINT32 (NH_Key, (int)Key_Offset, (int)(Key_Idx + 4));
			Key5 = Get_UINT32 (NH_Key, (int)Key_Offset, (int)(Key_Idx + 5));
			Key6 = Get_UINT32 (NH_Key, (int)Key_Offset, (int)(Key_Idx + 6));
			Key7 = Get_UINT32 (NH_Key, (int)Key_Offset, (int)(Key_Idx + 7));
			Key8 = Get_UINT32 (NH_Key, (int)Key_Offset, (int)(Key_Idx + 8));
			Key9 = Get_UINT32 (NH_Key, (int)Key_Offset, (int)(Key_Idx + 9));
			Key10 = Get_UINT32 (NH_Key, (int)Key_Offset, (int)(Key_Idx + 10));
			Key11 = Get_UINT32 (NH_Key, (int)Key_Offset, (int)(Key_Idx + 11));
			while (true)
			{
				uint D0, D1, D2, D3, D4, D5, D6, D7, Key12, Key13, Key14, Key15, Key16, Key17, Key18, Key19;
				if (Num_Elements <= 0) { break; }
				D0 = Get_UINT32 (Buf, (int)BufOffset, (int)(Data_Offset + 0));
				D1 = Get_UINT32 (Buf, (int)BufOffset, (int)(Data_Offset + 1));
				D2 = Get_UINT32 (Buf, (int)BufOffset, (int)(Data_Offset + 2));
				D3 = Get_UINT32 (Buf, (int)BufOffset, (int)(Data_Offset + 3));
				D4 = Get_UINT32 (Buf, (int)BufOffset, (int)(Data_Offset + 4));
				D5 = Get_UINT32 (Buf, (int)BufOffset, (int)(Data_Offset + 5));
				D6 = Get_UINT32 (Buf, (int)BufOffset, (int)(Data_Offset + 6));
				D7 = Get_UINT32 (Buf, (int)BufOffset, (int)(Data_Offset + 7));
				Key12 = Get_UINT32 (NH_Key, (int)Key_Offset, (int)(Key_Idx + 12));
				Key13 = Get_UINT32 (NH_Key, (int)Key_Offset, (int)(Key_Idx + 13));
				Key14 = Get_UINT32 (NH_Key, (int)Key_Offset, (int)(Key_Idx + 14));
				Key15 = Get_UINT32 (NH_Key, (int)Key_Offset, (int)(Key_Idx + 15));
				Key16 = Get_UINT32 (NH_Key, (int)Key_Offset, (int)(Key_Idx + 16));
				Key17 = Get_UINT32 (NH_Key, (int)Key_Offset, (int)(Key_Idx + 17));
				Key18 = Get_UINT32 (NH_Key, (int)Key_Offset, (int)(Key_Idx + 18));
				Key19 = Get_UINT32 (NH_Key, (int)Key_Offset, (int)(Key_Idx + 19));
				State0 += Mult64 (Key0 + D0, Key4 + D4);
				State1 += Mult64 (Key4 + D0, Key8 + D4);
				State2 += Mult64 (Key8 + D0, Key12 + D4);
				State3 += Mult64 (Key12 + D0, Key16 + D4);
				State0 += Mult64 (Key1 + D1, Key5 + D5);
				State1 += Mult64 (Key5 + D1, Key9 + D5);
				State2 += Mult64 (Key9 + D1, Key13 + D5);
				State3 += Mult64 (Key13 + D1, Key17 + D5);
				State0 += Mult64 (Key2 + D2, Key6 + D6);
				State1 += Mult64 (Key6 + D2, Key10 + D6);
				State2 += Mult64 (Key10 + D2, Key14 + D6);
				State3 += Mult64 (Key14 + D2, Key18 + D6);
				State0 += Mult64 (Key3 + D3, Key7 + D7);
				State1 += Mult64 (Key7 + D3, Key11 + D7);
				State2 += Mult64 (Key11 + D3, Key15 + D7);
				State3 += Mult64 (Key15 + D3, Key19 + D7);
				Key0 = Key8;
				Key1 = Key9;
				Key2 = Key10;
				Key3 = Key11;
				Key4 = Key12;
				Key5 = Key13;
				Key6 = Key14;
				Key7 = Key15;
				Key8 = Key16;
				Key9 = Key17;
				Key10 = Key18;
				Key11 = Key19;
				Data_Offset += 8;
				Key_Idx += 8;
				Num_Elements -= 1;
			}
			State[0] = State0;
			State[1] = State1;
			State[2] = State2;
			State[3] = State3;
		}
		/// <summary>
		/// Picks the number of streams from the output length; any other length adds nothing to
		/// State.
		/// </summary>
		internal static
		  void NH_Aux (byte[] NH_Key, uint Key_Offset, byte[] Buf, uint BufOffset, ref ulong[] State, uint nBytes, int UMAC_OutputLen)
		{
			if (UMAC_OutputLen == 4)
			{
				NH_Aux4 (NH_Key, Key_Offset, Buf, BufOffset, ref State, nBytes);
			}
			else if (UMAC_OutputLen == 8)
			{
				NH_Aux8 (NH_Key, Key_Offset, Buf, BufOffset, ref State, nBytes);
			}
			else if (UMAC_OutputLen == 12)
			{
				NH_Aux12 (NH_Key, Key_Offset, Buf, BufOffset, ref State, nBytes);
			}
			else if (UMAC_OutputLen == 16)
			{
				NH_Aux16 (NH_Key, Key_Offset, Buf, BufOffset, ref State, nBytes);
			}
		}
		/// <summary>
		/// The key offset is HC.Bytes_Hashed, which lines each data block up with its own key
		/// words, so Bytes_Hashed must only be advanced after the transform that uses it.
		/// </summary>
		internal static
		  void NH_Transform (ref TNHContext HC, byte[] Buf, uint BufOffset, uint nBytes, uint UMAC_OutputLen)
		{
			NH_Aux (HC.NH_Key, (uint)(HC.Bytes_Hashed), Buf, BufOffset, ref HC.State, nBytes, (int)UMAC_OutputLen);
		}
		/// <summary>
		/// Appends nBytes from Buf at StartIndex to the stream, hashing every complete 64-byte
		/// block; bytes that do not fill a block wait in HC.Data.
		/// </summary>
		internal static
		  void NH_Update (ref TNHContext HC, byte[] Buf, uint StartIndex, uint nBytes, uint UMAC_OutputLen)
		{
			uint b_nb;
			uint Cnt = 0;
			uint Buf_Idx = (uint)HC.Next_Data_Empty;
			// Example: 40 bytes buffered and 100 new bytes: 24 bytes complete the buffer and are
			// hashed, then 64 are hashed directly from Buf, and 12 are left buffered
			// (Next_Data_Empty becomes 12).
			if ((Buf_Idx + nBytes) >= HASH_BUF_BYTES)
			{
				if (Buf_Idx > 0)
				{
					int i2 = (int)Buf_Idx;
					b_nb = HASH_BUF_BYTES - Buf_Idx;
					Copy_Array (ref HC.Data, i2, Buf, (int)StartIndex, (int)b_nb);
					NH_Transform (ref HC, HC.Data, 0, HASH_BUF_BYTES, UMAC_OutputLen);
					nBytes -= b_nb;
					// The count is raised after the transform because NH_Transform reads it as the
					// key offset; nothing here bounds it, so callers must keep the total within
					// the length of NH_Key.
					HC.Bytes_Hashed = HC.Bytes_Hashed + HASH_BUF_BYTES;
					Cnt += b_nb;
				}
				if (nBytes >= HASH_BUF_BYTES)
				{
					// Masking off the low 6 bits rounds down to a multiple of 64, so 76 remaining
					// bytes hash 64 and leave 12.
					b_nb = nBytes & 0xFFFFFFC0;
					NH_Transform (ref HC, Buf, StartIndex + Cnt, b_nb, UMAC_OutputLen);
					nBytes -= b_nb;
					HC.Bytes_Hashed = HC.Bytes_Hashed + (int)b_nb;
					Cnt += b_nb;
				}
				Buf_Idx = 0;
			}
			// Reached both on the buffering path and after a flush; with Buf_Idx reset to 0 the
			// remainder goes to the start of HC.Data.
			Copy_Array (ref HC.Data, (int)Buf_Idx, Buf, (int)(StartIndex + Cnt), (int)nBytes);
			HC.Next_Data_Empty = (int)(Buf_Idx + nBytes);
		}
		/// <summary>
		/// Folds the 64-bit word i of Data_In into accumulator i with key Poly_Key_8[i] through
		/// Poly64, once for each of Streams streams.
		/// </summary>
		internal static
		  void Poly_Hash (ref TUHASHContext Ctx, ref byte[] Data_In, int Streams)
		{
			int i = 0;
			int i1 = Streams - 1;
			if (i <= i1)
			{
				i1++;
				do
				{
					// Words whose top 32 bits are all ones take two steps: first the value p64 -
					// 1, then the word minus 59; for example 0xFFFFFFFF00000010 becomes
					// 0xFFFFFFFEFFFFFFD5. Other words take a single step.
					if ((Get_UINT64 (Data_In, i) >> L1_PAD_BOUNDARY) == 0xFFFFFFFF)
					{
						Ctx.Poly_Accum[i] = Poly64 (Ctx.Poly_Accum[i], Ctx.Poly_Key_8[i], p64 - 1);
						Ctx.Poly_Accum[i] = Poly64 (Ctx.Poly_Accum[i], Ctx.Poly_Key_8[i], Get_UINT64 (Data_In, i) - 59);
					}
					else
					{
						Ctx.Poly_Accum[i] = Poly64 (Ctx.Poly_Accum[i], Ctx.Poly_Key_8[i], Get_UINT64 (Data_In, i));
					}
					++i;
				} while (i != i1);
			}
		}
		/// <summary>
		/// Splits data into four 16-bit pieces, most significant first, and adds each piece times
		/// its key word to t modulo 2^64: data 0x0001000200030004 adds k0*1 + k1*2 + k2*3 + k3*4.
		/// </summary>
		internal static
		  ulong IP_Aux (ulong t, ulong[] ipkp, int StartIndex, ulong data)
		{
			t += ipkp[StartIndex + 0] * (ushort)(data >> 48);
			t += ipkp[StartIndex + 1] * (ushort)(data >> L1_PAD_BOUNDARY);
			t += ipkp[StartIndex + 2] * (ushort)(data >> 16);
			t += ipkp[StartIndex + 3] * (ushort)(data);
			ulong _result = t;
			return _result;
		}
		/// <summary>
		/// Replaces the bits above position 36 by 5 times their value, since 2^36 is 5 modulo p36;
		/// the folded value is below 2 * p36, so one subtraction leaves it below p36. Example: t =
		/// 2^36 gives 5, and t = m36 gives 4. The cast keeps the low 32 bits.
		/// </summary>
		internal static
		  uint IP_Reduce_P36 (ulong t)
		{
			ulong t_;
			t_ = (t & m36) + 5UL * (t >> 36);
			if (t_ >= p36)
			{
				t_ -= p36;
			}
			uint _result = (uint)t_;
			return _result;
		}
		/// <summary>
		/// For each stream b, runs 64-bit word b through IP_Aux with key words 4b..4b+3, reduces it
		/// modulo p36, XORs it with IP_Trans word b, and stores the result at Res byte 4b.
		/// </summary>
		internal static
		  void IP_Short (ref TUHASHContext Ctx, byte[] NH_Res, ref byte[] Res, int UMAC_OutputLen)
		{
			ulong t;
			// An output length under 4 gives a count of -1 after the casts, so the loop is skipped
			// and Res is unchanged; an 8-byte output fills Res bytes 0..7.
			int i = (int)((uint)(UMAC_OutputLen / 4) - 1);
			int b = 0;
			int i1 = i;
			if (b <= i1)
			{
				i1++;
				do
				{
					t = IP_Aux (0, Ctx.IP_Keys, b * 4, Get_UINT64 (NH_Res, b));
					STORE_UINT32_REVERSED (ref Res, b * 4, IP_Reduce_P36 (t) ^ Get_UINT32 (Ctx.IP_Trans, b));
					++b;
				} while (b != i1);
			}
		}
		/// <summary>
		/// Same per-stream reduction as IP_Short, but the input is Poly_Accum, which is first
		/// brought below p64.
		/// </summary>
		internal static
		  void IP_Long (ref TUHASHContext Ctx, ref byte[] Res, int Streams)
		{
			int i = 0;
			ulong t;
			int i1 = Streams - 1;
			if (i <= i1)
			{
				i1++;
				do
				{
					// One subtraction is enough because an accumulator is a ulong below 2^64, less
					// than 2 * p64; the reduced value is also written back into Ctx.Poly_Accum.
					if (Cmp64 (Ctx.Poly_Accum[i], p64) >= 0)
					{
						Ctx.Poly_Accum[i] = Ctx.Poly_Accum[i] - p64;
					}
					t = IP_Aux (0, Ctx.IP_Keys, i * 4, Ctx.Poly_Accum[i]);
					STORE_UINT32_REVERSED (ref Res, i * 4, IP_Reduce_P36 (t) ^ Get_UINT32 (Ctx.IP_Trans, i));
					++i;
				} while (i != i1);
			}
		}

    }

	/// <summary>
	/// Adds no members of its own; every __Global constant and method is reachable through it by
	/// inheritance.
	/// </summary>
	[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
	public class Unit : __Global {}
}

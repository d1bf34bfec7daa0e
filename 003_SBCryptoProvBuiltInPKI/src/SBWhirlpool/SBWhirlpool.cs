/*
 * Computes a 512-bit Whirlpool digest. InitializeWhirlpool allocates a zeroed context,
 * HashWhirlpool may be called any number of times to feed bytes, and FinalizeWhirlpool pads the
 * data, compresses the last blocks and returns the digest. The static constructor fills the lookup
 * and round-constant tables once. Rho reads those tables for both the key schedule and the state.
 * Each full 64-byte block goes through BlockWhirlpool, which runs ten rounds and folds the result
 * into the context's eight state words.
 */
using System;
using System.Buffers.Binary;

using SBTypes;

namespace SBWhirlpool
{
	/// <summary>
	/// Running state of one Whirlpool computation: the 256-bit count of bits hashed (big-endian),
	/// the eight state words and an incomplete block of BufferSize bytes.
	/// </summary>
	public struct TWhirlpoolContext
	{
		/// <summary>
		/// Index 31 is the least significant byte; HashWhirlpool adds to it and carries toward
		/// index 0.
		/// </summary>
		public byte[] BitsHashed;
		public byte[] Buffer;
		public ulong[] State;
		/// <summary>
		/// Bytes 0 to BufferSize-1 of Buffer are pending; the value stays below 64 between calls,
		/// because a full buffer is compressed at once.
		/// </summary>
		public uint BufferSize;
	}

	public partial class __Global
	{
		const int WhirlpoolRounds = 10;

		// C[t][x] is the circulant-matrix column for byte x in position t.
		static readonly ulong[][] C = new ulong[8][];
		/// <summary>
		/// Indexed by round number 1 to 10; RC[0] is never set or read.
		/// </summary>
		static readonly ulong[] RC = new ulong[WhirlpoolRounds + 1];

		static __Global()
		{
			// The S-box is built from the mini-boxes E, its inverse and R of the specification.
			byte[] E = { 0x1, 0xB, 0x9, 0xC, 0xD, 0x6, 0xF, 0x3, 0xE, 0x8, 0x7, 0x4, 0xA, 0x2, 0x5, 0x0 };
			byte[] R = { 0x7, 0xC, 0xB, 0xD, 0xE, 0x4, 0x9, 0xF, 0x6, 0x3, 0x8, 0xA, 0x2, 0x5, 0x1, 0x0 };
			byte[] EInv = new byte[16];
			// Inverts E as a permutation of the 16 nibble values.
			for (int i = 0; i < 16; i++)
				EInv[E[i]] = (byte)i;
			byte[] S = new byte[256];
			for (int x = 0; x < 256; x++)
			{
				// The high nibble passes through E and the low nibble through its inverse; R mixes
				// the two, and each half then passes through E or its inverse again.
				int a = E[x >> 4], b = EInv[x & 15];
				int r = R[a ^ b];
				S[x] = (byte)((E[a ^ r] << 4) | EInv[b ^ r]);
			}
			byte[] Row = { 1, 1, 4, 1, 8, 5, 2, 9 };
			for (int t = 0; t < 8; t++)
				C[t] = new ulong[256];
			for (int x = 0; x < 256; x++)
			{
				// V packs the products of S[x] with the eight Row coefficients, the first in the
				// top byte. C[t] is V rotated right by 8t bits, and the t == 0 case avoids a
				// 64-bit shift.
				ulong V = 0;
				for (int k = 0; k < 8; k++)
					V = (V << 8) | GMul(S[x], Row[k]);
				for (int t = 0; t < 8; t++)
					C[t][x] = (V >> (8 * t)) | (t == 0 ? 0 : V << (64 - 8 * t));
			}
			for (int r = 1; r <= WhirlpoolRounds; r++)
			{
				ulong V = 0;
				// Round constant r is S-box entries 8(r-1) to 8r-1, packed big-endian.
				for (int k = 0; k < 8; k++)
					V = (V << 8) | S[8 * (r - 1) + k];
				RC[r] = V;
			}
		}

		/// <summary>
		/// Multiplies in GF(2^8) by shift-and-add, reducing by 0x11D; for example, GMul(0x80, 2)
		/// shifts 0x80 to 0x100, which reduces to 0x1D, and bit 1 of b adds it, giving 0x1D.
		/// </summary>
		static byte GMul(byte a, byte b)
		{
			int p = 0, x = a;
			for (int i = 0; i < 8; i++)
			{
				if ((b & (1 << i)) != 0)
					p ^= x;
				x <<= 1;
				if ((x & 0x100) != 0)
					x ^= 0x11D;
			}
			return (byte)p;
		}

		/// <summary>
		/// Output word i is key word K[i] XORed with the table entries for byte t, counted from the
		/// top, of word (i - t) mod 8; for i = 0 and t = 1 it reads A[7].
		/// </summary>
		static ulong[] Rho(ulong[] A, ulong[] K)
		{
			ulong[] B = new ulong[8];
			for (int i = 0; i < 8; i++)
			{
				ulong V = K[i];
				for (int t = 0; t < 8; t++)
					V ^= C[t][(int)(A[(i - t) & 7] >> (56 - 8 * t)) & 0xFF];
				B[i] = V;
			}
			return B;
		}

		static void BlockWhirlpool(ref TWhirlpoolContext Context, byte[] Chunk, int StartIndex)
		{
			ulong[] M = new ulong[8];
			ulong[] K = new ulong[8];
			ulong[] St = new ulong[8];
			for (int i = 0; i < 8; i++)
			{
				M[i] = BinaryPrimitives.ReadUInt64BigEndian(new ReadOnlySpan<byte>(Chunk, StartIndex + i * 8, 8));
				K[i] = Context.State[i];
				St[i] = M[i] ^ K[i];
			}
			// Only RK[0] is set in each round; the other seven words stay zero.
			ulong[] RK = new ulong[8];
			// Each round first advances the key with the round constant, then transforms the state
			// under that new key.
			for (int r = 1; r <= WhirlpoolRounds; r++)
			{
				RK[0] = RC[r];
				K = Rho(K, RK);
				St = Rho(St, K);
			}
			// Folds the cipher output and the message block back into the chaining state.
			for (int i = 0; i < 8; i++)
				Context.State[i] ^= St[i] ^ M[i];
		}

		public static void InitializeWhirlpool(ref TWhirlpoolContext Context)
		{
			Context.BitsHashed = new byte[32];
			Context.Buffer = new byte[64];
			Context.State = new ulong[8];
			Context.BufferSize = 0;
		}

		public static void HashWhirlpool(ref TWhirlpoolContext Context, byte[] Buffer, uint StartIndex, uint Count)
		{
			// Adds Count * 8 to the 256-bit big-endian bit counter.
			ulong Carry = (ulong)Count * 8;
			// Adds from index 31 upward; for example, a last byte of 0xF8 plus 8 gives 0x100, so
			// it becomes 0 and 1 carries to index 30, and the loop stops once no carry remains.
			for (int i = 31; i >= 0 && Carry != 0; i--)
			{
				Carry += Context.BitsHashed[i];
				Context.BitsHashed[i] = (byte)Carry;
				Carry >>= 8;
			}
			while (Count > 0)
			{
				// With BufferSize 60 and Count 10, 4 bytes complete a block and 6 start the next.
				uint Step = Math.Min(64 - Context.BufferSize, Count);
				Array.Copy(Buffer, (int)StartIndex, Context.Buffer, (int)Context.BufferSize, (int)Step);
				Context.BufferSize += Step;
				StartIndex += Step;
				Count -= Step;
				if (Context.BufferSize == 64)
				{
					BlockWhirlpool(ref Context, Context.Buffer, 0);
					Context.BufferSize = 0;
				}
			}
		}

		public static TMessageDigest512 FinalizeWhirlpool(ref TWhirlpoolContext Context)
		{
			// Padding: a 1 bit, zeros up to 32 mod 64 bytes, then the 256-bit length.
			byte[] Tail = new byte[Context.BufferSize < 32 ? 64 : 128];
			// With 32 or more bytes pending, the marker and the 32-byte length do not fit in one
			// block, so two blocks are compressed.
			Array.Copy(Context.Buffer, 0, Tail, 0, (int)Context.BufferSize);
			Tail[Context.BufferSize] = 0x80;
			Array.Copy(Context.BitsHashed, 0, Tail, Tail.Length - 32, 32);
			for (int i = 0; i < Tail.Length; i += 64)
				BlockWhirlpool(ref Context, Tail, i);
			// Only the buffer count is reset; BitsHashed and State keep their values, so a new
			// computation starts with InitializeWhirlpool.
			Context.BufferSize = 0;
			TMessageDigest512 result = new TMessageDigest512();
			result.A1 = BinaryPrimitives.ReverseEndianness(Context.State[0]);
			result.B1 = BinaryPrimitives.ReverseEndianness(Context.State[1]);
			result.C1 = BinaryPrimitives.ReverseEndianness(Context.State[2]);
			result.D1 = BinaryPrimitives.ReverseEndianness(Context.State[3]);
			result.A2 = BinaryPrimitives.ReverseEndianness(Context.State[4]);
			result.B2 = BinaryPrimitives.ReverseEndianness(Context.State[5]);
			result.C2 = BinaryPrimitives.ReverseEndianness(Context.State[6]);
			result.D2 = BinaryPrimitives.ReverseEndianness(Context.State[7]);
			return result;
		}
	}
}

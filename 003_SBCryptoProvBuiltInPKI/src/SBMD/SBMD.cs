/*
 * Computes MD2 and MD5 digests through a context struct that callers pass by ref. An Initialize
 * call sets the context up, any number of Hash calls feed bytes and keep any incomplete block, and
 * one Finalize call pads the input and returns a TMessageDigest128. Each full block goes to a
 * private compression step, BlockMD2 or InternalMD5 on sixteen uint words, which updates the
 * context in place. A separate HashMD5 overload hashes a whole buffer at once through
 * System.Security.Cryptography.MD5 instead of a context. ToDigest128 packs 16 digest bytes into
 * the four result words.
 */
using System;
using System.Buffers.Binary;

using SBTypes;

namespace SBMD
{
	/// <summary>
	/// Running state of one MD2 computation: the 16-byte state, the running checksum and an
	/// incomplete block of BufSize bytes.
	/// </summary>
	public struct TMD2Context
	{
		public long Size;
		public byte[] Buffer;
		public uint BufSize;
		public byte[] Checksum;
		public byte[] State;
	}

	/// <summary>
	/// Running state of one MD5 computation: the four chaining words, the count of bytes fed and
	/// an incomplete block of BufSize bytes.
	/// </summary>
	public struct TMD5Context
	{
		/// <summary>
		/// Bytes fed so far; FinalizeMD5 multiplies it by 8 to get the bit length for the padding.
		/// </summary>
		public long Size;
		public byte[] Buffer;
		/// <summary>
		/// Stays below 64 between calls, since HashMD5 compresses every full block as soon as it
		/// has one.
		/// </summary>
		public uint BufSize;
		public uint A, B, C, D;
	}

	public partial class __Global
	{
		#region MD2

		// The MD2 substitution table of RFC 1319, built from the digits of pi.
		static readonly byte[] MD2Table = {
			41, 46, 67, 201, 162, 216, 124, 1, 61, 54, 84, 161, 236, 240, 6, 19,
			98, 167, 5, 243, 192, 199, 115, 140, 152, 147, 43, 217, 188, 76, 130, 202,
			30, 155, 87, 60, 253, 212, 224, 22, 103, 66, 111, 24, 138, 23, 229, 18,
			190, 78, 196, 214, 218, 158, 222, 73, 160, 251, 245, 142, 187, 47, 238, 122,
			169, 104, 121, 145, 21, 178, 7, 63, 148, 194, 16, 137, 11, 34, 95, 33,
			128, 127, 93, 154, 90, 144, 50, 39, 53, 62, 204, 231, 191, 247, 151, 3,
			255, 25, 48, 179, 72, 165, 181, 209, 215, 94, 146, 42, 172, 86, 170, 198,
			79, 184, 56, 210, 150, 164, 125, 182, 118, 252, 107, 226, 156, 116, 4, 241,
			69, 157, 112, 89, 100, 113, 135, 32, 134, 91, 207, 101, 230, 45, 168, 2,
			27, 96, 37, 173, 174, 176, 185, 246, 28, 70, 97, 105, 52, 64, 126, 15,
			85, 71, 163, 35, 221, 81, 175, 58, 195, 92, 249, 206, 186, 197, 234, 38,
			44, 83, 13, 110, 133, 40, 132, 9, 211, 223, 205, 244, 65, 129, 77, 82,
			106, 220, 55, 200, 108, 193, 171, 250, 36, 225, 123, 8, 12, 189, 177, 74,
			120, 136, 149, 139, 227, 99, 232, 109, 233, 203, 213, 254, 59, 0, 29, 57,
			242, 239, 183, 14, 102, 88, 208, 228, 166, 119, 114, 248, 235, 117, 75, 10,
			49, 68, 80, 180, 143, 237, 31, 26, 219, 153, 141, 51, 159, 17, 131, 20 };

		/// <summary>
		/// Allocates fresh 16-byte arrays, so the context shares nothing with an earlier
		/// computation.
		/// </summary>
		public static void InitializeMD2(ref TMD2Context Context)
		{
			Context.Size = 0;
			Context.Buffer = new byte[16];
			Context.Checksum = new byte[16];
			Context.State = new byte[16];
			Context.BufSize = 0;
		}

		public static void HashMD2(ref TMD2Context Context, byte[] Chunk, int StartIndex, int Count)
		{
			Context.Size += Count;
			while (Count > 0)
			{
				// Takes only as many bytes as fit in the block. With BufSize 10 and Count 20, Step
				// is 6: the block fills and is compressed, then the other 14 bytes go into the
				// emptied buffer.
				int Step = Math.Min(16 - (int)Context.BufSize, Count);
				Array.Copy(Chunk, StartIndex, Context.Buffer, (int)Context.BufSize, Step);
				Context.BufSize += (uint)Step;
				StartIndex += Step;
				Count -= Step;
				if (Context.BufSize == 16)
				{
					BlockMD2(ref Context, Context.Buffer);
					Context.BufSize = 0;
				}
			}
		}

		public static TMessageDigest128 FinalizeMD2(ref TMD2Context Context)
		{
			// Pads with n bytes of value n (1..16), then feeds the checksum as a last block.
			byte Pad = (byte)(16 - Context.BufSize);
			for (int i = (int)Context.BufSize; i < 16; i++)
				Context.Buffer[i] = Pad;
			BlockMD2(ref Context, Context.Buffer);
			// BlockMD2 rewrites Context.Checksum while it reads Block, so the checksum is copied
			// first; by this point it already covers the padding block.
			byte[] Sum = (byte[])Context.Checksum.Clone();
			BlockMD2(ref Context, Sum);
			Context.BufSize = 0;
			return ToDigest128(Context.State, 0);
		}

		static void BlockMD2(ref TMD2Context Context, byte[] Block)
		{
			// X is the 48-byte working buffer: the state, then the block, then the two XORed
			// together.
			byte[] X = new byte[48];
			Array.Copy(Context.State, 0, X, 0, 16);
			// The checksum chains: each byte mixes in the byte updated just before it, starting
			// from the last byte left by the previous block.
			byte L = Context.Checksum[15];
			for (int i = 0; i < 16; i++)
			{
				X[16 + i] = Block[i];
				X[32 + i] = (byte)(Block[i] ^ X[i]);
				Context.Checksum[i] ^= MD2Table[Block[i] ^ L];
				L = Context.Checksum[i];
			}
			int T = 0;
			// Eighteen passes over X; after pass j the running byte T is increased by j modulo
			// 256.
			for (int j = 0; j < 18; j++)
			{
				for (int k = 0; k < 48; k++)
				{
					X[k] ^= MD2Table[T];
					T = X[k];
				}
				T = (T + j) & 0xFF;
			}
			// Only the first 16 bytes of X become the new state.
			Array.Copy(X, 0, Context.State, 0, 16);
		}

		#endregion

		#region MD5

		public static void InitializeMD5(ref TMD5Context Context)
		{
			Context.Size = 0;
			// Reuses an existing 64-byte buffer and clears it, so re-initialising a context
			// allocates nothing.
			if (Context.Buffer == null || Context.Buffer.Length != 64)
				Context.Buffer = new byte[64];
			Array.Clear(Context.Buffer, 0, 64);
			Context.BufSize = 0;
			Context.A = 0x67452301;
			Context.B = 0xEFCDAB89;
			Context.C = 0x98BADCFE;
			Context.D = 0x10325476;
		}

		public static void HashMD5(ref TMD5Context Context, byte[] Chunk, uint Size)
		{
			int StartIndex = 0;
			uint[] Block = new uint[16];
			// Empty input leaves the context unchanged, Size included.
			if (Size == 0)
				return;
			Context.Size += Size;
			// Tops up a partly filled block first. With BufSize 40 and Size 100, 24 bytes complete
			// the block, one more full block is compressed straight from Chunk, and the last 12
			// bytes stay buffered.
			if (Context.BufSize > 0)
			{
				uint StepSize = 64 - Context.BufSize;
				if (StepSize > Size)
				{
					Array.Copy(Chunk, 0, Context.Buffer, (int)Context.BufSize, (int)Size);
					Context.BufSize += Size;
					return;
				}
				Array.Copy(Chunk, 0, Context.Buffer, (int)Context.BufSize, (int)StepSize);
				// Buffer.BlockCopy reinterprets the 64 bytes as sixteen uint words in the
				// machine's byte order.
				System.Buffer.BlockCopy(Context.Buffer, 0, Block, 0, 64);
				InternalMD5(Block, ref Context.A, ref Context.B, ref Context.C, ref Context.D);
				Context.BufSize = 0;
				StartIndex += (int)StepSize;
				Size -= StepSize;
			}
			while (Size >= 64)
			{
				System.Buffer.BlockCopy(Chunk, StartIndex, Block, 0, 64);
				InternalMD5(Block, ref Context.A, ref Context.B, ref Context.C, ref Context.D);
				StartIndex += 64;
				Size -= 64;
			}
			Context.BufSize = Size;
			Array.Copy(Chunk, StartIndex, Context.Buffer, 0, (int)Size);
		}

		public static TMessageDigest128 FinalizeMD5(ref TMD5Context Context)
		{
			// Padding: 0x80, zeros up to 56 mod 64, then the bit length little-endian.
			byte[] Tail = new byte[Context.BufSize < 56 ? 64 : 128];
			Array.Copy(Context.Buffer, 0, Tail, 0, (int)Context.BufSize);
			Tail[Context.BufSize] = 0x80;
			// The length is counted in bits, so hashing 3 bytes writes 24.
			BinaryPrimitives.WriteUInt64LittleEndian(Tail.AsSpan(Tail.Length - 8), (ulong)Context.Size * 8);
			uint[] Block = new uint[16];
			for (int i = 0; i < Tail.Length; i += 64)
			{
				System.Buffer.BlockCopy(Tail, i, Block, 0, 64);
				InternalMD5(Block, ref Context.A, ref Context.B, ref Context.C, ref Context.D);
			}
			TMessageDigest128 result = new TMessageDigest128();
			result.A = Context.A;
			result.B = Context.B;
			result.C = Context.C;
			result.D = Context.D;
			return result;
		}

		public static TMessageDigest128 HashMD5(byte[] Buffer, uint Size)
		{
			// Size must not exceed Buffer.Length, or the span constructor throws.
			byte[] Digest = System.Security.Cryptography.MD5.HashData(new ReadOnlySpan<byte>(Buffer, 0, (int)Size));
			return ToDigest128(Digest, 0);
		}

		public static TMessageDigest128 HashMD5(byte[] Buffer)
		{
			// A null Buffer gives Size 0 and so the digest of empty input.
			return HashMD5(Buffer, (uint)(Buffer != null ? Buffer.Length : 0));
		}

		/// <summary>
		/// MD5K holds the 64 sine-derived additive constants; MD5R holds the left-rotation amount
		/// for each step, with four amounts repeated through each round.
		/// </summary>
		static readonly uint[] MD5K = CreateMD5K();
		static readonly int[] MD5R = {
			7, 12, 17, 22, 7, 12, 17, 22, 7, 12, 17, 22, 7, 12, 17, 22,
			5, 9, 14, 20, 5, 9, 14, 20, 5, 9, 14, 20, 5, 9, 14, 20,
			4, 11, 16, 23, 4, 11, 16, 23, 4, 11, 16, 23, 4, 11, 16, 23,
			6, 10, 15, 21, 6, 10, 15, 21, 6, 10, 15, 21, 6, 10, 15, 21 };

		static uint[] CreateMD5K()
		{
			// K[i] = floor(abs(sin(i + 1)) * 2^32), as RFC 1321 defines the table.
			uint[] K = new uint[64];
			// For i 0, sin(1) is about 0.8415, and times 2^32 it gives 3614090360. The cast goes
			// through long because such values exceed the int range.
			for (int i = 0; i < 64; i++)
				K[i] = (uint)(long)Math.Floor(Math.Abs(Math.Sin(i + 1)) * 4294967296.0);
			return K;
		}

		/// <summary>
		/// The MD5 compression of one block of sixteen little-endian words into A..D.
		/// </summary>
		public static void InternalMD5(uint[] Block, ref uint A, ref uint B, ref uint C, ref uint D)
		{
			uint a = A, b = B, c = C, d = D;
			// Steps 0..15, 16..31, 32..47 and 48..63 each use one mixing function and their own
			// order g of message words.
			for (int i = 0; i < 64; i++)
			{
				uint f;
				int g;
				if (i < 16) { f = (b & c) | (~b & d); g = i; }
				else if (i < 32) { f = (d & b) | (~d & c); g = (5 * i + 1) & 15; }
				else if (i < 48) { f = b ^ c ^ d; g = (3 * i + 5) & 15; }
				else { f = c ^ (b | ~d); g = (7 * i) & 15; }
				// Rotates the registers: the old d becomes a, c and b move down one place, and b
				// gets the rotated sum added.
				uint t = d;
				d = c;
				c = b;
				uint x = a + f + MD5K[i] + Block[g];
				b = b + ((x << MD5R[i]) | (x >> (32 - MD5R[i])));
				a = t;
			}
			// Adds the block's result to the incoming chaining values, so each block builds on the
			// ones before it.
			A += a;
			B += b;
			C += c;
			D += d;
		}

		#endregion

		internal static TMessageDigest128 ToDigest128(byte[] Digest, int Offset)
		{
			TMessageDigest128 result = new TMessageDigest128();
			// BitConverter reads each word in the machine's byte order, the same order in which
			// HashMD5 loads the InternalMD5 words.
			result.A = BitConverter.ToUInt32(Digest, Offset);
			result.B = BitConverter.ToUInt32(Digest, Offset + 4);
			result.C = BitConverter.ToUInt32(Digest, Offset + 8);
			result.D = BitConverter.ToUInt32(Digest, Offset + 12);
			return result;
		}
	}
}

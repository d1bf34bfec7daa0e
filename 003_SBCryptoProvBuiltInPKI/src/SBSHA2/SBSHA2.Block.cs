/*
 * Runs the SHA-256 and SHA-512 rounds and padding. Each Block function expands its block into the
 * caller's Words schedule, runs the rounds on eight working words copied from the context, and
 * adds them back into the context. Each Finalize function builds the padded tail from the buffered
 * bytes and compresses it with the matching Block function. It then clears BufSize and returns the
 * eight chaining words byte-reversed as digest fields.
 */
using System;
using System.Buffers.Binary;

using SBTypes;

namespace SBSHA2
{
	// The SHA-256 and SHA-512 compression and finalization that SBSHA2.cs calls.
	public partial class __Global
	{
		/// <summary>
		/// Rotate right by n; every caller passes a count between 1 and 31 (1 and 63 for Ror64).
		/// </summary>
		static uint Ror32(uint x, int n)
		{
			return (x >> n) | (x << (32 - n));
		}

		static ulong Ror64(ulong x, int n)
		{
			return (x >> n) | (x << (64 - n));
		}

		/// <summary>
		/// Compresses the 64-byte block at Chunk[StartIndex] into the context; Words is the
		/// caller's 64-word schedule scratch.
		/// </summary>
		public static void BlockSHA256(byte[] Chunk, int StartIndex, ref TSHA256Context Context, ref uint[] Words)
		{
			// Words is reused as scratch and must hold at least 64 entries; FinalizeSHA256
			// allocates its own.
			uint[] W = Words;
			for (int i = 0; i < 16; i++)
				W[i] = BinaryPrimitives.ReadUInt32BigEndian(new ReadOnlySpan<byte>(Chunk, StartIndex + i * 4, 4));
			for (int i = 16; i < 64; i++)
			{
				// Each new word adds sigma0 of the word 15 back, sigma1 of the word 2 back, and
				// the words 16 and 7 back, all wrapping mod 2^32.
				uint s0 = Ror32(W[i - 15], 7) ^ Ror32(W[i - 15], 18) ^ (W[i - 15] >> 3);
				uint s1 = Ror32(W[i - 2], 17) ^ Ror32(W[i - 2], 19) ^ (W[i - 2] >> 10);
				W[i] = W[i - 16] + s0 + W[i - 7] + s1;
			}
			uint a = Context.A, b = Context.B, c = Context.C, d = Context.D;
			uint e = Context.E, f = Context.F, g = Context.G, h = Context.H;
			for (int i = 0; i < 64; i++)
			{
				// t1 sums h, Sigma1(e), choose(e,f,g), the round constant and the schedule word;
				// t2 is Sigma0(a) plus majority(a,b,c). The words shift down one place per round,
				// with e and a taking the new sums.
				uint t1 = h + (Ror32(e, 6) ^ Ror32(e, 11) ^ Ror32(e, 25)) + ((e & f) ^ (~e & g)) + SHA256K[i] + W[i];
				uint t2 = (Ror32(a, 2) ^ Ror32(a, 13) ^ Ror32(a, 22)) + ((a & b) ^ (a & c) ^ (b & c));
				h = g; g = f; f = e; e = d + t1;
				d = c; c = b; b = a; a = t1 + t2;
			}
			Context.A += a; Context.B += b; Context.C += c; Context.D += d;
			Context.E += e; Context.F += f; Context.G += g; Context.H += h;
		}

		/// <summary>
		/// Compresses the 128-byte block at Chunk[StartIndex] into the context; Words is the
		/// caller's 80-word schedule scratch.
		/// </summary>
		public static void BlockSHA512(byte[] Chunk, int StartIndex, ref TSHA512Context Context, ref ulong[] Words)
		{
			// Same structure as SHA-256 on 64-bit words, with 80 rounds over a 128-byte block and
			// different rotation counts; Words must hold at least 80 entries.
			ulong[] W = Words;
			for (int i = 0; i < 16; i++)
				W[i] = BinaryPrimitives.ReadUInt64BigEndian(new ReadOnlySpan<byte>(Chunk, StartIndex + i * 8, 8));
			for (int i = 16; i < 80; i++)
			{
				ulong s0 = Ror64(W[i - 15], 1) ^ Ror64(W[i - 15], 8) ^ (W[i - 15] >> 7);
				ulong s1 = Ror64(W[i - 2], 19) ^ Ror64(W[i - 2], 61) ^ (W[i - 2] >> 6);
				W[i] = W[i - 16] + s0 + W[i - 7] + s1;
			}
			ulong a = Context.A, b = Context.B, c = Context.C, d = Context.D;
			ulong e = Context.E, f = Context.F, g = Context.G, h = Context.H;
			for (int i = 0; i < 80; i++)
			{
				ulong t1 = h + (Ror64(e, 14) ^ Ror64(e, 18) ^ Ror64(e, 41)) + ((e & f) ^ (~e & g)) + SHA512K[i] + W[i];
				ulong t2 = (Ror64(a, 28) ^ Ror64(a, 34) ^ Ror64(a, 39)) + ((a & b) ^ (a & c) ^ (b & c));
				h = g; g = f; f = e; e = d + t1;
				d = c; c = b; b = a; a = t1 + t2;
			}
			Context.A += a; Context.B += b; Context.C += c; Context.D += d;
			Context.E += e; Context.F += f; Context.G += g; Context.H += h;
		}

		public static TMessageDigest256 FinalizeSHA256(ref TSHA256Context Context)
		{
			// Padding: 0x80, zeros up to 56 mod 64, then the bit length big-endian.
			uint[] Words = new uint[64];
			// Example: BufSize 60 leaves no room for 0x80 plus the 8-byte length, so Tail grows to
			// 128 bytes and two blocks are compressed.
			byte[] Tail = new byte[Context.BufSize < 56 ? 64 : 128];
			Array.Copy(Context.Buffer, 0, Tail, 0, (int)Context.BufSize);
			Tail[Context.BufSize] = 0x80;
			BinaryPrimitives.WriteUInt64BigEndian(Tail.AsSpan(Tail.Length - 8), (ulong)Context.Size * 8);
			for (int i = 0; i < Tail.Length; i += 64)
				BlockSHA256(Tail, i, ref Context, ref Words);
			// The chaining words were already changed by the tail, so a second finalization of
			// this context would hash a different tail.
			Context.BufSize = 0;
			TMessageDigest256 result = new TMessageDigest256();
			// A1 to D1 take the first four chaining words and A2 to D2 the last four, each
			// byte-reversed.
			result.A1 = BinaryPrimitives.ReverseEndianness(Context.A);
			result.B1 = BinaryPrimitives.ReverseEndianness(Context.B);
			result.C1 = BinaryPrimitives.ReverseEndianness(Context.C);
			result.D1 = BinaryPrimitives.ReverseEndianness(Context.D);
			result.A2 = BinaryPrimitives.ReverseEndianness(Context.E);
			result.B2 = BinaryPrimitives.ReverseEndianness(Context.F);
			result.C2 = BinaryPrimitives.ReverseEndianness(Context.G);
			result.D2 = BinaryPrimitives.ReverseEndianness(Context.H);
			return result;
		}

		public static TMessageDigest512 FinalizeSHA512(ref TSHA512Context Context)
		{
			// Padding: 0x80, zeros up to 112 mod 128, then the bit length as 128 bits big-endian.
			ulong[] Words = new ulong[80];
			// The length field is 16 bytes here, so Tail grows to 256 bytes once BufSize reaches
			// 112.
			byte[] Tail = new byte[Context.BufSize < 112 ? 128 : 256];
			Array.Copy(Context.Buffer, 0, Tail, 0, (int)Context.BufSize);
			Tail[Context.BufSize] = 0x80;
			BinaryPrimitives.WriteUInt64BigEndian(Tail.AsSpan(Tail.Length - 8), (ulong)Context.Size * 8);
			// The upper 64 bits of the 128-bit length hold the bits that Size * 8 shifts out; for
			// Size 2^61 bytes the low word wraps to 0 and this word is 1.
			BinaryPrimitives.WriteUInt64BigEndian(Tail.AsSpan(Tail.Length - 16), (ulong)Context.Size >> 61);
			for (int i = 0; i < Tail.Length; i += 128)
				BlockSHA512(Tail, i, ref Context, ref Words);
			Context.BufSize = 0;
			TMessageDigest512 result = new TMessageDigest512();
			result.A1 = BinaryPrimitives.ReverseEndianness(Context.A);
			result.B1 = BinaryPrimitives.ReverseEndianness(Context.B);
			result.C1 = BinaryPrimitives.ReverseEndianness(Context.C);
			result.D1 = BinaryPrimitives.ReverseEndianness(Context.D);
			result.A2 = BinaryPrimitives.ReverseEndianness(Context.E);
			result.B2 = BinaryPrimitives.ReverseEndianness(Context.F);
			result.C2 = BinaryPrimitives.ReverseEndianness(Context.G);
			result.D2 = BinaryPrimitives.ReverseEndianness(Context.H);
			return result;
		}
	}
}

/*
 * Computes SHA-1 either incrementally or in one call. InitializeSHA1 sets up a context. HashSHA1
 * with a context then feeds bytes, runs BlockSHA1 on each full 64-byte block and keeps any
 * remainder in the context's buffer. FinalizeSHA1 pads and compresses that remainder and returns
 * the digest, so the calls must come in that order. The one-call overloads hand the work to .NET's
 * SHA1 and convert its 20 bytes with ToDigest160.
 */
using System;
using System.Buffers.Binary;

using SBTypes;

namespace SBSHA
{
	/// <summary>
	/// Running state of one SHA-1 computation: the five chaining words, the count of bytes fed
	/// and an incomplete block of BufSize bytes.
	/// </summary>
	public struct TSHA1Context
	{
		/// <summary>
		/// Total bytes fed so far; FinalizeSHA1 multiplies it by 8 to write the bit length.
		/// </summary>
		public long Size;
		public byte[] Buffer;
		public uint BufSize;
		public uint A, B, C, D, E;
	}

	public partial class __Global
	{
		public static void InitializeSHA1(out TSHA1Context Context)
		{
			Context = new TSHA1Context();
			Context.Buffer = new byte[64];
			Context.A = 0x67452301;
			Context.B = 0xEFCDAB89;
			Context.C = 0x98BADCFE;
			Context.D = 0x10325476;
			Context.E = 0xC3D2E1F0;
		}

		public static void HashSHA1(ref TSHA1Context Context, byte[] Chunk, uint Size)
		{
			int StartIndex = 0;
			uint StepSize;
			if (Size == 0)
				return;
			// Counted before any buffering, so the total includes bytes still waiting in Buffer.
			Context.Size += Size;
			if (Context.BufSize > 0)
			{
				StepSize = 64 - Context.BufSize;
				// With too few bytes to fill the block, they are only appended. When StepSize
				// equals Size the block fills exactly and is compressed below.
				if (StepSize > Size)
				{
					Array.Copy(Chunk, 0, Context.Buffer, (int)Context.BufSize, (int)Size);
					Context.BufSize += Size;
					return;
				}
				Array.Copy(Chunk, 0, Context.Buffer, (int)Context.BufSize, (int)StepSize);
				BlockSHA1(Context.Buffer, 0, ref Context.A, ref Context.B, ref Context.C, ref Context.D, ref Context.E);
				Context.BufSize = 0;
				StartIndex += (int)StepSize;
				Size -= StepSize;
			}
			// Example: BufSize 40 and Size 100 take 24 bytes to complete the buffer, then one
			// 64-byte block from Chunk[24], leaving 12 bytes copied into Buffer from Chunk[88].
			while (Size >= 64)
			{
				BlockSHA1(Chunk, StartIndex, ref Context.A, ref Context.B, ref Context.C, ref Context.D, ref Context.E);
				StartIndex += 64;
				Size -= 64;
			}
			Context.BufSize = Size;
			Array.Copy(Chunk, StartIndex, Context.Buffer, 0, (int)Size);
		}

		public static TMessageDigest160 FinalizeSHA1(ref TSHA1Context Context)
		{
			// Padding: 0x80, zeros up to 56 mod 64, then the bit length big-endian.
			byte[] Tail = new byte[Context.BufSize < 56 ? 64 : 128];
			// Tail is 128 bytes when BufSize is 56 or more, because the 0x80 byte and the 8-byte
			// length no longer fit after the data; for BufSize 55 the 0x80 lands at 55 and the
			// length fills 56 to 63.
			Array.Copy(Context.Buffer, 0, Tail, 0, (int)Context.BufSize);
			Tail[Context.BufSize] = 0x80;
			BinaryPrimitives.WriteUInt64BigEndian(Tail.AsSpan(Tail.Length - 8), (ulong)Context.Size * 8);
			for (int i = 0; i < Tail.Length; i += 64)
				BlockSHA1(Tail, i, ref Context.A, ref Context.B, ref Context.C, ref Context.D, ref Context.E);
			// The chaining words have changed by now, so a context yields its digest only once;
			// each word is byte-reversed, matching what ToDigest160 reads with BitConverter on a
			// little-endian host.
			TMessageDigest160 result = new TMessageDigest160();
			result.A = SwapWord(Context.A);
			result.B = SwapWord(Context.B);
			result.C = SwapWord(Context.C);
			result.D = SwapWord(Context.D);
			result.E = SwapWord(Context.E);
			return result;
		}

		public static TMessageDigest160 HashSHA1(byte[] Buffer, uint Size)
		{
			// Size must not exceed Buffer.Length, or the span constructor throws.
			byte[] Digest = System.Security.Cryptography.SHA1.HashData(new ReadOnlySpan<byte>(Buffer, 0, (int)Size));
			return ToDigest160(Digest);
		}

		public static TMessageDigest160 HashSHA1(byte[] Buffer)
		{
			// A null buffer hashes as empty input, since its size is passed as 0 and a null array
			// with length 0 gives an empty span.
			return HashSHA1(Buffer, (uint)(Buffer != null ? Buffer.Length : 0));
		}

		/// <summary>
		/// The SHA-1 compression of the 64-byte block at Chunk[StartIndex] into the chaining words.
		/// </summary>
		public static void BlockSHA1(byte[] Chunk, int StartIndex, ref uint A, ref uint B, ref uint C, ref uint D, ref uint E)
		{
			uint[] W = new uint[80];
			for (int i = 0; i < 16; i++)
				W[i] = BinaryPrimitives.ReadUInt32BigEndian(new ReadOnlySpan<byte>(Chunk, StartIndex + i * 4, 4));
			for (int i = 16; i < 80; i++)
			{
				// Schedule words 16 to 79 are the XOR of four earlier words rotated left by one
				// bit.
				uint X = W[i - 3] ^ W[i - 8] ^ W[i - 14] ^ W[i - 16];
				W[i] = (X << 1) | (X >> 31);
			}
			uint a = A, b = B, c = C, d = D, e = E, f, k;
			for (int i = 0; i < 80; i++)
			{
				// Rounds 0-19 use choose, 40-59 majority and the others parity, each range with
				// its own constant.
				if (i < 20) { f = (b & c) | (~b & d); k = 0x5A827999; }
				else if (i < 40) { f = b ^ c ^ d; k = 0x6ED9EBA1; }
				else if (i < 60) { f = (b & c) | (b & d) | (c & d); k = 0x8F1BBCDC; }
				else { f = b ^ c ^ d; k = 0xCA62C1D6; }
				uint t = ((a << 5) | (a >> 27)) + f + e + k + W[i];
				e = d;
				d = c;
				c = (b << 30) | (b >> 2);
				b = a;
				a = t;
			}
			// Adding the working words back in, wrapping mod 2^32, gives the new chaining words.
			A += a;
			B += b;
			C += c;
			D += d;
			E += e;
		}

		internal static uint SwapWord(uint Value)
		{
			return BinaryPrimitives.ReverseEndianness(Value);
		}

		internal static TMessageDigest160 ToDigest160(byte[] Digest)
		{
			TMessageDigest160 result = new TMessageDigest160();
			result.A = BitConverter.ToUInt32(Digest, 0);
			result.B = BitConverter.ToUInt32(Digest, 4);
			result.C = BitConverter.ToUInt32(Digest, 8);
			result.D = BitConverter.ToUInt32(Digest, 12);
			result.E = BitConverter.ToUInt32(Digest, 16);
			return result;
		}
	}
}

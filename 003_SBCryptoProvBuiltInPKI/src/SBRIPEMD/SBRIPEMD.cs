/*
 * Computes RIPEMD-160 in steps over a context struct passed by ref. InitializeRMD160 sets the
 * chaining words and allocates or clears the 64-byte buffer, so it must run before hashing.
 * HashRMD160 adds to the byte count, feeds each whole 64-byte block to BlockRMD160 and keeps the
 * remainder in the buffer. FinalizeRMD160 pads, runs the last one or two blocks and returns the
 * five words as a TMessageDigest160. The one-shot overload of HashRMD160 runs these three in
 * order.
 */
using System;
using System.Buffers.Binary;

using SBTypes;

namespace SBRIPEMD
{
	/// <summary>
	/// Running state of one RIPEMD-160 computation: the five chaining words, the 64-bit message
	/// size in bytes as two halves, and an incomplete block of BufSize bytes.
	/// </summary>
	public struct TRMD160Context
	{
		public byte[] Buffer;
		public uint BufSize;
		public uint MessageSizeLo;
		public uint MessageSizeHi;
		public uint h1, h2, h3, h4, h5;
	}

	public partial class __Global
	{
		/// <summary>
		/// RL and RR pick which of the 16 message words each of the 80 steps reads on the left and
		/// right lines, and SL and SR give each step's rotation. KL and KR are indexed by j/16, one
		/// constant per 16-step round.
		/// </summary>
		static readonly int[] RL = {
			0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15,
			7, 4, 13, 1, 10, 6, 15, 3, 12, 0, 9, 5, 2, 14, 11, 8,
			3, 10, 14, 4, 9, 15, 8, 1, 2, 7, 0, 6, 13, 11, 5, 12,
			1, 9, 11, 10, 0, 8, 12, 4, 13, 3, 7, 15, 14, 5, 6, 2,
			4, 0, 5, 9, 7, 12, 2, 10, 14, 1, 3, 8, 11, 6, 15, 13 };
		static readonly int[] RR = {
			5, 14, 7, 0, 9, 2, 11, 4, 13, 6, 15, 8, 1, 10, 3, 12,
			6, 11, 3, 7, 0, 13, 5, 10, 14, 15, 8, 12, 4, 9, 1, 2,
			15, 5, 1, 3, 7, 14, 6, 9, 11, 8, 12, 2, 10, 0, 4, 13,
			8, 6, 4, 1, 3, 11, 15, 0, 5, 12, 2, 13, 9, 7, 10, 14,
			12, 15, 10, 4, 1, 5, 8, 7, 6, 2, 13, 14, 0, 3, 9, 11 };
		static readonly int[] SL = {
			11, 14, 15, 12, 5, 8, 7, 9, 11, 13, 14, 15, 6, 7, 9, 8,
			7, 6, 8, 13, 11, 9, 7, 15, 7, 12, 15, 9, 11, 7, 13, 12,
			11, 13, 6, 7, 14, 9, 13, 15, 14, 8, 13, 6, 5, 12, 7, 5,
			11, 12, 14, 15, 14, 15, 9, 8, 9, 14, 5, 6, 8, 6, 5, 12,
			9, 15, 5, 11, 6, 8, 13, 12, 5, 12, 13, 14, 11, 8, 5, 6 };
		static readonly int[] SR = {
			8, 9, 9, 11, 13, 15, 15, 5, 7, 7, 8, 11, 14, 14, 12, 6,
			9, 13, 15, 7, 12, 8, 9, 11, 7, 7, 12, 7, 6, 15, 13, 11,
			9, 7, 15, 11, 8, 6, 6, 14, 12, 13, 5, 14, 13, 13, 7, 5,
			15, 5, 8, 11, 14, 14, 6, 14, 6, 9, 12, 9, 12, 5, 15, 8,
			8, 5, 12, 9, 12, 5, 14, 6, 8, 13, 6, 5, 15, 13, 11, 11 };
		static readonly uint[] KL = { 0x00000000, 0x5A827999, 0x6ED9EBA1, 0x8F1BBCDC, 0xA953FD4E };
		static readonly uint[] KR = { 0x50A28BE6, 0x5C4DD124, 0x6D703EF3, 0x7A6D76E9, 0x00000000 };

		public static void InitializeRMD160(ref TRMD160Context Context)
		{
			// An existing 64-byte buffer is reused and zeroed rather than reallocated.
			if (Context.Buffer == null || Context.Buffer.Length != 64)
				Context.Buffer = new byte[64];
			Array.Clear(Context.Buffer, 0, 64);
			Context.BufSize = 0;
			Context.MessageSizeLo = 0;
			Context.MessageSizeHi = 0;
			Context.h1 = 0x67452301;
			Context.h2 = 0xEFCDAB89;
			Context.h3 = 0x98BADCFE;
			Context.h4 = 0x10325476;
			Context.h5 = 0xC3D2E1F0;
		}

		public static void HashRMD160(ref TRMD160Context Context, byte[] Chunk, uint Size)
		{
			int StartIndex = 0;
			// Zero bytes return before the count changes.
			if (Size == 0)
				return;
			// The count is in bytes and kept as a 64-bit total split into two halves. Only the
			// first Size bytes of Chunk are read, from index 0.
			ulong Total = (((ulong)Context.MessageSizeHi << 32) | Context.MessageSizeLo) + Size;
			Context.MessageSizeLo = (uint)Total;
			Context.MessageSizeHi = (uint)(Total >> 32);
			if (Context.BufSize > 0)
			{
				uint StepSize = 64 - Context.BufSize;
				// Example: with BufSize 60 and Size 3, StepSize 4 exceeds Size, so the bytes are
				// appended and BufSize becomes 63. With Size 4, the block fills and is processed.
				if (StepSize > Size)
				{
					Array.Copy(Chunk, 0, Context.Buffer, (int)Context.BufSize, (int)Size);
					Context.BufSize += Size;
					return;
				}
				Array.Copy(Chunk, 0, Context.Buffer, (int)Context.BufSize, (int)StepSize);
				BlockRMD160(ref Context, Context.Buffer, 0);
				Context.BufSize = 0;
				StartIndex += (int)StepSize;
				Size -= StepSize;
			}
			while (Size >= 64)
			{
				BlockRMD160(ref Context, Chunk, StartIndex);
				StartIndex += 64;
				Size -= 64;
			}
			Context.BufSize = Size;
			Array.Copy(Chunk, StartIndex, Context.Buffer, 0, (int)Size);
		}

		public static TMessageDigest160 FinalizeRMD160(ref TRMD160Context Context)
		{
			// Padding as MD5: 0x80, zeros up to 56 mod 64, the bit length little-endian.
			byte[] Tail = new byte[Context.BufSize < 56 ? 64 : 128];
			Array.Copy(Context.Buffer, 0, Tail, 0, (int)Context.BufSize);
			Tail[Context.BufSize] = 0x80;
			// Bytes times 8 gives bits, and ulong arithmetic wraps past 2^64 bits.
			ulong Bits = ((((ulong)Context.MessageSizeHi) << 32) | Context.MessageSizeLo) * 8;
			BinaryPrimitives.WriteUInt64LittleEndian(Tail.AsSpan(Tail.Length - 8), Bits);
			for (int i = 0; i < Tail.Length; i += 64)
				BlockRMD160(ref Context, Tail, i);
			TMessageDigest160 result = new TMessageDigest160();
			result.A = Context.h1;
			result.B = Context.h2;
			result.C = Context.h3;
			result.D = Context.h4;
			result.E = Context.h5;
			return result;
		}

		public static TMessageDigest160 HashRMD160(byte[] Buffer, uint Size)
		{
			TRMD160Context Context = new TRMD160Context();
			InitializeRMD160(ref Context);
			HashRMD160(ref Context, Buffer, Size);
			return FinalizeRMD160(ref Context);
		}

		static uint F(int j, uint x, uint y, uint z)
		{
			// The round function is chosen by j/16; the right line passes 79 - j, so it uses the
			// same functions in reverse order.
			switch (j / 16)
			{
				case 0: return x ^ y ^ z;
				case 1: return (x & y) | (~x & z);
				case 2: return (x | ~y) ^ z;
				case 3: return (x & z) | (y & ~z);
				default: return x ^ (y | ~z);
			}
		}

		static uint Rol(uint x, int n)
		{
			return (x << n) | (x >> (32 - n));
		}

		static void BlockRMD160(ref TRMD160Context Context, byte[] Chunk, int StartIndex)
		{
			uint[] X = new uint[16];
			for (int i = 0; i < 16; i++)
				X[i] = BinaryPrimitives.ReadUInt32LittleEndian(new ReadOnlySpan<byte>(Chunk, StartIndex + i * 4, 4));
			uint al = Context.h1, bl = Context.h2, cl = Context.h3, dl = Context.h4, el = Context.h5;
			uint ar = al, br = bl, cr = cl, dr = dl, er = el, t;
			for (int j = 0; j < 80; j++)
			{
				// Each iteration advances both lines by one step, rotating the five working words:
				// the new b is t, and c is the old b rotated by 10.
				t = Rol(al + F(j, bl, cl, dl) + X[RL[j]] + KL[j / 16], SL[j]) + el;
				al = el; el = dl; dl = Rol(cl, 10); cl = bl; bl = t;
				t = Rol(ar + F(79 - j, br, cr, dr) + X[RR[j]] + KR[j / 16], SR[j]) + er;
				ar = er; er = dr; dr = Rol(cr, 10); cr = br; br = t;
			}
			// t holds the new h1 because the old h1 is still needed for h5.
			t = Context.h2 + cl + dr;
			Context.h2 = Context.h3 + dl + er;
			Context.h3 = Context.h4 + el + ar;
			Context.h4 = Context.h5 + al + br;
			Context.h5 = Context.h1 + bl + cr;
			Context.h1 = t;
		}
	}
}

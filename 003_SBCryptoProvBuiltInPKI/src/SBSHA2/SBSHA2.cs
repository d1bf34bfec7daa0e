/*
 * Computes SHA-224, SHA-256, SHA-384 and SHA-512 over byte ranges, either streaming or in one
 * shot. A streaming hash calls Initialize, then Hash one or more times, then Finalize, all on a
 * context struct the caller holds; the one-shot overloads run those three steps on a fresh
 * context. SHA-224 reuses the SHA-256 context and update code with other starting words and a
 * truncated result, and SHA-384 does the same over SHA-512. The update code buffers input until a
 * full 64- or 128-byte block is present, hands each block to the block routine, and keeps the
 * remainder in the context for the next call.
 */
using System;

using SBUtils;
using SBTypes;
using SBConstants;

namespace SBSHA2
{
	public partial class __Global
	{

		public static void InitializeSHA224(ref TSHA256Context Context)
		{
			Context.Size = 0;
			// An existing 64-byte buffer is reused and zeroed; a missing or wrongly sized one is
			// replaced, so a default-constructed context can be passed in.
			if ( ((!(Context.Buffer != null))) || ((!(Context.Buffer.Length == 64))) )
				Context.Buffer = new byte[64];
			SBUtils.__Global.ZeroMemory(Context.Buffer, 0, Context.Buffer != null ? Context.Buffer.Length : 0);
			Context.BufSize = 0;
			// Only these starting words and the truncation in FinalizeSHA224 set SHA-224 apart
			// from SHA-256 here.
			Context.A = 0xC1059ED8;
			Context.B = 0x367CD507;
			Context.C = 0x3070DD17;
			Context.D = 0xF70E5939;
			Context.E = 0xFFC00B31;
			Context.F = 0x68581511;
			Context.G = 0x64F98FA7;
			Context.H = 0xBEFA4FA4;
		}

		public static void HashSHA224(ref TSHA256Context Context, byte[] Chunk, int StartIndex, uint Size)
		{
			HashSHA256(ref Context, Chunk, StartIndex, Size);
		}

		public static TMessageDigest224 HashSHA224(byte[] Buffer, int StartIndex, uint Size)
		{
			TMessageDigest224 result = new TMessageDigest224();
			TSHA256Context Context = new TSHA256Context();
			InitializeSHA224(ref Context);
			HashSHA224(ref Context, Buffer, StartIndex, Size);
			result = FinalizeSHA224(ref Context);
			return result;
		}

		/// <summary>
		/// The full SHA-256 finalization runs on the context, then SHADigest256To224 keeps seven of
		/// its 32-bit words, giving 28 bytes.
		/// </summary>
		public static TMessageDigest224 FinalizeSHA224(ref TSHA256Context Context)
		{
			TMessageDigest224 result = new TMessageDigest224();
			result = SHADigest256To224(FinalizeSHA256(ref Context));
			return result;
		}

		public static void InitializeSHA256(ref TSHA256Context Context)
		{
			Context.Size = 0;
			if ( ((!(Context.Buffer != null))) || ((!(Context.Buffer.Length == 64))) )
			{
				Context.Buffer = new byte[64];
			}
			SBUtils.__Global.ZeroMemory(Context.Buffer, 0, Context.Buffer != null ? Context.Buffer.Length : 0);
			Context.BufSize = 0;
			Context.A = 0x6A09E667;
			Context.B = 0xBB67AE85;
			Context.C = 0x3C6EF372;
			Context.D = 0xA54FF53A;
			Context.E = 0x510E527F;
			Context.F = 0x9B05688C;
			Context.G = 0x1F83D9AB;
			Context.H = 0x5BE0CD19;
		}


#pragma warning disable 162

		/// <summary>
		/// Feeds Size bytes of Chunk, starting at StartIndex, into the context. Example: with 10
		/// bytes already buffered and Size 100, StepSize is 54. Those 54 bytes complete the buffer,
		/// which is hashed. The remaining 46 bytes are fewer than 64, so the loop hashes nothing
		/// and they are buffered with BufSize 46.
		/// </summary>
		public static void HashSHA256(ref TSHA256Context Context, byte[] Chunk, int StartIndex, uint Size)
		{
			uint StepSize;
			// Scratch space passed to each BlockSHA256 call; it has 64 words, the same count as
			// SHA256K.
			uint[] Words = new uint[64];

			if (Size == 0u)
				return;

			// Size counts every byte fed in since initialization, including bytes that are only
			// buffered so far.
			Context.Size += Size;
			if (Context.BufSize > 0)
			{
				StepSize = 64 - Context.BufSize;
				// Input too short to fill the partial block is appended to it, and the call ends
				// without hashing.
				if (StepSize > Size)
				{
					SBUtils.__Global.Move(Chunk, StartIndex, Context.Buffer, (int)Context.BufSize, (int)Size);
					Context.BufSize += Size;
					return;
				}
				SBUtils.__Global.Move(Chunk, StartIndex, Context.Buffer, (int)Context.BufSize, (int)StepSize);
				BlockSHA256(Context.Buffer, 0, ref Context, ref Words);
				Context.BufSize = 0;
				StartIndex += (int)StepSize;
				Size -= StepSize;
			}
			// Whole 64-byte blocks are hashed straight from Chunk, without being copied into
			// Buffer.
			while (true) 
			{
				if (Size < 64) break;
				BlockSHA256(Chunk, StartIndex, ref Context, ref Words);
				StartIndex += 64;
				Size -= 64;
			}
			// The tail of 0 to 63 bytes goes to the start of Buffer, which is free because any
			// partial block was hashed above.
			Context.BufSize = Size;
			SBUtils.__Global.Move(Chunk, StartIndex, Context.Buffer, 0, (int)Size);
		}

		public static TMessageDigest256 HashSHA256(byte[] Buffer, int StartIndex, uint Size)
		{
			TMessageDigest256 result = new TMessageDigest256();
			TSHA256Context Context = new TSHA256Context();
			InitializeSHA256(ref Context);
			HashSHA256(ref Context, Buffer, StartIndex, Size);
			result = FinalizeSHA256(ref Context);
			return result;
		}

		/// <summary>
		/// SHA-384 shares TSHA512Context and HashSHA512; only these starting words and the cut in
		/// FinalizeSHA384 differ from SHA-512.
		/// </summary>
		public static void InitializeSHA384(ref TSHA512Context Context)
		{
			Context.Size = 0;
			if ( (!(Context.Buffer != null)) || (!(Context.Buffer.Length == 128)) )
			{
				Context.Buffer = new byte[128];
			}
			SBUtils.__Global.ZeroMemory(Context.Buffer, 0, Context.Buffer != null ? Context.Buffer.Length : 0);
			Context.BufSize = 0;
			Context.A = 0xCBBB9D5DC1059ED8;
			Context.B = 0x629A292A367CD507;
			Context.C = 0x9159015A3070DD17;
			Context.D = 0x152FECD8F70E5939;
			Context.E = 0x67332667FFC00B31;
			Context.F = 0x8EB44A8768581511;
			Context.G = 0xDB0C2E0D64F98FA7;
			Context.H = 0x47B5481DBEFA4FA4;
		}

		public static void HashSHA384(ref TSHA512Context Context, byte[] Chunk, int StartIndex, uint Size)
		{
			HashSHA512(ref Context, Chunk, StartIndex, Size);
		}

		public static TMessageDigest384 HashSHA384(byte[] Buffer, int StartIndex, uint Size)
		{
			TMessageDigest384 result = new TMessageDigest384();
			TSHA512Context Context = new TSHA512Context();
			InitializeSHA384(ref Context);
			HashSHA384(ref Context, Buffer, StartIndex, Size);
			result = FinalizeSHA384(ref Context);
			return result;
		}

		/// <summary>
		/// Keeps six 64-bit words of the SHA-512 result (A1, B1, C1, D1, A2, B2), giving 48 bytes.
		/// </summary>
		public static TMessageDigest384 FinalizeSHA384(ref TSHA512Context Context)
		{
			TMessageDigest512 result = new TMessageDigest512();
			TMessageDigest384 ResultDigest = new TMessageDigest384();
			result = FinalizeSHA512(ref Context);
			ResultDigest.A = result.A1;
			ResultDigest.B = result.B1;
			ResultDigest.C = result.C1;
			ResultDigest.D = result.D1;
			ResultDigest.E = result.A2;
			ResultDigest.F = result.B2;
			return ResultDigest;
		}

		

		public static void InitializeSHA512(ref TSHA512Context Context)
		{
			Context.Size = 0;
			if ((!(Context.Buffer != null)) || (!(Context.Buffer.Length == 128)))
			{
				Context.Buffer = new byte[128];
			}
			SBUtils.__Global.ZeroMemory(Context.Buffer, 0, Context.Buffer != null ? Context.Buffer.Length : 0);
			Context.BufSize = 0;
			Context.A = 0x6A09E667F3BCC908;
			Context.B = 0xBB67AE8584CAA73B;
			Context.C = 0x3C6EF372FE94F82B;
			Context.D = 0xA54FF53A5F1D36F1;
			Context.E = 0x510E527FADE682D1;
			Context.F = 0x9B05688C2B3E6C1F;
			Context.G = 0x1F83D9ABFB41BD6B;
			Context.H = 0x5BE0CD19137E2179;
		}


#pragma warning disable 162

		/// <summary>
		/// Uses the same buffering as HashSHA256, but with 128-byte blocks and an 80-word scratch
		/// array; the stored tail is 0 to 127 bytes.
		/// </summary>
		public static void HashSHA512(ref TSHA512Context Context, byte[] Chunk, int StartIndex, uint Size)
		{
			uint StepSize;
			ulong[] Words = new ulong[80];

			if (Size == 0)
				return;

			Context.Size += Size;
			if (Context.BufSize > 0) 
			{
				StepSize = 128 - Context.BufSize;
				if (StepSize > Size)
				{
					SBUtils.__Global.Move(Chunk, StartIndex, Context.Buffer, (int)Context.BufSize, (int)Size);
					Context.BufSize += Size;
					return;
				}
				SBUtils.__Global.Move(Chunk, StartIndex, Context.Buffer, (int)Context.BufSize, (int)StepSize);
				BlockSHA512(Context.Buffer, 0, ref Context, ref Words);
				Context.BufSize = 0;
				StartIndex += (int)StepSize;
				Size -= StepSize;
			}
			while (true) 
			{
				if (Size < 128) break;
				BlockSHA512(Chunk, StartIndex, ref Context, ref Words);
				StartIndex += 128;
				Size -= 128;
			}
			Context.BufSize = Size;
			SBUtils.__Global.Move(Chunk, StartIndex, Context.Buffer, 0, (int)Size);
		}

		public static TMessageDigest512 HashSHA512(byte[] Buffer, int StartIndex, uint Size)
		{
			TMessageDigest512 result = new TMessageDigest512();
			TSHA512Context Context = new TSHA512Context();
			InitializeSHA512(ref Context);
			HashSHA512(ref Context, Buffer, StartIndex, Size);
			result = FinalizeSHA512(ref Context);
			return result;
		}

		/// <summary>
		/// Holds 64 constants, matching the 64-word scratch array in HashSHA256.
		/// </summary>
		public static readonly uint[] SHA256K = {
			0x428A2F98, 0x71374491, 0xB5C0FBCF, 0xE9B5DBA5,
			0x3956C25B, 0x59F111F1, 0x923F82A4, 0xAB1C5ED5,
			0xD807AA98, 0x12835B01, 0x243185BE, 0x550C7DC3,
			0x72BE5D74, 0x80DEB1FE, 0x9BDC06A7, 0xC19BF174,
			0xE49B69C1, 0xEFBE4786, 0x0FC19DC6, 0x240CA1CC,
			0x2DE92C6F, 0x4A7484AA, 0x5CB0A9DC, 0x76F988DA,
			0x983E5152, 0xA831C66D, 0xB00327C8, 0xBF597FC7,
			0xC6E00BF3, 0xD5A79147, 0x06CA6351, 0x14292967,
			0x27B70A85, 0x2E1B2138, 0x4D2C6DFC, 0x53380D13,
			0x650A7354, 0x766A0ABB, 0x81C2C92E, 0x92722C85,
			0xA2BFE8A1, 0xA81A664B, 0xC24B8B70, 0xC76C51A3,
			0xD192E819, 0xD6990624, 0xF40E3585, 0x106AA070,
			0x19A4C116, 0x1E376C08, 0x2748774C, 0x34B0BCB5,
			0x391C0CB3, 0x4ED8AA4A, 0x5B9CCA4F, 0x682E6FF3,
			0x748F82EE, 0x78A5636F, 0x84C87814, 0x8CC70208,
			0x90BEFFFA, 0xA4506CEB, 0xBEF9A3F7, 0xC67178F2 };

		/// <summary>
		/// Holds 80 constants, matching the 80-word scratch array in HashSHA512.
		/// </summary>
		public static readonly ulong[] SHA512K = {
			0x428A2F98D728AE22, 0x7137449123EF65CD, 0xB5C0FBCFEC4D3B2F,
			0xE9B5DBA58189DBBC, 0x3956C25BF348B538, 0x59F111F1B605D019,
			0x923F82A4AF194F9B, 0xAB1C5ED5DA6D8118, 0xD807AA98A3030242,
			0x12835B0145706FBE, 0x243185BE4EE4B28C, 0x550C7DC3D5FFB4E2,
			0x72BE5D74F27B896F, 0x80DEB1FE3B1696B1, 0x9BDC06A725C71235,
			0xC19BF174CF692694, 0xE49B69C19EF14AD2, 0xEFBE4786384F25E3,
			0x0FC19DC68B8CD5B5, 0x240CA1CC77AC9C65, 0x2DE92C6F592B0275,
			0x4A7484AA6EA6E483, 0x5CB0A9DCBD41FBD4, 0x76F988DA831153B5,
			0x983E5152EE66DFAB, 0xA831C66D2DB43210, 0xB00327C898FB213F,
			0xBF597FC7BEEF0EE4, 0xC6E00BF33DA88FC2, 0xD5A79147930AA725,
			0x06CA6351E003826F, 0x142929670A0E6E70, 0x27B70A8546D22FFC,
			0x2E1B21385C26C926, 0x4D2C6DFC5AC42AED, 0x53380D139D95B3DF,
			0x650A73548BAF63DE, 0x766A0ABB3C77B2A8, 0x81C2C92E47EDAEE6,
			0x92722C851482353B, 0xA2BFE8A14CF10364, 0xA81A664BBC423001,
			0xC24B8B70D0F89791, 0xC76C51A30654BE30, 0xD192E819D6EF5218,
			0xD69906245565A910, 0xF40E35855771202A, 0x106AA07032BBD1B8,
			0x19A4C116B8D2D0C8, 0x1E376C085141AB53, 0x2748774CDF8EEB99,
			0x34B0BCB5E19B48A8, 0x391C0CB3C5C95A63, 0x4ED8AA4AE3418ACB,
			0x5B9CCA4F7763E373, 0x682E6FF3D6B2B8A3, 0x748F82EE5DEFB2FC,
			0x78A5636F43172F60, 0x84C87814A1F0AB72, 0x8CC702081A6439EC,
			0x90BEFFFA23631E28, 0xA4506CEBDE82BDE9, 0xBEF9A3F7B2C67915,
			0xC67178F2E372532B, 0xCA273ECEEA26619C, 0xD186B8C721C0C207,
			0xEADA7DD6CDE0EB1E, 0xF57D4F7FEE6ED178, 0x06F067AA72176FBA,
			0x0A637DC5A2C898A6, 0x113F9804BEF90DAE, 0x1B710B35131C471B,
			0x28DB77F523047D84, 0x32CAAB7B40C72493, 0x3C9EBE0A15C9BEBC,
			0x431D67C49C100D4C, 0x4CC5D4BECB3E42B6, 0x597F299CFC657E2A,
			0x5FCB6FAB3AD6FAEC, 0x6C44198C4A475817 };

		/// <summary>
		/// Copies seven 32-bit words (A1 to D1, A2 to C2), giving the 28-byte SHA-224 result.
		/// </summary>
		internal static TMessageDigest224 SHADigest256To224(TMessageDigest256 Digest)
		{
			TMessageDigest224 result = new TMessageDigest224();
			result.A1 = Digest.A1;
			result.B1 = Digest.B1;
			result.C1 = Digest.C1;
			result.D1 = Digest.D1;
			result.A2 = Digest.A2;
			result.B2 = Digest.B2;
			result.C2 = Digest.C2;
			return result;
		}
	}

	/// <summary>
	/// Running state for SHA-224/256. Size is the byte total so far, Buffer holds a partial block
	/// and BufSize its length, and A to H are the chaining words. Initialize only allocates the
	/// buffer; InitializeSHA256 or InitializeSHA224 must still set the words.
	/// </summary>
	public struct TSHA256Context
	{
		public long Size;
		public byte[] Buffer;
		public uint BufSize;
		public uint A, B, C, D, E, F, G, H;

		public void Initialize()
		{
			Buffer = new byte[64];
		}
	}

	/// <summary>
	/// The SHA-384/512 counterpart, with 64-bit chaining words and a 128-byte buffer.
	/// </summary>
	public struct TSHA512Context
	{
		public long Size;
		public byte[] Buffer;
		public uint BufSize;
		public ulong A, B, C, D, E, F, G, H;
		public void Initialize()
		{
			Buffer = new byte[128];
		}
	}

}

namespace SBSHA2
{
	public class Unit : __Global
	{
	}
}

/*
 * Digest records become bytes by writing each word through PutUInt32LE or PutUInt64LE in field
 * order, and are read back through GetUInt32LE; the binary, hex and compare forms all build on
 * these. The DSA pair works on a DER SEQUENCE of two INTEGERs. EncodeDSASignature assembles it
 * with DerInteger and DerLength. DecodeDSASignature walks it with ReadDerLength and
 * ReadDerInteger, which share one position that each reader advances. Both report the size needed
 * when the caller's room is too small, so the call can be repeated with a larger buffer.
 */
using System;
using System.Text;
using SBTypes;

namespace SBUtils
{
	/// <summary>
	/// Digest records to and from bytes, digest comparison, digest sizes and the DER form of
	/// DSA signatures. A digest word holds its bytes in output order read little-endian (see
	/// SBTypes.TMessageDigest*), so the words are written out least significant byte first.
	/// </summary>
	public partial class __Global
	{
		/// <summary>
		/// Least significant byte first: 0x04030201 becomes 01 02 03 04 at Index.
		/// </summary>
		private static void PutUInt32LE(uint Value, byte[] Dest, int Index)
		{
			Dest[Index] = (byte)Value;
			Dest[Index + 1] = (byte)(Value >> 8);
			Dest[Index + 2] = (byte)(Value >> 16);
			Dest[Index + 3] = (byte)(Value >> 24);
		}

		/// <summary>
		/// Low half first, so the eight bytes are the whole value little-endian.
		/// </summary>
		private static void PutUInt64LE(ulong Value, byte[] Dest, int Index)
		{
			PutUInt32LE((uint)Value, Dest, Index);
			PutUInt32LE((uint)(Value >> 32), Dest, Index + 4);
		}

		/// <summary>
		/// Inverse of PutUInt32LE; fewer than four bytes from Index raise IndexOutOfRangeException.
		/// </summary>
		private static uint GetUInt32LE(byte[] Source, int Index)
		{
			return (uint)Source[Index] | ((uint)Source[Index + 1] << 8) | ((uint)Source[Index + 2] << 16) | ((uint)Source[Index + 3] << 24);
		}

		/// <summary>
		/// Four words of four bytes each, A first, give the 16 bytes.
		/// </summary>
		public static byte[] DigestToByteArray128(TMessageDigest128 Digest)
		{
			byte[] Result = new byte[16];
			PutUInt32LE(Digest.A, Result, 0);
			PutUInt32LE(Digest.B, Result, 4);
			PutUInt32LE(Digest.C, Result, 8);
			PutUInt32LE(Digest.D, Result, 12);
			return Result;
		}

		public static byte[] DigestToByteArray160(TMessageDigest160 Digest)
		{
			byte[] Result = new byte[20];
			PutUInt32LE(Digest.A, Result, 0);
			PutUInt32LE(Digest.B, Result, 4);
			PutUInt32LE(Digest.C, Result, 8);
			PutUInt32LE(Digest.D, Result, 12);
			PutUInt32LE(Digest.E, Result, 16);
			return Result;
		}

		/// <summary>
		/// Seven words, A1 to C2, fill 28 bytes; the record has no eighth word.
		/// </summary>
		public static byte[] DigestToByteArray224(TMessageDigest224 Digest)
		{
			byte[] Result = new byte[28];
			PutUInt32LE(Digest.A1, Result, 0);
			PutUInt32LE(Digest.B1, Result, 4);
			PutUInt32LE(Digest.C1, Result, 8);
			PutUInt32LE(Digest.D1, Result, 12);
			PutUInt32LE(Digest.A2, Result, 16);
			PutUInt32LE(Digest.B2, Result, 20);
			PutUInt32LE(Digest.C2, Result, 24);
			return Result;
		}

		public static byte[] DigestToByteArray256(TMessageDigest256 Digest)
		{
			byte[] Result = new byte[32];
			PutUInt32LE(Digest.A1, Result, 0);
			PutUInt32LE(Digest.B1, Result, 4);
			PutUInt32LE(Digest.C1, Result, 8);
			PutUInt32LE(Digest.D1, Result, 12);
			PutUInt32LE(Digest.A2, Result, 16);
			PutUInt32LE(Digest.B2, Result, 20);
			PutUInt32LE(Digest.C2, Result, 24);
			PutUInt32LE(Digest.D2, Result, 28);
			return Result;
		}

		/// <summary>
		/// Six 64-bit words of eight bytes each give the 48 bytes.
		/// </summary>
		public static byte[] DigestToByteArray384(TMessageDigest384 Digest)
		{
			byte[] Result = new byte[48];
			PutUInt64LE(Digest.A, Result, 0);
			PutUInt64LE(Digest.B, Result, 8);
			PutUInt64LE(Digest.C, Result, 16);
			PutUInt64LE(Digest.D, Result, 24);
			PutUInt64LE(Digest.E, Result, 32);
			PutUInt64LE(Digest.F, Result, 40);
			return Result;
		}

		public static byte[] DigestToByteArray512(TMessageDigest512 Digest)
		{
			byte[] Result = new byte[64];
			PutUInt64LE(Digest.A1, Result, 0);
			PutUInt64LE(Digest.B1, Result, 8);
			PutUInt64LE(Digest.C1, Result, 16);
			PutUInt64LE(Digest.D1, Result, 24);
			PutUInt64LE(Digest.A2, Result, 32);
			PutUInt64LE(Digest.B2, Result, 40);
			PutUInt64LE(Digest.C2, Result, 48);
			PutUInt64LE(Digest.D2, Result, 56);
			return Result;
		}

		public static byte[] DigestToBinary128(TMessageDigest128 Digest)
		{
			return DigestToByteArray128(Digest);
		}

		public static byte[] DigestToBinary160(TMessageDigest160 Digest)
		{
			return DigestToByteArray160(Digest);
		}

		/// <summary>
		/// The digest as hexadecimal text, lower case when LowerCase is set.
		/// </summary>
		public static string DigestToStr128(TMessageDigest128 Digest, bool LowerCase)
		{
			// BinaryToString gives upper-case hex, so only a lower-case request needs a second
			// step.
			string Result = BinaryToString(DigestToByteArray128(Digest));
			return LowerCase ? Result.ToLowerInvariant() : Result;
		}

		/// <summary>
		/// Reads 16 bytes from Index into the digest record.
		/// </summary>
		public static void ByteArrayToDigest128(byte[] Buffer, int Index, ref TMessageDigest128 Digest)
		{
			// Buffer must hold 16 bytes from Index; A takes the first four.
			Digest.A = GetUInt32LE(Buffer, Index);
			Digest.B = GetUInt32LE(Buffer, Index + 4);
			Digest.C = GetUInt32LE(Buffer, Index + 8);
			Digest.D = GetUInt32LE(Buffer, Index + 12);
		}

		public static void ByteArrayToDigest160(byte[] Buffer, int Index, ref TMessageDigest160 Digest)
		{
			Digest.A = GetUInt32LE(Buffer, Index);
			Digest.B = GetUInt32LE(Buffer, Index + 4);
			Digest.C = GetUInt32LE(Buffer, Index + 8);
			Digest.D = GetUInt32LE(Buffer, Index + 12);
			Digest.E = GetUInt32LE(Buffer, Index + 16);
		}

		/// <summary>
		/// Word-by-word equality; the &amp;&amp; chain stops at the first differing word.
		/// </summary>
		public static bool CompareMD128(TMessageDigest128 M1, TMessageDigest128 M2)
		{
			return M1.A == M2.A && M1.B == M2.B && M1.C == M2.C && M1.D == M2.D;
		}

		public static bool CompareMD160(TMessageDigest160 M1, TMessageDigest160 M2)
		{
			return M1.A == M2.A && M1.B == M2.B && M1.C == M2.C && M1.D == M2.D && M1.E == M2.E;
		}

		/// <summary>
		/// The digest (or MAC) size in bits of an SB_ALGORITHM_DGST_* / SB_ALGORITHM_MAC_*
		/// algorithm: 0 for the pass-through "any hash", -1 for an unknown algorithm.
		/// </summary>
		public static int GetDigestSizeBits(int Algorithm)
		{
			// For UMAC the size is the tag length, 32 to 128 bits in steps of 32.
			switch (Algorithm)
			{
				case SBConstants.__Global.SB_ALGORITHM_DGST_MD2:
				case SBConstants.__Global.SB_ALGORITHM_DGST_MD5:
				case SBConstants.__Global.SB_ALGORITHM_MAC_HMACMD5:
				case SBConstants.__Global.SB_ALGORITHM_MAC_UMAC128:
					return 128;
				case SBConstants.__Global.SB_ALGORITHM_DGST_SHA1:
				case SBConstants.__Global.SB_ALGORITHM_DGST_RIPEMD160:
				case SBConstants.__Global.SB_ALGORITHM_MAC_HMACSHA1:
				case SBConstants.__Global.SB_ALGORITHM_MAC_HMACRIPEMD:
					return 160;
				case SBConstants.__Global.SB_ALGORITHM_DGST_SHA224:
				case SBConstants.__Global.SB_ALGORITHM_MAC_HMACSHA224:
					return 224;
				case SBConstants.__Global.SB_ALGORITHM_DGST_SHA256:
				case SBConstants.__Global.SB_ALGORITHM_DGST_GOSTR3411_1994:
				case SBConstants.__Global.SB_ALGORITHM_MAC_HMACSHA256:
					return 256;
				case SBConstants.__Global.SB_ALGORITHM_DGST_SHA384:
				case SBConstants.__Global.SB_ALGORITHM_MAC_HMACSHA384:
					return 384;
				case SBConstants.__Global.SB_ALGORITHM_DGST_SHA512:
				case SBConstants.__Global.SB_ALGORITHM_DGST_WHIRLPOOL:
				case SBConstants.__Global.SB_ALGORITHM_MAC_HMACSHA512:
					return 512;
				case SBConstants.__Global.SB_ALGORITHM_DGST_CRC32:
				case SBConstants.__Global.SB_ALGORITHM_MAC_UMAC32:
				case SBConstants.__Global.SB_ALGORITHM_MAC_GOST2814789MAC:
					return 32;
				case SBConstants.__Global.SB_ALGORITHM_MAC_UMAC64:
					return 64;
				case SBConstants.__Global.SB_ALGORITHM_MAC_UMAC96:
					return 96;
				// 0 marks no fixed size, distinct from the -1 of an unknown algorithm.
				case SBConstants.__Global.SB_ALGORITHM_DGST_ANYHASH:
					return 0;
				default:
					return -1;
			}
		}

		/// <summary>
		/// DER SEQUENCE { INTEGER R, INTEGER S } of the unsigned big-endian R and S. BlobSize is
		/// the room in Blob on entry and the length of the encoding on return; when the room is
		/// too small nothing is written and false is returned.
		/// </summary>
		public static bool EncodeDSASignature(byte[] R, byte[] S, ref byte[] Blob, ref int BlobSize)
		{
			// Example: R = {80} and S = {00 01} give 02 02 00 80 and 02 01 01, which are seven
			// content bytes, so Encoded is 30 07 02 02 00 80 02 01 01.
			byte[] Content = SBConcatBuffers(DerInteger(R), DerInteger(S));
			byte[] Encoded = SBConcatBuffers(SBConcatBuffers(new byte[] { 0x30 }, DerLength(Content.Length)), Content);
			// Too little room leaves Blob untouched and sets BlobSize to the length needed, so a
			// second call with that room succeeds.
			if (BlobSize < Encoded.Length)
			{
				BlobSize = Encoded.Length;
				return false;
			}
			// Blob must really hold Encoded.Length bytes; BlobSize alone is not checked against
			// its length.
			Move(Encoded, 0, Blob, 0, Encoded.Length);
			BlobSize = Encoded.Length;
			return true;
		}

		/// <summary>
		/// Reads R and S (unsigned, without the sign byte) from a DER DSA signature. RSize and
		/// SSize are the room in R and S on entry and the lengths on return; when either is too
		/// small nothing is written and false is returned, as for a malformed blob.
		/// </summary>
		public static bool DecodeDSASignature(byte[] Blob, ref byte[] R, ref int RSize, ref byte[] S, ref int SSize)
		{
			// A null blob counts as length 0 and fails the first check.
			int Len = (Blob != null) ? Blob.Length : 0;
			int Pos = 0;
			int SeqLen;
			// Checks the SEQUENCE tag, its length, and that the content fits in the blob; bytes
			// after End are not examined.
			if (Len < 2 || Blob[Pos++] != 0x30 || !ReadDerLength(Blob, ref Pos, out SeqLen) || Pos + SeqLen > Len)
			{
				return false;
			}
			int End = Pos + SeqLen;
			byte[] LR, LS;
			// Both INTEGERs must be read and must end exactly at End, so an extra or short element
			// fails.
			if (!ReadDerInteger(Blob, ref Pos, End, out LR) || !ReadDerInteger(Blob, ref Pos, End, out LS) || Pos != End)
			{
				return false;
			}
			// Whenever either room is short, both sizes are set to the lengths needed and nothing
			// is copied.
			if (RSize < LR.Length || SSize < LS.Length)
			{
				RSize = LR.Length;
				SSize = LS.Length;
				return false;
			}
			Move(LR, 0, R, 0, LR.Length);
			Move(LS, 0, S, 0, LS.Length);
			RSize = LR.Length;
			SSize = LS.Length;
			return true;
		}

		private static byte[] DerLength(int Length)
		{
			// Short form: below 128 the length is its own single byte.
			if (Length < 0x80)
			{
				return new byte[] { (byte)Length };
			}
			int Count = 0;
			// Counts the bytes of Length: 300 (0x012C) needs two.
			for (int L = Length; L > 0; L >>= 8)
			{
				Count++;
			}
			byte[] Result = new byte[Count + 1];
			Result[0] = (byte)(0x80 | Count);
			// Fills from the last byte back, so the result is big-endian: 300 gives 82 01 2C.
			for (int I = Count; I >= 1; I--)
			{
				Result[I] = (byte)Length;
				Length >>= 8;
			}
			return Result;
		}

		private static byte[] DerInteger(byte[] Value)
		{
			// Leading zeros are removed first. A zero byte is added back when the top bit is set,
			// which keeps the INTEGER positive, or when nothing is left, so zero encodes as 02 01
			// 00.
			byte[] V = TrimZeros(Value);
			if (V.Length == 0 || (V[0] & 0x80) != 0)
			{
				V = SBConcatBuffers(new byte[] { 0 }, V);
			}
			return SBConcatBuffers(SBConcatBuffers(new byte[] { 0x02 }, DerLength(V.Length)), V);
		}

		private static bool ReadDerLength(byte[] Blob, ref int Pos, out int Length)
		{
			Length = 0;
			if (Pos >= Blob.Length)
			{
				return false;
			}
			int First = Blob[Pos++];
			if (First < 0x80)
			{
				Length = First;
				return true;
			}
			int Count = First & 0x7F;
			// Long form takes 1 to 3 length bytes, so the length stays below 2^24 and fits an int;
			// a bare 0x80 with no count is refused.
			if (Count == 0 || Count > 3 || Pos + Count > Blob.Length)
			{
				return false;
			}
			for (int I = 0; I < Count; I++)
			{
				Length = (Length << 8) | Blob[Pos++];
			}
			return true;
		}

		private static bool ReadDerInteger(byte[] Blob, ref int Pos, int End, out byte[] Value)
		{
			Value = null;
			int Length;
			// Requires the INTEGER tag and non-empty content that lies entirely before End.
			if (Pos >= End || Blob[Pos++] != 0x02 || !ReadDerLength(Blob, ref Pos, out Length) || Length == 0 || Pos + Length > End)
			{
				return false;
			}
			int Start = Pos;
			// Pos moves past the whole content before trimming, so the next element is read from
			// the right place.
			Pos += Length;
			// Drops leading zero (sign) bytes but keeps one: content 00 80 gives {80}, content 00
			// gives {00}.
			while (Length > 1 && Blob[Start] == 0)
			{
				Start++;
				Length--;
			}
			// The value is a new copy, not a view into Blob.
			Value = CloneBuffer(Blob, Start, Length);
			return true;
		}
	}
}

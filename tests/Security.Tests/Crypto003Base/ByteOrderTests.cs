using SBUtils;
using Xunit;

namespace Security.Tests.Crypto003Base
{
	public class ByteOrderTests
	{
		[Fact]
		public void DWord_BigAndLittleEndian()
		{
			Assert.Equal(new byte[] { 0x12, 0x34, 0x56, 0x78 }, SBUtils.__Global.GetByteArrayFromDWordBE(0x12345678));
			byte[] Buf = new byte[6];
			SBUtils.__Global.GetByteArrayFromDWordLE(0x12345678, Buf, 1);
			Assert.Equal(new byte[] { 0, 0x78, 0x56, 0x34, 0x12, 0 }, Buf);
			Assert.Equal(0x78563412u, SBUtils.__Global.SwapUInt32(0x12345678));
		}

		[Fact]
		public void BigInteger_RoundTripKeepsFullDigits()
		{
			// 0x01 02030405: two 32-bit digits, the low one 0x02030405.
			SBMath.TLInt N = null;
			SBUtils.__Global.PointerToLInt(ref N, new byte[] { 0, 0, 1, 2, 3, 4, 5 });
			Assert.Equal(2, N.Length);
			Assert.Equal(0x02030405u, N.Digits[0]);
			Assert.Equal(1u, N.Digits[1]);
			byte[] Out = new byte[8];
			int Size = Out.Length;
			SBUtils.__Global.LIntToPointer(N, ref Out, ref Size);
			Assert.Equal(8, Size);
			Assert.Equal(new byte[] { 0, 0, 0, 1, 2, 3, 4, 5 }, Out);
		}

		[Fact]
		public void BigInteger_TooSmallRoomReportsNeededSize()
		{
			SBMath.TLInt N = null;
			SBUtils.__Global.PointerToLInt(ref N, new byte[] { 1, 2, 3, 4, 5 });
			byte[] Out = new byte[4];
			int Size = Out.Length;
			SBUtils.__Global.LIntToPointer(N, ref Out, ref Size);
			Assert.Equal(8, Size);
			Assert.Equal(new byte[4], Out);
			Size = 4;
			SBUtils.__Global.LIntToPointerTrunc(N, ref Out, ref Size);
			Assert.Equal(5, Size);
		}

		[Fact]
		public void DSASignature_DerRoundTripAddsSignByte()
		{
			byte[] R = { 0x80, 0x01 };
			byte[] S = { 0x00, 0x7F };
			byte[] Blob = new byte[16];
			int BlobSize = Blob.Length;
			Assert.True(SBUtils.__Global.EncodeDSASignature(R, S, ref Blob, ref BlobSize));
			Assert.Equal(new byte[] { 0x30, 0x08, 0x02, 0x03, 0x00, 0x80, 0x01, 0x02, 0x01, 0x7F }, SBUtils.__Global.CloneBuffer(Blob, 0, BlobSize));
			byte[] R2 = new byte[2], S2 = new byte[2];
			int RSize = 2, SSize = 2;
			Assert.True(SBUtils.__Global.DecodeDSASignature(SBUtils.__Global.CloneBuffer(Blob, 0, BlobSize), ref R2, ref RSize, ref S2, ref SSize));
			Assert.Equal(R, R2);
			Assert.Equal(1, SSize);
			Assert.Equal(0x7F, S2[0]);
		}
	}
}

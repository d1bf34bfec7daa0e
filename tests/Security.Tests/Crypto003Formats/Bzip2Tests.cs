using System.IO;
using System.Text;
using SBBzip2;
using Xunit;

namespace Security.Tests.Crypto003Formats
{
	public class Bzip2Tests
	{
		/// <summary>
		/// 3000 records over only 53 distinct numbers, so the text compresses well.
		/// </summary>
		private static byte[] Sample()
		{
			StringBuilder S = new StringBuilder();
			for (int i = 0; i < 3000; i++)
				S.Append("record ").Append(i % 53).Append(';');
			return Encoding.ASCII.GetBytes(S.ToString());
		}

		/// <summary>
		/// The stream is fed in pieces of PieceSize bytes, so decompression has to carry on across
		/// piece boundaries.
		/// </summary>
		private static byte[] Decompress(byte[] Packed, int PieceSize)
		{
			MemoryStream Out = new MemoryStream();
			TBzip2Context Ctx = default(TBzip2Context);
			SBBzip2.__Global.InitializeDecompression(ref Ctx);
			for (int Pos = 0; Pos < Packed.Length; Pos += PieceSize)
			{
				int N = System.Math.Min(PieceSize, Packed.Length - Pos);
				SBBzip2.__Global.Decompress(ref Ctx, Packed, Pos, (uint)N, (B, S, C, P) => { Out.Write(B, S, C); return true; }, null);
			}
			SBBzip2.__Global.FinalizeDecompression(ref Ctx, null, null);
			return Out.ToArray();
		}

		[Fact]
		public void RoundTrip_DecompressedFromPieces()
		{
			byte[] Data = Sample();
			MemoryStream Packed = new MemoryStream();
			TBzip2Context Ctx = default(TBzip2Context);
			SBBzip2.__Global.InitializeCompression(ref Ctx, 9);
			SBBzip2.__Global.Compress(ref Ctx, Data, 0, (uint)Data.Length, (B, S, C, P) => { Packed.Write(B, S, C); return true; }, null);
			// Finalizing writes what is left of the last block and the stream end; without it the
			// stream is cut short.
			SBBzip2.__Global.FinalizeCompression(ref Ctx, (B, S, C, P) => { Packed.Write(B, S, C); return true; }, null);
			byte[] Stream = Packed.ToArray();
			// "BZh" and the block size digit, then far less than the input.
			Assert.Equal(Encoding.ASCII.GetBytes("BZh9"), Stream[..4]);
			Assert.True(Stream.Length < Data.Length / 10);
			// Pieces of 100 bytes split the stream well inside a block.
			Assert.Equal(Data, Decompress(Stream, 100));
		}

		[Fact]
		public void DataThatIsNotBzip2Fails()
		{
			// The BZh9 magic is right but what follows is not, so some exception must be thrown.
			Assert.ThrowsAny<System.Exception>(() => Decompress(Encoding.ASCII.GetBytes("BZh9 but not really a bzip2 stream at all"), 1000));
		}
	}
}

using System.IO;
using System.Text;
using SBZlib;
using Xunit;

namespace Security.Tests.Crypto003Formats
{
	public class ZlibTests
	{
		private static byte[] Sample()
		{
			StringBuilder S = new StringBuilder();
			for (int i = 0; i < 2000; i++)
				S.Append("line ").Append(i % 37).Append('\n');
			return Encoding.ASCII.GetBytes(S.ToString());
		}

		private static byte[] Compress(byte[] Data)
		{
			TZlibContext Ctx = default(TZlibContext);
			byte[] Out = new byte[Data.Length + 128];
			uint Total = (uint)Out.Length;
			SBZlib.__Global.InitializeCompressionEx(ref Ctx, 9, -13);
			SBZlib.__Global.CompressEx(ref Ctx, Data, (uint)Data.Length, ref Out, ref Total);
			byte[] Tail = new byte[Out.Length - (int)Total];
			uint Remaining = (uint)Tail.Length;
			SBZlib.__Global.FinalizeCompressionEx(ref Ctx, ref Tail, ref Remaining);
			MemoryStream Res = new MemoryStream();
			Res.Write(Out, 0, (int)Total);
			Res.Write(Tail, 0, (int)Remaining);
			return Res.ToArray();
		}

		[Fact]
		public void RoundTrip_InputInTwoPieces()
		{
			byte[] Data = Sample();
			byte[] Packed = Compress(Data);
			Assert.True(Packed.Length < Data.Length / 4);
			// Raw deflate: the stream reads back with the platform's inflater.
			MemoryStream Plain = new MemoryStream();
			new System.IO.Compression.DeflateStream(new MemoryStream(Packed), System.IO.Compression.CompressionMode.Decompress).CopyTo(Plain);
			Assert.Equal(Data, Plain.ToArray());

			// Decompression resumes where the first half of the input ended.
			MemoryStream Out = new MemoryStream();
			TZlibContext Ctx = default(TZlibContext);
			SBZlib.__Global.InitializeDecompressionEx(ref Ctx, true);
			int Half = Packed.Length / 2;
			SBZlib.__Global.DecompressEx(ref Ctx, Packed, (uint)Half, (B, N, P) => { Out.Write(B, 0, N); return true; }, null);
			byte[] Rest = new byte[Packed.Length - Half];
			System.Array.Copy(Packed, Half, Rest, 0, Rest.Length);
			SBZlib.__Global.DecompressEx(ref Ctx, Rest, (uint)Rest.Length, (B, N, P) => { Out.Write(B, 0, N); return true; }, null);
			SBZlib.__Global.FinalizeDecompressionEx(ref Ctx);
			Assert.Equal(Data, Out.ToArray());
		}

		[Fact]
		public void Streams_RoundTripWithProgress()
		{
			byte[] Data = Sample();
			long Last = 0;
			TElZlibCompressingStream Comp = new TElZlibCompressingStream(new MemoryStream(Data), 6, 0);
			Comp.OnProgress += (object Sender, long Total, long Current, ref bool Cancel) => Last = Current;
			MemoryStream Packed = new MemoryStream();
			Comp.CopyTo(Packed);
			Assert.Equal(Data.Length, Last);
			MemoryStream Plain = new MemoryStream();
			new TElZlibDecompressingStream(new MemoryStream(Packed.ToArray())).CopyTo(Plain);
			Assert.Equal(Data, Plain.ToArray());
		}

		[Fact]
		public void CorruptData_Raises()
		{
			TZlibContext Ctx = default(TZlibContext);
			SBZlib.__Global.InitializeDecompressionEx(ref Ctx, true);
			// Block type 3 is reserved in RFC 1951.
			byte[] Bad = new byte[] { 0x07, 0x00, 0x00 };
			Assert.Throws<SBUtils.ESecureBlackboxError>(() => SBZlib.__Global.DecompressEx(ref Ctx, Bad, 3, (B, N, P) => true, null));
		}
	}
}

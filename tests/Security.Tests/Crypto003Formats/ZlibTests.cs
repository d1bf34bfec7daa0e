using System.IO;
using System.Text;
using SBMessages;
using Xunit;

namespace Security.Tests.Crypto003Formats
{
	// Zlib as the CMS compressed-data classes run it; their public calls sit behind the licence
	// check, so the test reaches the steps under it.
	public class ZlibTests
	{
		private class Compressor : TElMessageCompressor
		{
			public Stream Open(Stream Source) => CreateCompressingStream(Source);
		}

		private class Decompressor : TElMessageDecompressor
		{
			public bool Run(byte[] Packed, ref byte[] Out, ref int Size) => DecompressContent(Packed, ref Out, ref Size);
		}

		// The compressing stream's raw deflate (with progress reported) reads back with the
		// platform's inflater and with DecompressContent, which first reports the room it needs.
		[Fact]
		public void CompressedContentRoundTrips()
		{
			StringBuilder S = new StringBuilder();
			for (int i = 0; i < 2000; i++)
				S.Append("line ").Append(i % 37).Append('\n');
			byte[] Data = Encoding.ASCII.GetBytes(S.ToString());
			long Last = 0;
			var Comp = new Compressor { CompressionLevel = 9 };
			Comp.OnProgress += (object Sender, long Total, long Current, ref bool Cancel) => Last = Current;
			MemoryStream Packed = new MemoryStream();
			Comp.Open(new MemoryStream(Data)).CopyTo(Packed);
			Assert.Equal(Data.Length, Last);
			Assert.True(Packed.Length < Data.Length / 4);
			MemoryStream Plain = new MemoryStream();
			new System.IO.Compression.DeflateStream(new MemoryStream(Packed.ToArray()), System.IO.Compression.CompressionMode.Decompress).CopyTo(Plain);
			Assert.Equal(Data, Plain.ToArray());

			var Dec = new Decompressor();
			byte[] Out = new byte[10];
			int Size = Out.Length;
			Assert.False(Dec.Run(Packed.ToArray(), ref Out, ref Size));
			Assert.Equal(Data.Length, Size);
			Out = new byte[Size];
			Assert.True(Dec.Run(Packed.ToArray(), ref Out, ref Size));
			Assert.Equal(Data, Out);

			// Block type 3 is reserved in RFC 1951.
			Assert.Throws<SBUtils.ESecureBlackboxError>(() => Dec.Run(new byte[] { 0x07, 0x00, 0x00 }, ref Out, ref Size));
		}
	}
}

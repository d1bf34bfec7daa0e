using System;
using System.IO;
using System.Text;
using SBTar;
using Xunit;

namespace Security.Tests.Crypto003Formats
{
	public class TarTests
	{
		[Fact]
		public void WrittenArchive_IsListedAndExtracted()
		{
			MemoryStream Tar = new MemoryStream();
			TElTarWriter W = new TElTarWriter(Tar);
			DateTime Date = new DateTime(2020, 5, 17, 10, 30, 0, DateTimeKind.Utc);
			byte[] Big = new byte[1000];
			for (int i = 0; i < Big.Length; i++)
				Big[i] = (byte)i;
			W.AddFile(new MemoryStream(Encoding.ASCII.GetBytes("hello")), "a.txt", Date, 420);
			W.AddFile(new MemoryStream(Big), "dir/b.bin", Date, 420);
			W.Flush();
			// Header blocks and data are padded to 512 bytes; two zero blocks end the archive.
			Assert.Equal(512 + 512 + 512 + 1024 + 1024, Tar.Length);

			Tar.Position = 0;
			TElTarReader R = new TElTarReader(Tar);
			Assert.Equal(2, R.FilesCount);
			Assert.Equal("a.txt", R[0].Name);
			Assert.Equal(5, R[0].Size);
			Assert.Equal("dir/b.bin", R[1].Name);
			Assert.Equal(1000, R[1].Size);
			Assert.Equal((byte)'0', R[1].Link);
			MemoryStream Out = new MemoryStream();
			Assert.True(R.ExtractToStream(1, Out));
			Assert.Equal(Big, Out.ToArray());
		}
	}
}

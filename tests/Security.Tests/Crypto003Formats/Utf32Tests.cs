using SBChSConv;
using Xunit;

namespace Security.Tests.Crypto003Formats
{
	public class Utf32Tests
	{
		[Fact]
		public void Utf32ToUnicodeAndBack()
		{
			// 'A', Cyrillic 'Ж' (U+0416) and G clef U+1D11E, little-endian 32-bit units.
			byte[] Utf32 = { 0x41, 0, 0, 0, 0x16, 0x04, 0, 0, 0x1E, 0xD1, 0x01, 0 };
			string Dest;
			new TPlConverter(new TPlUTF32(), new TPlUTF16()).ConvertToUnicode(Utf32, out Dest, 0);
			Assert.Equal("A\u0416\U0001D11E", Dest);
			byte[] Back;
			new TPlConverter(new TPlUTF16(), new TPlUTF32()).ConvertFromUnicode(Dest, out Back, 0);
			Assert.Equal(Utf32, Back);
		}
	}
}

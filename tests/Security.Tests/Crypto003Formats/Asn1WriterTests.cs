using Xunit;

namespace Security.Tests.Crypto003Formats
{
	public class Asn1WriterTests
	{
		// A body over 65535 bytes gets a three-byte definite length (83 01 11 70 for 70000), not
		// its low 16 bits.
		[Fact]
		public void LongOctetStringHasFullLength()
		{
			byte[] Der = SBASN1.__Global.WriteOctetString(new byte[70000]);
			Assert.Equal(new byte[] { 0x04, 0x83, 0x01, 0x11, 0x70 }, Der[..5]);
			Assert.Equal(5 + 70000, Der.Length);
		}
	}
}

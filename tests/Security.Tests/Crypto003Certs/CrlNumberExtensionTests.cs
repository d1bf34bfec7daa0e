using Xunit;

namespace Security.Tests.Crypto003Certs
{
	public class CrlNumberExtensionTests
	{
		// A positive delta CRL number whose top bit is set keeps a 00 pad, so DER reads it as 200
		// and not as -56.
		[Fact]
		public void DeltaCrlNumberStaysPositive()
		{
			var Ext = new SBCRL.TElDeltaCRLIndicatorCRLExtension();
			Ext.Number = 200;
			Assert.Equal(new byte[] { 0x00, 0xC8 }, Ext.BinaryNumber);
			Assert.Equal(200, Ext.Number);
		}
	}
}

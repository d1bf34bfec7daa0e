using Xunit;

namespace Security.Tests.Crypto003Formats
{
	public class PunycodeTests
	{
		private class Socket : SBSocket.TElSocket
		{
			public string Stored => FRemoteAddress;
		}

		// TElSocket keeps the host it is given in ASCII (Punycode) form for connecting and
		// gives it back in Unicode; plain ASCII names and labels that are not Punycode stay.
		[Theory]
		[InlineData("www.münchen.de", "www.xn--mnchen-3ya.de")]
		[InlineData("example.com", "example.com")]
		[InlineData("xn--!!.com", "xn--!!.com")]
		public void HostNameKeptAsAsciiAndGivenBack(string Host, string Ascii)
		{
			var S = new Socket();
			S.Address = Host;
			Assert.Equal(Ascii, S.Stored);
			Assert.Equal(Host, S.Address);
		}
	}
}

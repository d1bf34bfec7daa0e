using Xunit;

namespace Security.Tests.Crypto003Formats
{
	public class PunycodeTests
	{
		[Fact]
		public void HostNames_ToAsciiAndBack()
		{
			Assert.Equal("www.xn--mnchen-3ya.de", SBPunycode.__Global.ToASCII("www.münchen.de"));
			Assert.Equal("www.münchen.de", SBPunycode.__Global.ToUnicode("www.xn--mnchen-3ya.de"));
			// Plain ASCII names and labels that are not Punycode stay as they are.
			Assert.Equal("example.com", SBPunycode.__Global.ToASCII("example.com"));
			Assert.Equal("xn--!!.com", SBPunycode.__Global.ToUnicode("xn--!!.com"));
		}

		[Fact]
		public void Rfc3492SampleStrings()
		{
			// RFC 3492 7.1 (L) Japanese "3<nen>B<gumi><kinpachi><sensei>" and (B) Chinese.
			Assert.Equal("3B-ww4c5e180e575a65lsy2b", SBPunycode.__Global.Encode("3年B組金八先生"));
			Assert.Equal("ihqwcrb4cv8a8dqg056pqjye", SBPunycode.__Global.Encode("他们为什么不说中文"));
			Assert.Equal("他们为什么不说中文", SBPunycode.__Global.Decode("ihqwcrb4cv8a8dqg056pqjye"));
		}
	}
}

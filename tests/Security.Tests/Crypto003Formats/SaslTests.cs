using System.Text;
using SBSASL;
using Xunit;

namespace Security.Tests.Crypto003Formats
{
	public class SaslTests
	{
		[Fact]
		public void CramMd5_Rfc2195Example()
		{
			TElSASLCRAMMD5Client Client = new TElSASLCRAMMD5Client();
			Client.UserName = "tim";
			Client.Password = "tanstaaftanstaaf";
			byte[] Response;
			Client.ProcessChallenge(new byte[0], out Response);
			Assert.Empty(Response);
			Client.ProcessChallenge(Encoding.ASCII.GetBytes("<1896.697170952@postoffice.reston.mci.net>"), out Response);
			Assert.Equal("tim b913a602c7eda7a495b4e6e7334d3890", Encoding.ASCII.GetString(Response));
		}

		[Fact]
		public void CramMd5_EmptyServerChallengeFails()
		{
			TElSASLCRAMMD5Client Client = new TElSASLCRAMMD5Client();
			byte[] Response;
			Client.ProcessChallenge(null, out Response);
			Assert.Throws<EElSASLError>(() => Client.ProcessChallenge(new byte[0], out Response));
		}
	}
}

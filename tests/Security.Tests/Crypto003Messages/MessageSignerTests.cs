using Xunit;

namespace Security.Tests.Crypto003Messages
{
	public class MessageSignerTests
	{
		[Fact]
		public void SigningIsRefusedByTheLicenceCheck()
		{
			var signer = new SBMessages.TElMessageSigner();
			byte[] output = null;
			int size = 0;
			Assert.Throws<SBUtils.EElLicenseError>(() => signer.Sign(new byte[] { 1, 2, 3 }, ref output, ref size, false));
		}
	}
}

using SBUtils;
using Xunit;

namespace Security.Tests.Crypto003Base
{
	public class LicenceTests
	{
		[Theory]
		[InlineData("YOUR_SECUREBLACKBOX_LICENSE_KEY")]
		[InlineData("")]
		public void SetLicenseKey_RefusesAnyKey(string Key)
		{
			Assert.Throws<EElLicenseError>(() => SBUtils.__Global.SetLicenseKey(Key));
		}

		[Fact]
		public void CheckLicenseKey_AlwaysRaises()
		{
			Assert.Throws<EElLicenseError>(() => SBUtils.__Global.CheckLicenseKey());
		}
	}
}

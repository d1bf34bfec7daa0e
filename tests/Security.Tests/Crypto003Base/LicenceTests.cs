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
		public void LicenseManager_RefusedKeyIsNotKept()
		{
			SBLicenseManager.TElSBLicenseManager Manager = new SBLicenseManager.TElSBLicenseManager();
			Assert.Throws<EElLicenseError>(() => Manager.LicenseKey = "SOME-KEY");
			Assert.Equal("", Manager.LicenseKey);
		}

		[Fact]
		public void CheckLicenseKey_AlwaysRaises()
		{
			Assert.Throws<EElLicenseError>(() => SBUtils.__Global.CheckLicenseKey());
		}
	}
}

/*
 * Checks that licence keys are refused: the global setter throws a licence error, and a manager
 * whose key was refused still reports an empty LicenseKey.
 */
using SBUtils;
using Xunit;

namespace Security.Tests.Crypto003Base
{
	public class LicenceTests
	{
		[Fact]
		public void SetLicenseKey_RefusesAnyKey()
		{
			Assert.Throws<EElLicenseError>(() => SBUtils.__Global.SetLicenseKey("YOUR_SECUREBLACKBOX_LICENSE_KEY"));
		}

		[Fact]
		public void LicenseManager_RefusedKeyIsNotKept()
		{
			SBLicenseManager.TElSBLicenseManager Manager = new SBLicenseManager.TElSBLicenseManager();
			Assert.Throws<EElLicenseError>(() => Manager.LicenseKey = "SOME-KEY");
			Assert.Equal("", Manager.LicenseKey);
		}
	}
}

using Cynotor.Ng.Misc;
using Xunit;

namespace Security.Tests.Framework002
{
    public class NumberPlanTests
    {
        // Namibia's country code is 264 both ways: numbers starting with it map to Namibia, and
        // Namibia gives it as its code (261 is Madagascar).
        [Fact]
        public void NamibiaHasCountryCode264()
        {
            NumberPlan.ECountry country;
            Assert.True(NumberPlan.PhoneNumber2Country("26461234567", out country));
            Assert.Equal(NumberPlan.ECountry.cNamibia, country);
            string idp = null, ndp = null, cc = null;
            NumberPlan.GetIDP_NDP_CC(NumberPlan.ECountry.cNamibia, ref idp, ref ndp, ref cc);
            Assert.Equal("264", cc);
        }

        // In a country with CC and NDP a number given as CC, NDP and number loses the NDP; one
        // without the CC in front stays as it is.
        [Theory]
        [InlineData("49030123", "4930123")]
        [InlineData("030123", "030123")]
        public void CleanNationalDialingPrefixDropsTheNdpAfterTheCc(string number, string cleaned)
        {
            NumberPlan.CleanNationalDialingPrefix(ref number, NumberPlan.ECountry.cGermany);
            Assert.Equal(cleaned, number);
        }
    }
}

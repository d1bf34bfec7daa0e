using System;
using SBUtils;
using Xunit;

namespace Security.Tests.Crypto003Base
{
	public class TimeConversionTests
	{
		[Theory]
		[InlineData("491231235959Z", 2049, 12, 31, 23, 59, 59)]
		[InlineData("500101000000Z", 1950, 1, 1, 0, 0, 0)]
		[InlineData("9912312300-0130", 2000, 1, 1, 0, 30, 0)]
		public void UTCTime_CenturyWindowAndOffset(string Text, int Y, int Mo, int D, int H, int Mi, int S)
		{
			Assert.Equal(new DateTime(Y, Mo, D, H, Mi, S), SBUtils.__Global.UTCTimeToDateTime(Text, false));
		}

		[Theory]
		[InlineData("20500101000000Z", 2050, 1, 1, 0, 0, 0, 0)]
		[InlineData("20240229123456.5Z", 2024, 2, 29, 12, 34, 56, 500)]
		[InlineData("20240101010000+0200", 2023, 12, 31, 23, 0, 0, 0)]
		public void GeneralizedTime_FractionAndOffset(string Text, int Y, int Mo, int D, int H, int Mi, int S, int Ms)
		{
			Assert.Equal(new DateTime(Y, Mo, D, H, Mi, S, Ms), SBUtils.__Global.GeneralizedTimeToDateTime(Text));
		}

		[Theory]
		[InlineData("2024022912345")]
		[InlineData("20241301000000Z")]
		[InlineData("20240101000000Q")]
		public void GeneralizedTime_MalformedRaises(string Text)
		{
			Assert.Throws<EConvertError>(() => SBUtils.__Global.GeneralizedTimeToDateTime(Text));
		}

		[Fact]
		public void UTCTime_WithoutZoneRaises()
		{
			Assert.Throws<EConvertError>(() => SBUtils.__Global.UTCTimeToDateTime("240101000000", false));
		}

		[Fact]
		public void DateTime_WrittenAsUTCAndGeneralizedTime()
		{
			DateTime T = new DateTime(2049, 12, 31, 23, 59, 58);
			Assert.Equal("491231235958Z", SBUtils.__Global.DateTimeToUTCTime(T, false));
			Assert.Equal("20491231235958Z", SBUtils.__Global.DateTimeToGeneralizedTime(T));
		}

		[Fact]
		public void OADateZero_IsTheEmptyDate()
		{
			Assert.True(SBUtils.__Global.IsEmptyDateTime(SBUtils.__Global.DateTimeFromOADate(0)));
			Assert.False(SBUtils.__Global.IsEmptyDateTime(new DateTime(2000, 1, 1)));
		}
	}
}

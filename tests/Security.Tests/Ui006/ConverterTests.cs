/*
 * Tests for the value converters: call start time relative to today, call duration text, the
 * empty-list label, and the boolean visibility and negation converters in both the Code and Common
 * namespaces.
 */
using System;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Data;
using Xunit;

namespace Security.Tests.Ui006
{
    public class ConverterTests
    {
        /// <summary>
        /// Calls Convert with a string target type, no parameter and an empty language string.
        /// </summary>
        private static object Convert(IValueConverter converter, object value)
        {
            return converter.Convert(value, typeof(string), null, "");
        }

        [Fact]
        public void CallStartShowsTodayYesterdayWeekdayOrDate()
        {
            IValueConverter c = new WinRTBase.Code.CallStartConverter();
            // Fixing the time at 09:05 today makes every expected string known in advance.
            DateTime today = DateTime.Now.Date.AddHours(9).AddMinutes(5);

            Assert.Equal("Today 09:05", Convert(c, today));
            Assert.Equal("Yesterday 09:05", Convert(c, today.AddDays(-1)));
            // Three days back shows the short weekday name; seven days back falls to the full
            // yyyy-MM-dd date with no time.
            Assert.Equal(today.AddDays(-3).ToString("ddd") + " 09:05", Convert(c, today.AddDays(-3)));
            Assert.Equal(today.AddDays(-7).ToString("yyyy-MM-dd"), Convert(c, today.AddDays(-7)));
            Assert.Equal("", Convert(c, null));
        }

        [Fact]
        public void DurationSplitsSecondsMinutesHours()
        {
            IValueConverter c = new WinRTBase.Code.DurationConverter();

            Assert.Equal("Duration: 59 sec.", Convert(c, 59u));
            // 754 seconds is 12 × 60 + 34, giving minutes and seconds; hours appear only from 3600
            // up.
            Assert.Equal("Duration: 12 min. 34 sec.", Convert(c, 754u));
            // 3725 = 3600 + 2 × 60 + 5.
            Assert.Equal("Duration: 1 hrs. 2 min. 5 sec.", Convert(c, 3725u));
            Assert.Equal("", Convert(c, null));
        }

        [Fact]
        public void EmptyLabelShowsOnlyForNoItems()
        {
            IValueConverter c = new WinRTBase.Code.ItemCountToEmptyLabelVisibilityConverter();

            // Only a count of zero shows the label; any other value, even the string "3", hides
            // it.
            Assert.Equal(Visibility.Visible, Convert(c, 0));
            Assert.Equal(Visibility.Collapsed, Convert(c, 3));
            Assert.Equal(Visibility.Collapsed, Convert(c, "3"));
        }

        [Fact]
        public void BooleanVisibilityConvertersAndNegation()
        {
            Assert.Equal(Visibility.Visible, Convert(new WinRTBase.Code.BooleanToVisibilityConverter(), true));
            // A null value counts as false and collapses.
            Assert.Equal(Visibility.Collapsed, Convert(new WinRTBase.Code.BooleanToVisibilityConverter(), null));
            Assert.Equal(Visibility.Collapsed, Convert(new WinRTBase.Code.InverseBooleanToVisibilityConverter(), true));
            Assert.Equal(Visibility.Visible, Convert(new WinRTBase.Code.InverseBooleanToVisibilityConverter(), false));

            IValueConverter common = new WinRTBase.Common.BooleanToVisibilityConverter();
            // A string "true" is not taken as a boolean, so this converter collapses.
            Assert.Equal(Visibility.Collapsed, Convert(common, "true"));
            Assert.Equal(true, common.ConvertBack(Visibility.Visible, typeof(bool), null, ""));
            Assert.Equal(false, common.ConvertBack(Visibility.Collapsed, typeof(bool), null, ""));

            IValueConverter negation = new WinRTBase.Common.BooleanNegationConverter();
            Assert.Equal(false, Convert(negation, true));
            // Negating null gives true, as null is treated like false.
            Assert.Equal(true, Convert(negation, null));
        }
    }
}

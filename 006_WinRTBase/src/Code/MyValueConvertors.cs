/*
 * Provides one-way XAML value converters for the history views: a call start time to a relative
 * label, a duration in seconds to hours, minutes and seconds, and counts or booleans to
 * Visibility. Each ConvertBack returns null, so these converters suit only one-way bindings.
 */
using System;
using System.Collections.Generic;
using System.Text;

using Windows.Data.Xml.Dom;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Media;

namespace WinRTBase.Code
{
    public class CallStartConverter : IValueConverter
    {
        object IValueConverter.Convert(object value, Type targetType, object parameter, string language)
        {
            if (value != null)
            {
                // The bound value must be a boxed DateTime, or the cast throws.
                DateTime start = (DateTime)value;
                DateTime now = DateTime.Now;
                // Counts calendar days between the two dates, ignoring time of day. A call at
                // 23:50 yesterday seen at 00:10 today gives 1 and shows "Yesterday 23:50".
                double daysBetween = (now.Date - start.Date).TotalDays;

                if (daysBetween == 0)
                {
                    return string.Format("Today {0}", start.ToString("HH:mm"));
                }
                else if (daysBetween == 1)
                {
                    return string.Format("Yesterday {0}", start.ToString("HH:mm"));
                }
                else if (daysBetween < 7)
                {
                    // Two to six days back shows the abbreviated weekday and the time. A start
                    // later than today gives a negative count and also lands here.
                    return string.Format("{0} {1}", start.ToString("ddd"), start.ToString("HH:mm"));
                }
                else
                {
                    // Seven days or more shows only the date.
                    return start.ToString("yyyy-MM-dd");
                }
            }
            return "";
        }

        object IValueConverter.ConvertBack(object value, Type targetType, object parameter, string language)
        {
            return null;
        }
    }

    public class DurationConverter : IValueConverter
    {
        object IValueConverter.Convert(object value, Type targetType, object parameter, string language)
        {
            if (value != null)
			{
				// The bound value must be a boxed uint; any other numeric type fails this unboxing
				// cast.
				uint duration = (uint)value;

				if (duration < 60)
				{
					return string.Format("Duration: {0} sec.", duration);
				}
				else if (duration < 3600)
				{
					return string.Format("Duration: {0} min. {1} sec.", (duration / 60) % 60, (duration % 60));
				}
				else
				{
					// Example: 3725 seconds gives 3725/3600 = 1 hour, (3725/60)%60 = 2 minutes and
					// 3725%60 = 5 seconds.
					return string.Format("Duration: {0} hrs. {1} min. {2} sec.", (duration / 3600), (duration / 60) % 60, (duration % 60));
				}
			}
            return "";
        }

        object IValueConverter.ConvertBack(object value, Type targetType, object parameter, string language)
        {
            return null;
        }


    }

    public class ItemCountToEmptyLabelVisibilityConverter : IValueConverter
    {
        public Object Convert(Object value, Type targetType, Object parameter, string language)
        {
            System.Nullable<int> item_count = value as System.Nullable<int>;
            if (item_count.HasValue)
            {
                System.Nullable<int> n_items = item_count;
                // Shows the empty label only for a count of zero or less: 0 gives Visible and 3
                // gives Collapsed. A null or non-int value falls through to Collapsed below.
                return (n_items.GetValueOrDefault() > 0 && n_items.HasValue) ? Visibility.Collapsed : Visibility.Visible;
            }

            return Visibility.Collapsed;
        }

        object IValueConverter.ConvertBack(object value, Type targetType, object parameter, string language)
        {
            return null;
        }
    }

    public class BooleanToVisibilityConverter : IValueConverter
    {

        public object Convert(object value, Type targetType, object parameter, string val)
        {
            // Null counts as false, so it collapses the element.
            if (value != null && (bool)value)
            {
                return Visibility.Visible;
            }
            return Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, string val)
        {
            return null;
        }
    }

    public class InverseBooleanToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, string val)
        {
            // Mirror of BooleanToVisibilityConverter: null or false shows the element.
            if (value != null && (bool)value)
            {
                return Visibility.Collapsed;
            }
            return Visibility.Visible;
        }

        public object ConvertBack(object value, Type targetType, object parameter, string val)
        {
            return null;
        }


    }




}

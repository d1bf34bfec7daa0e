/*
 * Two XAML value converters for booleans; in both, a null or non-bool input counts as false.
 */
using System;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Data;

namespace WinRTBase.Common
{
    public sealed class BooleanToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, string language)
        {
            return ((value is bool) && ((bool)value)) ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, string language)
        {
            // Any Visibility other than Visible, or an input that is not a Visibility, converts
            // back to false.
            return (value is Visibility) && ((Visibility)value == Visibility.Visible);
        }
    }

    public sealed class BooleanNegationConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, string language)
        {
            // Negation is its own inverse, so ConvertBack uses the same expression; a null input
            // becomes true.
            return !((value is bool) && ((bool)value));
        }

        public object ConvertBack(object value, Type targetType, object parameter, string language)
        {
            return !((value is bool) && ((bool)value));
        }
    }
}

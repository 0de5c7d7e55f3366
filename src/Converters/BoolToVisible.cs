/*
 * Turns a bool into a Visibility for bindings: only a boxed true gives Visible, and false, null or
 * any non-bool gives Collapsed.
 */
using System;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Data;

namespace ThunderboltControlApp.Converters
{
    /// <summary>
    /// true shows the element, false collapses it.
    /// </summary>
    public sealed class BoolToVisible : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, string language)
        {
            return value is bool b && b ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, string language)
        {
            // Going back, only Visible gives true.
            return value is Visibility v && v == Visibility.Visible;
        }
    }
}

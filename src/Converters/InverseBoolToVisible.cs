/*
 * Turns a bool into the opposite Visibility: only a boxed true collapses the element, and false,
 * null or any non-bool shows it.
 */
using System;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Data;

namespace ThunderboltControlApp.Converters
{
    /// <summary>
    /// false shows the element, true collapses it.
    /// </summary>
    public sealed class InverseBoolToVisible : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, string language)
        {
            return value is bool b && b ? Visibility.Collapsed : Visibility.Visible;
        }

        public object ConvertBack(object value, Type targetType, object parameter, string language)
        {
            // Going back, only Collapsed gives true.
            return value is Visibility v && v == Visibility.Collapsed;
        }
    }
}

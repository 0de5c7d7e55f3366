/*
 * Swaps Visibility values: only Visible turns into Collapsed, and Collapsed, null or any other
 * value turns into Visible.
 */
using System;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Data;

namespace ThunderboltControlApp.Converters
{
    /// <summary>
    /// Visible becomes Collapsed and the other way round.
    /// </summary>
    public sealed class InvertVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, string language)
        {
            return value is Visibility v && v == Visibility.Visible ? Visibility.Collapsed : Visibility.Visible;
        }

        public object ConvertBack(object value, Type targetType, object parameter, string language)
        {
            // Swapping back is the same mapping, so ConvertBack calls Convert.
            return Convert(value, targetType, parameter, language);
        }
    }
}

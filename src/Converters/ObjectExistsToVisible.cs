/*
 * Shows an element whenever its bound value is not null, and collapses it on null. Only one-way
 * bindings work, because ConvertBack throws.
 */
using System;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Data;

namespace ThunderboltControlApp.Converters
{
    /// <summary>
    /// Shows the element when the value is not null.
    /// </summary>
    public sealed class ObjectExistsToVisible : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, string language)
        {
            return value != null ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, string language)
        {
            throw new NotImplementedException();
        }
    }
}

/*
 * Decides visibility from a collection's count: a non-generic ICollection with at least one item
 * is Visible. Null, an empty collection, or a value that is not an ICollection gives Collapsed.
 */
using System;
using System.Collections;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Data;

namespace ThunderboltControlApp.Converters
{
    /// <summary>
    /// Shows the element when the collection has items.
    /// </summary>
    public sealed class CollectionNotEmptyToVisible : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, string language)
        {
            return value is ICollection c && c.Count > 0 ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, string language)
        {
            // Throws, so this converter works only in one-way bindings.
            throw new NotImplementedException();
        }
    }
}

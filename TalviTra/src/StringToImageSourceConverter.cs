/*
 * Turns a non-empty string into a BitmapImage loaded from a relative URI for use in bindings, and
 * returns null for any other value; converting back is not supported and always throws
 * NotSupportedException.
 */
using System;
using System.Windows.Data;
using System.Windows.Media.Imaging;
using System.Windows;

namespace TalviTra
{
    class StringToImageSourceConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is string && ((string)value).Length > 0) {
                return new BitmapImage(new Uri((string)value, UriKind.Relative));
            } else {
                return null;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}

/*
 * Binding converter that shows any bound value as upper-case text; converting back is not
 * supported.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Dinghy.Converters
{
    class UppercaseConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null value, before the source has loaded, stays null.
            return value?.ToString().ToUpper();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Throwing here limits the converter to one-way bindings.
            throw new NotSupportedException();
        }
    }
}

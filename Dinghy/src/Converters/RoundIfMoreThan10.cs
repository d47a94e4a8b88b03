/*
 * Binding converter that shortens double values for display: values above 10 round to whole
 * numbers, and the rest round to two decimals.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Dinghy.Converters
{
    public class RoundIfMoreThan10 : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null) return value;
            // Only a boxed double is rounded, so 12.6 becomes 13 and 9.876 becomes 9.88. Null,
            // ints, decimals and strings pass through unchanged.
            if (value.GetType() != typeof(double)) return value;
            //round this!
            var val = (double)value;

            return (val > 10) ? Math.Round(val, 0) : Math.Round(val, 2);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Unboxes a double. A value of any other type throws an InvalidCastException.
            return ((double)value);
        }
    }
}

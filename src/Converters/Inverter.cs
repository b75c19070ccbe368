/*
 * Negates a bound boolean for one-way bindings; a null or non-bool value makes the cast throw, and
 * ConvertBack is not supported.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace IPatient.Converters
{
    public class Inverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !((bool)value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}

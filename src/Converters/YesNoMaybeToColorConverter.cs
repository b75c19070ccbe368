/*
 * Maps a bound boolean to one of two fixed hex colors, the first for true and the second for
 * false. The value must be a non-null bool, or the cast throws, and ConvertBack is not supported.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace IPatient.Converters
{
    public class YesNoMaybeToColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if ((bool)value == true)
            {
                return Color.FromHex("accc5a");
            }
            else
            {
                return Color.FromHex("f59b42");
            }
            
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}

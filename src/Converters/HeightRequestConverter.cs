/*
 * Converts a bound collection into a height for a Xamarin.Forms view, picking the formula by the
 * converter parameter: "cart" and "testrequest" give 50 per item, "checkout" gives 25 per group
 * plus 80. Each mode has its own fallback when the value is empty or of another type. Only one-way
 * binding is supported, since ConvertBack throws.
 */
using IPatient.Helpers;
using IPatient.Models;
using IPatient.Models.Tests;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Xamarin.Forms;

namespace IPatient.Converters
{
    public class HeightRequestConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The binding must supply a ConverterParameter, because a null parameter makes this
            // ToString call throw.
            if (parameter.ToString() == "cart")
            {
                if (value is List<Cart>)
                {
                    var carts = value as List<Cart>;
                    if(carts != null && carts.Any())
                    {
                        // Three carts give 50 * 3 = 150.
                        return 50 * carts.Count;
                    }
                }
                // An empty list, null, or a value that is not a List<Cart> still reserves 100,
                // unlike the other modes, which collapse to 0.
                return 100;
            }
            else if (parameter.ToString() == "testrequest")
            {
                if (value is List<Test>)
                {
                    var tests = value as List<Test>;
                    if (tests != null && tests.Any())
                    {
                        return 50 * tests.Count;
                    }
                }
                return 0;
            }
            else if (parameter.ToString() == "checkout")
            {
                if (value is IEnumerable<CheckoutGrouping>)
                {
                    IEnumerable<CheckoutGrouping> groups = value as IEnumerable<CheckoutGrouping>;
                    if (groups != null && groups.Any())
                    {
                        // Any IEnumerable is accepted here, so Count() enumerates it; four groups
                        // give 25 * 4 + 80 = 180.
                        return 25 * groups.Count() + 80;
                    }
                }
                return 0;
            }
            // Any other parameter text falls back to 100.
            return 100;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}

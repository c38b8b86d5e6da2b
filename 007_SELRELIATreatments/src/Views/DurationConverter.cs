/*
 * Turns an int into true when it lies within 5 of the number in the parameter, bounds included,
 * and turns true back into that parameter and false into null.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace SELRELIA.Treatments.Views
{
    public class DurationConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var updatedValue = (int)value;
            // An unparsable parameter leaves baseValue at 0, giving the range -5 to 5. For
            // example, parameter "30" gives true for 25 through 35.
            int.TryParse((string)parameter, out var baseValue);

            return (
                    updatedValue >= baseValue - 5 && updatedValue <= baseValue + 5);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if ((bool)value)
                return parameter;
            else
                return null;
        }
    }
}

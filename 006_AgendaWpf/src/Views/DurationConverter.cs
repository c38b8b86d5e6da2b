/*
 * Checks whether an integer duration lies within five units of the number given as the converter
 * parameter, and turns true back into that parameter.
 */
using System;
using System.Windows.Data;

namespace AgendaWpf.Views
{
    public class DurationConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter,
           System.Globalization.CultureInfo culture)
        {
            // The value must be a boxed int; anything else throws on the cast.
            int duration = (int)value;
            int parameterValue = 0;
            // A missing or unparsable parameter leaves 0, giving the range -5 to 5; with "30", any
            // duration from 25 to 35 gives true.
            int.TryParse((string)parameter, out parameterValue);
            return duration >= (parameterValue - 5) && duration <= (parameterValue + 5);
        }

        public object ConvertBack(object value, Type targetType, object parameter,
          System.Globalization.CultureInfo culture)
        {
            if ((bool)value == false)
            {
                return null;
            }
            else
            {
                return parameter;
            }
        }
    }
}

/*
 * Binds an integer option to a radio-button style boolean. Convert reports whether the bound int
 * equals the option number passed as the string parameter. ConvertBack returns that parameter when
 * checked, or the other LicenseType value when unchecked.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace SELRELIA.Treatments.Views
{
    public class TarifTypeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value != null)
            {
                // The cast throws unless the bound value is a boxed int.
                int stringIntValue = (int)value;

                int parsedOptionValue = 0;
                // A null or unparsable parameter leaves the option at 0.
                int.TryParse((string)parameter, out parsedOptionValue);
                return stringIntValue == parsedOptionValue;
            }
            else
            {
                return false;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            int parsedOptionValue = 0;
            int.TryParse((string)parameter, out parsedOptionValue);

            if ((bool)value == false)
            {
                return ReturnOppositeValue(parsedOptionValue);
            }
            else
            {
                // Returns the parameter string itself, not the parsed number.
                return parameter;
            }
        }

        public int ReturnOppositeValue(int selectedOption)
        {
            // Option 1 maps to HT and every other option, including 0, maps to VT.
            if (selectedOption == 1)
            {
                return (int)PelleZo.ApiResponse.LicenseType.HT;
            }
            else
            {
                return (int)PelleZo.ApiResponse.LicenseType.VT;
            }
        }
    }
}

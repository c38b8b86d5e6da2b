/*
 * Treats a DateTime as set when it differs from default(DateTime), the year-1 minimum, and turns
 * true back into today's date.
 */
using System;
using System.Windows.Data;

namespace AgendaWpf.Views
{
    public class DateToBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter,
           System.Globalization.CultureInfo culture)
        {
            if (value is DateTime)
            {
                var dateValue = (DateTime)value;
                return dateValue != default(DateTime);
            }
            else
            {
                // Values that are not DateTime, including null, give false.
                return false;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter,
          System.Globalization.CultureInfo culture)
        {
            if (value is bool && (bool)value == true)
            {
                return DateTime.Today;
            }
            else
            {
                // False or non-boolean input yields null, so the target gets no date.
                return null;
            }
        }
    }
}

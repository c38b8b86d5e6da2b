/*
 * Negates a bool for binding: true becomes false, while false, null and any non-bool value become
 * true.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace SELRELIA.CommonViews.Views
{
    public class BoolToEnabledConverter : IValueConverter
    {
        public object Convert(
            object value,
            Type targetType,
            object parameter,
            System.Globalization.CultureInfo culture)
        {
            bool in1 = false;
            int num = value is bool ? 1 : 0;

            if (num != 0)
                in1 = (bool)value;

            // For true, num is 1 and in1 is true, so 1 & 1 is 1 and the result is false. For a
            // string, num is 0, so the result is true.
            return (num & (in1 ? 1 : 0)) == 0;
        }

        public object ConvertBack(
            object value,
            Type targetType,
            object parameter,
            System.Globalization.CultureInfo culture)
        {
            // Only one-way bindings are supported.
            throw new NotImplementedException();
        }
    }
}

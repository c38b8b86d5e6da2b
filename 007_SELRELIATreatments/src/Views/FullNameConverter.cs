/*
 * Joins the first two bound values with a space, so "Anna" and "Berg" give "Anna Berg". It works
 * one way only, since ConvertBack throws.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace SELRELIA.Treatments.Views
{
    public class FullNameConverter : IMultiValueConverter
    {
        public object Convert(object[] value, Type targetType, object parameter, CultureInfo culture)
        {
            string fullName = String.Empty;

            // A binding with no value yet yields UnsetValue, and an empty string is shown instead.
            if (value.Any(x => x == DependencyProperty.UnsetValue))
                return "";
            return System.Convert.ToString(value[0]) + " " +  (System.Convert.ToString(value[1]));
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}

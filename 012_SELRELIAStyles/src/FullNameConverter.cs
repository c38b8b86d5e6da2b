/*
 * Joins the first two bound values with a space for display, giving an empty string while any
 * binding is still unset.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace SELRELIA.Styles;

public class FullNameConverter : IMultiValueConverter
{
    public object Convert(object[] value, Type targetType, object parameter, CultureInfo culture)
    {
        if (value.Any(x => x == DependencyProperty.UnsetValue))
            return "";

        // A null part contributes nothing, so ("X", null) yields "X " with the space kept.
        return string.Concat(value[0]?.ToString()," ",value[1]?.ToString());

    }
    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}

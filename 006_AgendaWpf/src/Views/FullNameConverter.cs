/*
 * Builds one display string from a multi-binding by appending each non-null value followed by a
 * space, so the result keeps a trailing space, e.g. "Ana", null, "Lee" gives "Ana Lee ". Values
 * that parse as dates are shown in short date form, and conversion runs one way only.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace AgendaWpf.Views;

public class FullNameConverter : IMultiValueConverter
{
    public object Convert(object[]? value, Type targetType, object? parameter, CultureInfo culture)
    {
        var str = string.Empty;

        // If any source is still unset, an empty string is shown instead of a partial string.
        if (value!.Any(x => x == DependencyProperty.UnsetValue))
        {
            return "";
        }

        foreach (var valueInValues in value!)
        {
            if (valueInValues != null)
            {
                if (DateTime.TryParse(valueInValues.ToString(), out var dateTime))
                {
                    str += dateTime.ToShortDateString() + " ";
                }
                else
                {
                    str += valueInValues + " ";
                }
            }
        }

        return str;
    }

    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}

/*
 * Checks whether a bound total of seconds is within five of the preset given as parameter, e.g.
 * "60" matches 55 to 65; converting back yields that preset on true.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace SELRELIA.Styles;

public class DurationConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        int totalSeconds = (int)value;
        int.TryParse((string)parameter, out var seconds);

        return totalSeconds >= seconds-5 && totalSeconds <= seconds+5;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return (bool)value ? parameter : null;
    }
}

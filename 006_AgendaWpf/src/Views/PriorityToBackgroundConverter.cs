/*
 * Chooses a background brush for a priority level: levels 1, 2 and 3 each get a fixed hex colour,
 * and any other value gets WhiteSmoke.
 */
using System;
using System.Globalization;
using System.Windows.Media;
using System.Windows.Data;

namespace AgendaWpf.Views;

public class PriorityToBackgroundConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // Null converts to 0 and falls to the default brush; a non-numeric string throws
        // FormatException.
        var priority = System.Convert.ToInt32(value);

        SolidColorBrush returnValue;

        switch (priority)
        {
            // A fresh brush is built on every call.
            case 1: returnValue = new BrushConverter().ConvertFrom("#9E9E9E") as SolidColorBrush; break;
            case 2: returnValue = new BrushConverter().ConvertFrom("#ffa424") as SolidColorBrush; break;
            case 3: returnValue = new BrushConverter().ConvertFrom("#D32F2F") as SolidColorBrush; break;
            default:
                returnValue = new SolidColorBrush(Colors.WhiteSmoke); break;
        }

        return returnValue;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}

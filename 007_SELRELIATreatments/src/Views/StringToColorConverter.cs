/*
 * Converts a string holding a signed 32-bit integer into a WPF Color by splitting it into alpha,
 * red, green and blue bytes. A null, non-string or unparsable value gives the fixed fallback
 * colour.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

namespace SELRELIA.Treatments.Views
{
    public class StringToColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string argb = value as string;

            // Negative numbers are accepted, which any colour with alpha 128 or more needs; for
            // example, -16777216 splits into alpha 255 and black.
            if (argb != null && int.TryParse(argb, out int colorValue))
            {
                // Convert from 32-bit integer to ARGB components
                byte a = (byte)((colorValue >> 24) & 0xFF);  // Alpha
                byte r = (byte)((colorValue >> 16) & 0xFF);  // Red
                byte g = (byte)((colorValue >> 8) & 0xFF);   // Green
                byte b = (byte)(colorValue & 0xFF);          // Blue

                return System.Windows.Media.Color.FromArgb(a, r, g, b);
            }

            return System.Windows.Media.Color.FromArgb(255, 37, 42, 97);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}

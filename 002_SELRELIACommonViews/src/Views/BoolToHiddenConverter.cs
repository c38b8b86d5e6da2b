/*
 * Hides the target for true with Visibility.Hidden, which keeps its layout space. False, null and
 * any non-bool give Visible.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace SELRELIA.CommonViews.Views
{
    public class BoolToHiddenConverter : IValueConverter
    {
        public object Convert(
          object value,
          Type targetType,
          object parameter,
          System.Globalization.CultureInfo culture)
        {
            return !(value is bool) || !(bool)value ? Visibility.Visible : Visibility.Hidden;
        }

        public object ConvertBack(
          object value,
          Type targetType,
          object parameter,
          System.Globalization.CultureInfo culture)
        {
            // Only one-way bindings are supported; converting back throws.
            throw new NotImplementedException();
        }
    }
}

/*
 * WPF value converter that maps a boolean to Visibility and back; one option inverts the mapping
 * and another chooses Collapsed or Hidden for false.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace AgendaWpf.Views
{
    public class BoolToVisibilityConverter : IValueConverter
    {
        /// <summary>
        /// True by default, so false becomes Collapsed and gives up its layout space; set it to
        /// false to use Hidden, which keeps the space.
        /// </summary>
        public bool CollapseInsteadOfHide { get; set; } = true;

        public bool Invert { get; set; }

        public object Convert(object value, Type targetType, object parameter,
           System.Globalization.CultureInfo culture)
        {
            bool b = false;
            // Anything that is not a boolean, including null, counts as false before Invert is
            // applied.
            if ((value is bool) && (((bool)value) == true))
            {
                b = true;
            }

            if (Invert)
            {
                b = !b;
            }

            if (b)
            {
                return Visibility.Visible;
            }
            else
            {
                return this.CollapseInsteadOfHide ? Visibility.Collapsed : Visibility.Hidden;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter,
          System.Globalization.CultureInfo culture)
        {
            if (value is Visibility)
            {
                Visibility visibility = (Visibility)value;

                if (this.Invert)
                {
                    // Hidden and Collapsed both read as not visible.
                    return visibility != Visibility.Visible;
                }
                else
                {
                    return visibility == Visibility.Visible;
                }
            }
            else
            {
                // Input that is not a Visibility returns false whatever Invert is set to.
                return false;
            }
        }
    }
}

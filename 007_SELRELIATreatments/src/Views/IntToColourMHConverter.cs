/*
 * Turns a message-category id into a '#'-prefixed hex colour string for WPF binding. It looks up
 * the id in SharedData.MhCategories, parses that category's Colour text as an integer and formats
 * it with ColourManager.RGBManager.IntToHexString. Any exception, for example from a null or
 * unparsable value, returns the fixed fallback colour.
 */
using System;
using System.Globalization;
using System.Linq;
using SELRELIA.Library.Classes;
using PelleZo.ApiResponse;
using System.Windows.Data;

namespace SELRELIA.Treatments.Views
{
    public class IntToColourMHConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                int idMessageCategory = int.Parse(value.ToString());
                string colour = SharedData.MhCategories.Where(mhc => mhc.IdMHCategory == idMessageCategory).FirstOrDefault().Colour;
                int colourInt = 0;
                // If Colour is not a valid integer, colourInt stays 0 and is still formatted; it
                // does not fall back.
                int.TryParse(colour, out colourInt);
                string colourHex = ColourManager.RGBManager.IntToHexString(colourInt);
                return "#" + colourHex;
            }
            catch (Exception)
            {
                return "#FF252A61";
            }
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}

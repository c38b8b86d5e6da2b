/*
 * Maps a category id to a "#"-prefixed hex colour by finding its entry in the shared category list
 * and formatting its stored integer colour.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using SELRELIA.Library.Classes;

namespace SELRELIA.Styles;

public class IntToColourMHConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        try
        {
            var idMessageCategory = (int)value;

            var mh = SharedData.MhCategories
                .Where(mhc => mhc.IdMHCategory == idMessageCategory).FirstOrDefault();

            var colour = mh.Colour;

            int.TryParse(colour, out var icolour);
            
            var scolour = ColourManager.RGBManager.IntToHexString(icolour);
            
            return "#"+scolour;
        }
        catch (Exception)
        {
            // Reached on any failure, e.g. a non-int value or an id with no match, which leaves
            // the lookup null; a fixed colour is returned instead.
            return "#FF252A61";
        }
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}

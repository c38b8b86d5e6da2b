/*
 * Picks visibility for three view regions from two bound collections, categories first and
 * documents second; the converter parameter names the region being asked about.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace SELRELIA.Styles;

public class CategoryDocToVisibilityConverter : IMultiValueConverter
{
    public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
    {
        // Il primo item è la lista delle categorie, il secondo è l'elenco dei documenti
        var nocategories = values[0] == null || (values[0] as System.Collections.ICollection)?.Count == 0;
        var nodocuments = values[1] == null || (values[1] as System.Collections.ICollection)?.Count == 0;
        // "categories" shows only when documents exist, "documents" only when categories exist,
        // and "empty" only when both are null or zero-count; any other parameter collapses.
        switch (parameter?.ToString())
        {
            case "categories": return nodocuments ? Visibility.Collapsed : Visibility.Visible;
            case "documents": return nocategories ? Visibility.Collapsed : Visibility.Visible;
            case "empty": return nodocuments && nocategories ? Visibility.Visible : Visibility.Collapsed;
            default: return Visibility.Collapsed;
        }
    }

    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}

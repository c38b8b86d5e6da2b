/*
 * Turns a note type id into its name by searching a bound ClinicNoteType collection, returning an
 * empty string when nothing fits; conversion runs one way only.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using PelleZo.ApiResponse;
using System.Windows.Data;

namespace AgendaWpf.Views;

/// <summary>
/// Converter to get the note type name from id note type
/// </summary>
public class NoteTypeNameMultiConverter : IMultiValueConverter
{
    public object Convert(object[] values, Type? targetType, object? parameter, CultureInfo culture)
    {
        ClinicNoteType? returnValue;
        // The id must arrive as a boxed int, not a string or long, or the result is empty.
        if (values[0] is int idNoteType && values[1] is IEnumerable<ClinicNoteType> noteTypes)
        {
            returnValue = noteTypes.FirstOrDefault(nt => nt.IdClinicNoteType == idNoteType);
            // A match whose Name is null also gives an empty string.
            return returnValue?.Name ?? string.Empty;
        }
        return string.Empty;
    }

    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}

/*
 * Resolves a person id to a display label by looking it up in a bound Person collection; values[0]
 * must be the id string and values[1] the collection.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using PelleZo.ApiResponse;
using System.Windows.Data;

namespace AgendaWpf.Views;

public class IdPersonMultiConverter : IMultiValueConverter
{
    public object Convert(object[] values, Type? targetType, object? parameter, CultureInfo culture)
    {
        var idPerson = values[0] as string;
        var persons = values[1] as IEnumerable<Person>;

        if (string.IsNullOrEmpty(idPerson) || persons == null)
        {
            return string.Empty;
        }

        var person = persons.FirstOrDefault(p => p.IdPerson == idPerson);
        // The first match gives "First Last (PersonNo)"; an empty id, a collection that is not of
        // Person, or no match all give an empty string.
        return person != null ? $"{person.FirstName} {person.LastName} ({person.PersonNo})" : string.Empty;
    }

    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}

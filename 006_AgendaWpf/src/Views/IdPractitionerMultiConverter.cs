/*
 * Maps an employee id to a practitioner name for display; values[0] is the id string and values[1]
 * the bound Employee collection, and conversion runs one way only.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using PelleZo.ApiResponse;
using System.Windows.Data;

namespace AgendaWpf.Views;

public class IdPractitionerMultiConverter : IMultiValueConverter
{
    public object Convert(object[] values, Type? targetType, object? parameter, CultureInfo culture)
    {
        var idEmployee = values[0] as string;
        var employees = values[1] as IEnumerable<Employee>;

        if (string.IsNullOrEmpty(idEmployee) || employees == null)
        {
            return string.Empty;
        }

        var employee = employees.FirstOrDefault(e => e.IdEmployee == idEmployee);
        // Only the first match counts and is shown as "First Last"; an empty id, a missing
        // collection or no match all give an empty string.
        return employee != null ? $"{employee.FirstName} {employee.LastName}" : string.Empty;
    }

    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}

/*
 * Requires a non-blank value made of CH, two digits, optional whitespace and then exactly 17
 * letters or digits.
 */
using System.Globalization;
using System.Text.RegularExpressions;
using System.Windows.Controls;

namespace SELRELIA.CommonViews.Common;

public class IbanValidationRule : ValidationRule
{
    public override ValidationResult Validate(object value, CultureInfo cultureInfo)
    {
        if (value == null || string.IsNullOrWhiteSpace(value.ToString()))
        {
            return new ValidationResult(false, "IBAN cannot be empty.");
        }

        // CH12 followed by 17 digits passes, with or without spaces after CH12. A space inside the
        // last 17 characters fails.
        string pattern = @"^CH\d{2}(?:\s*)([A-Za-z0-9]{17})$";
        if (!Regex.IsMatch(value.ToString(), pattern))
        {
            return new ValidationResult(false, "Invalid IBAN format.");
        }

        return ValidationResult.ValidResult;
    }
}

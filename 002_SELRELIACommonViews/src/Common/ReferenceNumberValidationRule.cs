/*
 * Requires a non-blank value made of exactly 11 digits.
 */
using System.Windows.Controls;
using System.Globalization;
using System.Text.RegularExpressions;

namespace SELRELIA.CommonViews.Common;

public class ReferenceNumberValidationRule : ValidationRule
{
    public override ValidationResult Validate(object value, CultureInfo cultureInfo)
    {
        if (value == null || string.IsNullOrWhiteSpace(value.ToString()))
        {
            return new ValidationResult(false, "Reference Number cannot be empty.");
        }

        // "12345678901" passes, while ten digits, a space or a letter fail. In .NET, \d also
        // matches non-ASCII Unicode digits.
        string pattern = @"^\d{11}$";
        if (!Regex.IsMatch(value.ToString(), pattern))
        {
            return new ValidationResult(false, "Reference Number must be 11 digits long.");
        }

        return ValidationResult.ValidResult;
    }
}

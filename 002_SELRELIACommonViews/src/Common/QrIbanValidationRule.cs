/*
 * Applies the same check as the IBAN rule, with QRIBAN in its error messages: non-blank, CH plus
 * two digits, optional whitespace, then exactly 17 letters or digits.
 */
using System.Globalization;
using System.Text.RegularExpressions;
using System.Windows.Controls;

namespace SELRELIA.CommonViews.Common;

public class QrIbanValidationRule : ValidationRule
{
    public override ValidationResult Validate(object value, CultureInfo cultureInfo)
    {
        if (value == null || string.IsNullOrWhiteSpace(value.ToString()))
        {
            return new ValidationResult(false, "QRIBAN cannot be empty.");
        }

        // A lowercase ch at the start fails, because the match is case-sensitive.
        string pattern = @"^CH\d{2}(?:\s*)([A-Za-z0-9]{17})$";
        if (!Regex.IsMatch(value.ToString(), pattern))
        {
            return new ValidationResult(false, "Invalid QRIBAN format.");
        }

        return ValidationResult.ValidResult;
    }
}

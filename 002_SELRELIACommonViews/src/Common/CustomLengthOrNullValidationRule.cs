/*
 * Validation rule that accepts blank input, or input whose length equals MaxLength exactly, and
 * rejects everything else with a message.
 */
using System.Globalization;
using System.Windows.Controls;

namespace SELRELIA.CommonViews.Common;

public class CustomLengthOrNullValidationRule : ValidationRule
{
    public int MaxLength { get; set; }

    public override ValidationResult Validate(object value, CultureInfo cultureInfo)
    {
        string? input = value as string;

        // Allow null or empty input
        if (string.IsNullOrWhiteSpace(input))
        {
            return ValidationResult.ValidResult;
        }

        // Check if the length is exactly MaxLength
        if (input.Length == MaxLength)
        {
            return ValidationResult.ValidResult;
        }

        // With MaxLength 5, "12345" passes, while "1234" and "123456" fail. A non-string value
        // becomes null through the as cast and so passes.
        return new ValidationResult(false, $"Input must be empty or exactly {MaxLength} characters long.");
    }
}

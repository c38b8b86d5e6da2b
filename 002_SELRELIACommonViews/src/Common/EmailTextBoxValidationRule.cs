/*
 * Validation rule that accepts blank input. Otherwise it requires a simple address shape and a
 * length from MinLength to MaxLength, where a MaxLength of 0 means no upper limit.
 */
using System.Globalization;
using System.Text.RegularExpressions;
using System.Windows.Controls;

namespace SELRELIA.CommonViews.Common;

public class EmailTextBoxValidationRule : ValidationRule
{
    public int MinLength { get; set; }
    public int MaxLength { get; set; }

    public override ValidationResult Validate(object value, CultureInfo cultureInfo)
    {
        string? input = value as string;
        string EmailPattern = "^[^@\\s]+@[^@\\s]+\\.[^@\\s]+$";
        if (string.IsNullOrWhiteSpace(input))
        {
            return ValidationResult.ValidResult;
        }
        if (!Regex.IsMatch(input, EmailPattern))
        {
            return new ValidationResult(false, "Invalid email format.");
        }

        if (MaxLength == 0)
        {
            // Max length is ignored, only validate min length
            if (input.Length < MinLength)
            {
                return new ValidationResult(false, $"Input cannot be less than {MinLength} characters.");
            }
            return ValidationResult.ValidResult;
        }

        // Check if the length is within the acceptable range
        if (input.Length < MinLength || input.Length > MaxLength)
        {
            return new ValidationResult(false, $"Input cannot be less than {MinLength} or greater than {MaxLength} characters.");
        }

        return ValidationResult.ValidResult;
    }
}

/*
 * Checks text length. Null or non-string values fail as empty, and whitespace-only text fails as
 * empty only when MinLength is above 0. Any other text must have a length between MinLength and
 * MaxLength inclusive.
 */
using System.Globalization;
using System.Windows.Controls;

namespace SELRELIA.Treatments.Views
{
    public class TextBoxValidationRule:ValidationRule
    {
        public int MinLength { get; set; }
        public int MaxLength { get; set; }

        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            string input = value as string;

            switch (input)
            {
                case null:
                case var s when MinLength > 0 && string.IsNullOrWhiteSpace(s):
                   
                    return new ValidationResult(false, "Field cannot be empty.");

                // MaxLength defaults to 0, so unless it is set any non-empty text fails. For
                // example, MinLength 2 and MaxLength 10 reject "a" and accept "abc".
                case not null when input.Length >= MinLength && input.Length <= MaxLength:
                    return ValidationResult.ValidResult;
                default:

                    return new ValidationResult(false, "Wrong input size.");
            }
        }
    }
}

/*
 * A WPF validation rule that accepts empty input but limits the length of any other entry, where a
 * MaxLength of 0 means there is no upper limit.
 */
using System.Globalization;
using System.Windows.Controls;

namespace SELRELIA.CommonViews.Common
{
    public class NullTextBoxValidationRule : ValidationRule
    {
        public int MinLength { get; set; }
        public int MaxLength { get; set; }
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            string NameEntry = value as string;
            // Null, empty and whitespace-only input always passes, so the field may stay blank. A
            // non-string value also casts to null and passes.
            if (string.IsNullOrWhiteSpace(NameEntry))
            {
                return ValidationResult.ValidResult;
            }

            // With MinLength 3 and no maximum, "ab" fails and a 200-character entry passes.
            if (this.MaxLength == 0)
            {
                if (NameEntry.Length < this.MinLength)
                {
                    return new ValidationResult(false, $"Length must be at least {this.MinLength} characters.");
                }
                else
                {
                    return ValidationResult.ValidResult;
                }
            }

            if (this.MaxLength != 0)
            {
                // Both bounds are inclusive. With MinLength 2 and MaxLength 5, "abcdef" fails, and
                // " ab " passes because the surrounding spaces count toward the length of 4.
                if (NameEntry.Length < this.MinLength || NameEntry.Length > this.MaxLength)
                {
                    return new ValidationResult(false, $"Length must be between {this.MinLength} and {this.MaxLength} characters.");
                }
                else
                {
                    return ValidationResult.ValidResult;
                }
            }

            return ValidationResult.ValidResult;
        }
    }
}

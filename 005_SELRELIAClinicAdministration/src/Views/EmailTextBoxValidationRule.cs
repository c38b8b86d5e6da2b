using System.Globalization;
using System.Windows.Controls;
using System.Text.RegularExpressions;
namespace SELRELIA.ClinicAdministration.Views
{
    public class EmailTextBoxValidationRule : ValidationRule
    {
        public int MinLength { get; set; }
        public int MaxLength { get; set; }

        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            string str = value as string;

            // Check for empty or null value
            if (string.IsNullOrWhiteSpace(str))
            {
                return new ValidationResult(false, "Field cannot be empty.");
            }

            // Validate email format
            string emailPattern = @"^[^@\s]+@[^@\s]+\.[^@\s]+$";
            if (!Regex.IsMatch(str, emailPattern))
            {
                return new ValidationResult(false, "Invalid email format.");
            }

            // Validate length
            if (MaxLength == 0)
            {
                return str.Length >= MinLength ? ValidationResult.ValidResult
                    : new ValidationResult(false, $"Input cannot be less than {MinLength} characters.");
            }
            else
            {
                return (str.Length >= MinLength && str.Length <= MaxLength) ? ValidationResult.ValidResult
                    : new ValidationResult(false, $"Input cannot be less than {MinLength} or greater than {MaxLength} characters.");
            }
        }
    }
}

/*
 * WPF validation rule for a numeric offset field: it rejects blank text or a trailing decimal
 * point, parses the rest as an invariant-culture float and accepts it only when the value is at
 * most MaxSize.
 */
using System.Windows.Controls;
using System.Globalization;


namespace SELRELIA.ClinicAdministration.Views
{
    public class OffsetTextBoxValidationRule : ValidationRule
    {

        public int MaxSize { get; set; }

        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            string str = value as string;

            if (string.IsNullOrWhiteSpace(str))
            {
                return new ValidationResult(false, "Field cannot be empty.");
            }
            else if (str.EndsWith("."))
            {
                return new ValidationResult(false, "Number cannot end with a decimal point.");
            }
            // Standard validation for float format
            if (!float.TryParse(str, NumberStyles.Float, CultureInfo.InvariantCulture, out float number))
            {
                return new ValidationResult(false, "Input must be a valid number.");
            }

            // With NumberStyles.Float, 1.5 parses but 1,5 does not; no lower bound is checked, so
            // -3 passes when MaxSize is 2.
            if (number <= MaxSize)
            {
                return new ValidationResult(true, null);
            }
            else
            {
                return new ValidationResult(false, "Wrong input size.");
            }
        }
    }
}

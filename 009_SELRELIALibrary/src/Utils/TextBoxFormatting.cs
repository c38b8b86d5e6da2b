using System.Globalization;
using System.Text.RegularExpressions;

namespace SELRELIA.Library.Utils
{
    /// <summary>
    /// Checks of typed text for the numeric text boxes. The callers set PreviewTextInput's Handled
    /// from the result, so each check answers true when the keystroke is to be blocked.
    /// </summary>
    public static class TextBoxFormatting
    {
        private static readonly Regex Digits = new Regex("^[0-9]+$");

        /// <summary>True unless the typed text is digits only.</summary>
        public static bool IsTextAllowedInt(string text)
        {
            return !Digits.IsMatch(text ?? "");
        }

        /// <summary>True unless the text is digits with at most one decimal separator.</summary>
        public static bool IsTextAllowedDecimal(string text)
        {
            string separator = Regex.Escape(CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator);
            return !Regex.IsMatch(text ?? "", "^[0-9]*(" + separator + "[0-9]*)?$");
        }

        /// <summary>True unless the text is a decimal (as above) of at most maxAmount.</summary>
        public static bool IsTextAllowedDecimalAndInRange(string text, decimal maxAmount)
        {
            if (IsTextAllowedDecimal(text))
            {
                return true;
            }
            return decimal.TryParse(text, NumberStyles.AllowDecimalPoint, CultureInfo.CurrentCulture, out decimal value) && value > maxAmount;
        }
    }
}

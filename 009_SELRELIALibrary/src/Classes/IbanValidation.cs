/*
 * Accepts an uppercase "CH" plus two digits, optional whitespace, then exactly 17 letters or
 * digits.
 */
using System.Text.RegularExpressions;

namespace SELRELIA.Library.Classes
{
    public static class IbanValidation
    {
        public const string IbanPattern = @"^CH\d{2}(?:\s*)([A-Za-z0-9]{17})$";

        public static bool IsValidIban(string iban)
        {
            return Regex.IsMatch(iban, IbanPattern);
        }
    }
}

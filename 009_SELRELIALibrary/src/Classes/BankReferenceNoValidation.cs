/*
 * Checks that a bank reference number is exactly eleven decimal digits, using one anchored regular
 * expression.
 */
using System.Text.RegularExpressions;

namespace SELRELIA.Library.Classes
{
    public static class BankReferenceNoValidation
    {
        public const string ReferenceNoPattern = @"^\d{11}$";

        public static bool IsValidReferenceNo(string referenceNo)
        {
            return Regex.IsMatch(referenceNo, ReferenceNoPattern);
        }
    }
}

using System.Text.RegularExpressions;

namespace SELRELIA.Library.Classes
{
    public static class EmailValidation
    {
        /// <summary>
        /// Something without '@' or whitespace, one '@', then a domain with at least one '.'; null
        /// or empty is not valid.
        /// </summary>
        private const string EmailPattern = @"^[^@\s]+@[^@\s]+\.[^@\s]+$";

        public static bool IsValidEmailFormat(this string email)
        {
            return !string.IsNullOrEmpty(email) && Regex.IsMatch(email, EmailPattern);
        }
    }
}

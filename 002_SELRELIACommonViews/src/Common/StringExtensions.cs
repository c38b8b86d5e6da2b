/*
 * Removes every non-digit character, so "+41 (0)79" becomes "41079".
 */
using System.Text.RegularExpressions;

namespace SELRELIA.CommonViews.Common
{
    public static class StringExtensions
    {
        public static string RemoveNonDigit(this string text)
        {
            return Regex.Replace(text, @"\D", "");
        }
    }
}

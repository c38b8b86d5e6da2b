// The IsNullOrEmpty extension the views call after `using Microsoft.IdentityModel.Tokens;`, which that package no longer makes public.
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.IdentityModel.Tokens
{
    public static class SequenceExtensions
    {
        /// <summary>
        /// True when the sequence is null or has no items; a string counts as a sequence of its
        /// characters, so "" is empty and " " is not.
        /// </summary>
        public static bool IsNullOrEmpty<T>(this IEnumerable<T> enumerable)
        {
            return enumerable == null || !enumerable.Any();
        }
    }
}

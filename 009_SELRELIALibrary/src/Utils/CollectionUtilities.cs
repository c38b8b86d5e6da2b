// The IsNullOrEmpty the views call as CollectionUtilities.IsNullOrEmpty(x) or x.IsNullOrEmpty() after `using Microsoft.IdentityModel.Tokens;`, which that package no longer makes public.
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.IdentityModel.Tokens
{
    public static class CollectionUtilities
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

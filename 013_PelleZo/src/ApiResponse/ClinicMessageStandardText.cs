/*
 * Holds a clinic's standard message text, which can look up and store its own category name.
 */
using System.Collections.Generic;
using System.Linq;

namespace PelleZo.ApiResponse
{
    public class ClinicMessageStandardText
    {
        public string IdClinicMessageStandardText { get; set; }
        public string IdClinic { get; set; }
        public int IdMessageType { get; set; }
        public int IdMessageCategory { get; set; }
        public string Title { get; set; }
        public string Subject { get; set; }
        public string Text { get; set; }
        public bool IsDefault { get; set; }
        public string MessageCategoryName { get; set; }

        /// <summary>
        /// Takes the first category whose id matches, then stores its name and returns it. If
        /// nothing matches or the match has a null name, the result is an empty string. For
        /// example, with id 3 and categories {1:"A", 3:"B"}, the result is "B". A null list makes
        /// FirstOrDefault throw.
        /// </summary>
        public string SetMessageCategoryName(IEnumerable<MessageCategory> categories)
        {
            var name = categories.FirstOrDefault(c => c.IdMessageCategory == IdMessageCategory)?.Name ?? string.Empty;
            MessageCategoryName = name;

            return name;
        }
    }
}

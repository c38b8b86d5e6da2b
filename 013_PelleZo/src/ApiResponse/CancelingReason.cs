/*
 * Represents a canceling reason with its name and a list of its per-language translations.
 */
using System.Collections.Generic;

namespace PelleZo.ApiResponse
{
    public class CancelingReason
    {
        public int IdCancelingReason { get; set; }
        public string Name { get; set; }

        public virtual IList<CancelingReasonTranslation> CancelingReasonTranslation { get; set; }
    }
}

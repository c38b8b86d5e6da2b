/*
 * Carries a recall code with its integer id and name, plus translations that give the name for
 * each language id under the same integer code.
 */
using System.Collections.Generic;

namespace PelleZo.ApiResponse
{
    public class RecallCode
    {
        public int IdRecallCode { get; set; }
        public string Name { get; set; }
        public List<RecallCodeTranslation> Translations { get; set; }
    }
    public class RecallCodeTranslation
    {
        public int IdRecallCode { get; set; }
        public int IdLanguage { get; set; }
        public string Name { get; set; }
    }
}

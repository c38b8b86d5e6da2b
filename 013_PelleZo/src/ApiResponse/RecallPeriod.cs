/*
 * Describes a recall period as separate year, month and day counts with a name. It also holds
 * translations that give that name for each language id.
 */
using System.Collections.Generic;

namespace PelleZo.ApiResponse
{
    public class RecallPeriod
    {
        public int IdRecallPeriod { get; set; }
        public int Years { get; set; }
        public int Months { get; set; }
        public int Days { get; set; }
        public string Name { get; set; }
        public List<RecallPeriodTranslation> Translations { get; set; }
    }

    public class RecallPeriodTranslation
    {
        public string IdRecallPeriod { get; set; }
        public int IdLanguage { get; set; }
        public string Name { get; set; }
    }
    
}

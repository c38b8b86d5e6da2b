/*
 * Carries a salutation with its name, its letter form and a list of translations.
 */
using System.Collections.Generic;

namespace PelleZo.ApiResponse
{
    public class Salutation
    {
        /// <summary>
        /// Starts the translation list empty, so callers can add to it without a null check.
        /// </summary>
        public Salutation()
        {
            SalutationTranslations = new List<SalutationTranslation>();
        }

        public int IdSalutation { get; set; }//extTabelle
        public string Name { get; set; }
        public string SalutationOnLetter { get; set; }
        public virtual IList<SalutationTranslation> SalutationTranslations { get; set; }

    }
}

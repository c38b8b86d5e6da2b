/*
 * Carries an article record: its number, short description, entry and modification dates, and the
 * string ids of its group, main group, source, catalog and price type, with a list of
 * translations.
 */
using System;
using System.Collections.Generic;

namespace PelleZo.ApiResponse
{
    public class OfficialArticle
    {
        public int IdArticle { get; set; }
        public string No { get; set; }
        public string ShortDescription { get; set; }
        public DateTime? EntryDate { get; set; }
        public DateTime? ModificationDate { get; set; }
        /// <summary>
        /// Nullable, so a missing value stays null instead of defaulting to zero or false.
        /// </summary>
        public int? UseToothNo { get; set; }
        public bool? Active { get; set; }
        public string IdArticleGroup { get; set; }
        public string IdArticleMainGroup { get; set; }
        public string IdArticleSource { get; set; }
        public string OldId { get; set; }
        public string IdArticleCatalog { get; set; }
        public string IdPriceType { get; set; }
        public List<ArticleTranslation> Translations { get; set; }
    }
}

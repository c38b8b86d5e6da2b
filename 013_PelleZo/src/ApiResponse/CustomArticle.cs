/*
 * Holds a clinic's own article: number, texts, button and booking text, active flag, dates, price
 * type, and links to a catalog, groups, a source and an official article. Groups are referenced
 * twice: once by optional int ids and once by string custom group ids.
 */
using System;

namespace PelleZo.ApiResponse
{
    public class CustomArticle
    {
        public string IdArticle { get; set; }
        public string No { get; set; }
        public string ShortDescription { get; set; }
        public string Description { get; set; }
        public string IdClinic { get; set; }
        public bool Active { get; set; }
        public string BookText { get; set; }
        public DateTime EntryDate { get; set; }
        public DateTime ModificationDate { get; set; }
        /// <summary>
        /// Null means no last booking date is set.
        /// </summary>
        public DateTime? LastBookingDate { get; set; }
        public int UseToothNo { get; set; }
        public string ButtonText { get; set; }
        public int IdPriceType { get; set; }
        public int? IdArticleGroup { get; set; }
        public int? IdArticleMainGroup { get; set; }
        public string IdOfficialArticle { get; set; }
        public int? IdArticleSource { get; set; }
        public string OldId { get; set; }
        public int? IdArticleCatalog { get; set; }
        public string IdCustomArticleGroup { get; set; }
        public string IdCustomArticleMainGroup { get; set; }
    }
}

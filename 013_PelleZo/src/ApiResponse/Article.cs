/*
 * Describes a clinic's article by its source, number, descriptions, book text and button text. It
 * also holds optional catalog, group and main group ids, official and custom group references, a
 * price type, and entry, change and last-booking dates. Most of these fields are nullable, so a
 * missing value stays null rather than turning into a default.
 */
namespace PelleZo.ApiResponse
{
    public class Article
    {
        public string IdArticle { get; set; }
        public int IdArticleSource { get; set; }
        public string OldId { get; set; }
        public string No { get; set; }
        public string ShortDescription { get; set; }
        public DateTime? EntryDate { get; set; }
        public DateTime? ModificationDate { get; set; }
        public int? UseToothNo { get; set; }
        public bool? Active { get; set; }
        public int? IdArticleGroup { get; set; }
        public int? IdArticleMainGroup { get; set; }
        public int? IdArticleCatalog { get; set; }
        public string Description { get; set; }
        public string IdClinic { get; set; }
        public string BookText { get; set; }
        public DateTime? LastBookingDate { get; set; }
        public string ButtonText { get; set; }
        public int? IdPriceType { get; set; }
        public string? IdOfficialArticle { get; set; }
        public string? IdCustomArticleGroup { get; set; }
        public string? IdCustomArticleMainGroup { get; set; }  
        public string GroupName { get; set; }
    }
}

/*
 * Describes a clinic's custom top-level article group within one article catalog.
 */
namespace PelleZo.ApiResponse
{
    public class CustomArticleMainGroup
    {
        public string IdCustomArticleMainGroup { get; set; }
        public string Name { get; set; }
        public int IdArticleCatalog { get; set; }
        public string OldId { get; set; }
        public string IdClinic { get; set; }
    }
}

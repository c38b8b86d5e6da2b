/*
 * Describes a clinic's custom article group, tied to one catalog and to a custom main group by its
 * string id.
 */
namespace PelleZo.ApiResponse
{
    public class CustomArticleGroup
    {
        public string IdCustomArticleGroup { get; set; }
        public string Name { get; set; }
        public int IdArticleCatalog { get; set; }
        public string OldId { get; set; }
        public string IdCustomArticleMainGroup { get; set; }
        public string IdClinic { get; set; }
    }
}

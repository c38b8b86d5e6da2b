/*
 * Describes an article main group within a catalog, with editable, dependent and material flags
 * and translations. Translations starts null, because null! only silences warnings.
 */
namespace PelleZo.ApiResponse
{
    public class ArticleMainGroup
    {
        public int IdArticleMainGroup { get; set; }
        public string Name { get; set; }   
        public int IdArticleCatalog { get; set; }
        public string OldId { get; set; }
        public bool IsEditable { get; set; }
        public bool IsDependent { get; set; }
        public bool CanContainMaterial { get; set; }
        public List<ArticleMainGroupTranslation> Translations { get; set; } = null!;
    }
}

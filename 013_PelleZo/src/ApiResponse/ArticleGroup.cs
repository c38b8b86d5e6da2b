/*
 * Describes an article group within a catalog, optionally under a main group, with a letter, a
 * prefix flag and translations. null! only silences warnings: Translations starts null.
 */
namespace PelleZo.ApiResponse
{
    public class ArticleGroup
    {
        public int IdArticleGroup { get; set; }
        public string Name { get; set; }
        public int IdArticleCatalog { get; set; }
        public string OldId { get; set; }
        public int? IdArticleMainGroup { get; set; }
        public char? Letter { get; set; }
        public bool IsPrefix { get; set; }

        public List<ArticleGroupTranslation> Translations { get; set; } = null!;
    }
}

/*
 * Carries the name of one article main group in one language.
 */
namespace PelleZo.ApiResponse
{
    public class ArticleMainGroupTranslation
    {
        public int IdArticleMainGroup { get; set; }
        public string Name { get; set; }
        public int IdLanguage { get; set; }
    }
}

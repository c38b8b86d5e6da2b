/*
 * Carries the per-language short and long descriptions, book text and button text of an official
 * article, keyed by language id.
 */
namespace PelleZo.ApiResponse
{
    public class ArticleTranslation
    {
        public int IdOfficialArticle { get; set; }
        public int IdLanguage { get; set; }
        public string ShortDescription { get; set; }
        public string Description { get; set; }
        public string BookText { get; set; }
        public string ButtonText { get; set; }

    }
}

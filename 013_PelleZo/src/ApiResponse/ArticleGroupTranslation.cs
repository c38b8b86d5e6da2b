/*
 * Carries the name of one article group in one language.
 */
namespace PelleZo.ApiResponse;

public class ArticleGroupTranslation
{
    public int IdArticleGroup { get; set; }
    public int IdLanguage { get; set; }
    public string Name { get; set; }
}

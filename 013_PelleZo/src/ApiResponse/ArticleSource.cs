/*
 * Describes an article source by numeric id and name.
 */
namespace PelleZo.ApiResponse
{
    public class ArticleSource
    {
        public int IdArticleSource { get; set; }
        public string Name { get; set; }
    }
}

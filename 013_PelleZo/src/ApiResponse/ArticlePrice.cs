/*
 * Gives an article's decimal price under one tarif mode.
 */
namespace PelleZo.ApiResponse
{
    public class ArticlePrice
    {
        public string IdArticle { get; set; }
        public int IdTarifMode { get; set; }
        public decimal Price { get; set; }
    }
}

/*
 * Copies an Article into a new CustomArticle field by field and turns nullable fields into plain
 * values. A missing Active or UseToothNo becomes false, a missing EntryDate or ModificationDate
 * becomes DateTime.MinValue, and a missing IdPriceType becomes 1.
 */
using PelleZo.ApiResponse;

namespace SELRELIA.Library.Utils
{
    public static class ArticleExtensions
    {
        public static CustomArticle MapToCustomArticle(this Article article)
        {
            // All other fields, LastBookingDate included, pass through unchanged. A null article
            // throws NullReferenceException at the first member read.
            return new CustomArticle
            {
                Active = article.Active.GetValueOrDefault(),
                BookText = article.BookText,
                ButtonText = article.ButtonText,
                Description = article.Description,
                EntryDate = article.EntryDate.GetValueOrDefault(),
                IdArticle = article.IdArticle,
                IdArticleCatalog = article.IdArticleCatalog,
                IdArticleGroup = article.IdArticleGroup,
                IdArticleMainGroup = article.IdArticleMainGroup,
                IdArticleSource = article.IdArticleSource,
                IdClinic = article.IdClinic,
                IdCustomArticleGroup = article.IdCustomArticleGroup,
                IdCustomArticleMainGroup = article.IdCustomArticleMainGroup,
                IdOfficialArticle = article.IdOfficialArticle,
                IdPriceType = article.IdPriceType.GetValueOrDefault(1),
                LastBookingDate = article.LastBookingDate,
                ModificationDate = article.ModificationDate.GetValueOrDefault(),
                No = article.No,
                OldId = article.OldId,
                ShortDescription = article.ShortDescription,
                UseToothNo = article.UseToothNo.GetValueOrDefault(),
            };
        }
    }
}

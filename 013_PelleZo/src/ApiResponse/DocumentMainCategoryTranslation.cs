/*
 * Holds a document main category name in one language, keyed by a string id.
 */
namespace PelleZo.ApiResponse
{
    public class DocumentMainCategoryTranslation
    {
        public string IdDocumentMainCategory { get; set; }
        public int IdLanguage { get; set; }
        public string Name { get; set; }
    }
}

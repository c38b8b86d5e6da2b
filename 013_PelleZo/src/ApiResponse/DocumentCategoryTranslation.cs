/*
 * Holds a document category name in one language, keyed by a string id.
 */
namespace PelleZo.ApiResponse
{
    public class DocumentCategoryTranslation
    {
        public string IdDocumentCategory { get; set; }
        public int IdLanguage { get; set; }
        public string Name { get; set; }
    }
}

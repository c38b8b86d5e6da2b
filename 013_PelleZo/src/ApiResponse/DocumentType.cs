/*
 * Describes a document type with a name, a default extension, a relative path and a
 * BelongsToClinic flag.
 */
namespace PelleZo.ApiResponse
{
    public class DocumentType
    {
        public int IdDocumentType { get; set; }
        public string Name { get; set; }
        public bool BelongsToClinic { get; set; }
        public string DefaultExtension { get; set; }
        public string RelativePath { get; set; }
    }
}

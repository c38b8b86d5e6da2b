/*
 * Holds a contact type's name in one language; the id here is a string.
 */
namespace PelleZo.ApiResponse
{
    public class ContactTypeTranslation
    {
        public string IdContactType { get; set; }
        public int IdLanguage { get; set; }
        public string Name { get; set; }
    }
}

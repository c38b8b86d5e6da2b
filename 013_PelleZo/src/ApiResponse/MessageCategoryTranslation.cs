namespace PelleZo.ApiResponse
{
    /// <summary>
    /// Translated name of a message category, keyed by category and language.
    /// </summary>
    public class MessageCategoryTranslation
    {
        public int IdMessageCategory { get; set; }
        public int IdLanguage { get; set; }
        public string Name { get; set; }
    }
}

namespace PelleZo.ApiResponse
{
    /// <summary>
    /// Translated name of a message category, keyed by category and language.
    /// </summary>
    public class MessageCategoryTranslation
    {
    }
}

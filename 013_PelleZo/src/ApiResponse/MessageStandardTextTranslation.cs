namespace PelleZo.ApiResponse
{
    /// <summary>
    /// Translated text of a standard message, keyed by message and language.
    /// </summary>
    public class MessageStandardTextTranslation
    {
    }
}

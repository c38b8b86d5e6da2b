namespace PelleZo.ApiResponse
{
    /// <summary>
    /// Name of a language (IdLanguageOrig) written in another language (IdLanguageTranslation).
    /// </summary>
    public class LanguageTranslation
    {
    }
}

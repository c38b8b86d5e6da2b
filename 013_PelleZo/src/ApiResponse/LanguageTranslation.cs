namespace PelleZo.ApiResponse
{
    /// <summary>
    /// Name of a language (IdLanguageOrig) written in another language (IdLanguageTranslation).
    /// </summary>
    public class LanguageTranslation
    {
        public int IdLanguageOrig { get; set; }
        public int IdLanguageTranslation { get; set; }
        public string Name { get; set; }
    }
}

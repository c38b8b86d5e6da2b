namespace PelleZo.ApiResponse
{
    /// <summary>
    /// Translated name of a medical history category, keyed by category and language.
    /// </summary>
    public class MHCategoryTranslation
    {
    }
}

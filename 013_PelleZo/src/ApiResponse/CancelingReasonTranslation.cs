/*
 * Holds the name and description of one canceling reason in one language.
 */
namespace PelleZo.ApiResponse
{
    public class CancelingReasonTranslation
    {
        public int IdCancelingReason { get; set; }
        public int IdLanguage { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
    }
}

/*
 * Gives a salutation's name and letter form for one language id.
 */
namespace PelleZo.ApiResponse
{
    public class SalutationTranslation
    {
        public int IdSalutation { get; set; }
        public int IdLanguage { get; set; }
        public string Name { get; set; }
        public string SalutationOnLetter { get; set; }
    }
}

/*
 * Carries the name of one acceptor company type in one language.
 */
namespace PelleZo.ApiResponse
{
    public class AcceptorCompanyTypeTranslation
    {
        public int IdAcceptorCompanyType { get; set; }
        public int IdLanguage { get; set; }
        public string Name { get; set; }
    }
}

/*
 * Describes an acceptor company type by id, name and garant flag.
 */
namespace PelleZo.ApiResponse
{
    public class AcceptorCompanyType
    {
        public int IdAcceptorCompanyType { get; set; }
        public string Name { get; set; }
        public bool IsGarant { get; set; }
    }
}

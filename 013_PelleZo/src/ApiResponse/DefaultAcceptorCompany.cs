/*
 * Holds a default acceptor company's names, department, address, country and GLN. Unlike
 * ClinicAcceptorCompany it has no clinic id, and its type id is a string.
 */
namespace PelleZo.ApiResponse
{
    public class DefaultAcceptorCompany
    {
        public string IdDefaultAcceptorCompany { get; set; }
        public string Name { get; set; }
        public string ExtraName { get; set; }
        public string Department { get; set; }
        public string Address { get; set; }
        public string PLC { get; set; }
        public string City { get; set; }
        public string IdCountry { get; set; }
        public string GLN { get; set; }
        public string IdAcceptorCompanyType { get; set; }
    }
}

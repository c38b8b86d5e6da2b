/*
 * Carries a postal code entry that ties a PLC and city to a country. The region is held both as
 * text and as an optional integer id.
 */
namespace PelleZo.ApiResponse
{
    public class PostalCode
    {
        public string IdPostalCode { get; set; }
        public string City { get; set; }
        public string PLC { get; set; }
        public string Region { get; set; }
        public string IdCountry { get; set; }
        public int? IdRegion { get; set; }
    }
}

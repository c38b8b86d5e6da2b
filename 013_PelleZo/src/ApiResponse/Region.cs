/*
 * Carries a region with a code and name, tied to a country id and an optional language id.
 */
namespace PelleZo.ApiResponse
{
    public class Region
    {
        public int IdRegion { get; set; }
        public string Code { get; set; }
        public string Name { get; set; }
        public int? IdLanguage { get; set; }
        public string IdCountry { get; set; }
    }
}

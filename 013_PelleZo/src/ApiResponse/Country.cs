/*
 * Holds one country's name, its codes in several forms, its phone prefix and a flag image path.
 */
namespace PelleZo.ApiResponse
{
    public class Country
    {
        public string IdCountry { get; set; }
        public string CountryName { get; set; }
        public string Code { get; set; }
        public string Code2Letters { get; set; }
        public string Code3Letters { get; set; }
        public string PhonePrefix { get; set; }
        public string FlagImagePath { get; set; }
    }
}

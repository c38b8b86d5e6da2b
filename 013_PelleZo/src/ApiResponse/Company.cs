/*
 * Holds a company's master data: name, country, number, URL name, image URL, free text, contact
 * details, and German and English descriptions.
 */
namespace PelleZo.ApiResponse
{
    public class Company
    {
        public string IdCompany { get; set; }
        public string Name { get; set; }
        public string IdCountry { get; set; }
        public int Number { get; set; }
        public string UrlName { get; set; }
        public string ImageUrl { get; set; }
        public string Text { get; set; }
        public string Email { get; set; }
        public string Phone { get; set; }
        public string DescriptionDe { get; set; }
        public string DescriptionEn { get; set; }
    }
}

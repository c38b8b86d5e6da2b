/*
 * Holds a clinic's OA settings: German and English descriptions, names, admin contact details,
 * calendar, menu and button texts, an image URL and a minimum credit limit.
 */
namespace PelleZo.ApiResponse
{
    public class ClinicOA
    {
        public string IdClinic { get; set; }

        public string DescriptionEn { get; set; }
        public string DescriptionDe { get; set; }
        public string Name { get; set; }
        public string UrlName { get; set; }
        public string AdminName { get; set; }
        public string AdminPhone { get; set; }
        public string AdminEmail { get; set; }
        /// <summary>
        /// A non-nullable int, so an unset limit reads as 0.
        /// </summary>
        public int CreditMinLimit { get; set; }
        public string CalendarTop { get; set; }
        public string CalendarDays { get; set; }
        public string Menu { get; set; }
        public string BtnBookApp { get; set; }
        public string BtnAppType { get; set; }
        public string ImageUrl { get; set; }
    }
}

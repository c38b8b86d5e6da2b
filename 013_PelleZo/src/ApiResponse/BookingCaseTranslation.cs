/*
 * Pairs a booking case id, held as a string, with its name in one language.
 */
namespace PelleZo.ApiResponse
{
    public class BookingCaseTranslation
    {
        public string IdBookingCase { get; set; }
        public int IdLanguage { get; set; }
        public string Name { get; set; }
    }
}

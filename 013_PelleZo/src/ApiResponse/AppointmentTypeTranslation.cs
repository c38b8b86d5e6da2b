/*
 * Carries the name of one appointment type in one language.
 */
namespace PelleZo.ApiResponse
{
    public class AppointmentTypeTranslation
    {
        public int IdAppointmentType { get; set; }
        public int IdLanguage { get; set; }
        public string Name { get; set; }
    }
}

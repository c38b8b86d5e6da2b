/*
 * Describes an appointment type by name and integer duration, with an optional colour and group,
 * treatment and custom flags, and its per-language translations.
 */
namespace PelleZo.ApiResponse
{
    public class AppointmentType
    {
        public int IdAppointmentType { get; set; }
        public string Name { get; set; }
        public int Duration { get; set; }
        public int? Colour { get; set; }
        public bool IsTreatment { get; set; }
        public bool IsCustom { get; set; }
        public int? IdAppointmentTypeGroup { get; set; }
        public virtual IList<AppointmentTypeTranslation> AppointmentTypeTranslations { get; set; }

    }
}

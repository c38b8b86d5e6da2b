/*
 * Names one treatment title defined for a clinic.
 */
namespace PelleZo.ApiResponse
{
    public class ClinicTreatmentTitle
    {
        public string IdClinicTreatmentTitle { get; set; }
        public string IdClinic { get; set; }
        public string Name { get; set; }
    }
}

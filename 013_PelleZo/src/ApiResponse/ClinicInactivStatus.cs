/*
 * Names one inactive status defined for a clinic.
 */
namespace PelleZo.ApiResponse
{
    public class ClinicInactivStatus
    {
        public string IdClinicInactivStatus { get; set; }
        public string IdClinic { get; set; }
        public string Name { get; set; }
    }
}

/*
 * Carries a patient status as an integer id and a display name.
 */
using PelleZo.ApiResponse;

namespace PelleZo.ApiResponse
{
    public class PatientStatus
    {
        public int IdPatientStatus { get; set; }
        public string Name { get; set; }
    }
}

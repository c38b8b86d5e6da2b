/*
 * Bundles an appointment with the employee shown as its practitioner.
 */
namespace PelleZo.ApiResponse
{
    public class AppointmentData
    {
        public Appointment Appointment { get; set; }       
        public Employee Practitioner { get; set; }
    }
}

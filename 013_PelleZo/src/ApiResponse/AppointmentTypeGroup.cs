/*
 * Describes an appointment type group by numeric id and name.
 */
namespace PelleZo.ApiResponse
{
    public class AppointmentTypeGroup
    {
        public int IdAppointmentTypeGroup { get; set; }

        public string Name { get; set; }
    }
}

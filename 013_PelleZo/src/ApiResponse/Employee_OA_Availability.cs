using System;

namespace PelleZo.ApiResponse
{
    /// <summary>
    /// Time window in which a practitioner can be booked online for an appointment type and room.
    /// EndDate is null for an open end; IdRepeatingTime is null when the window does not repeat.
    /// </summary>
    public class Employee_OA_Availability
    {
        public string IdAvailability { get; set; }
        public string IdEmployee { get; set; }
        public string IdClinic { get; set; }
        public string IdClinicAppointmentType { get; set; }
        public string IdRoom { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime? EndDate { get; set; }
        public TimeSpan TimeFrom { get; set; }
        public TimeSpan TimeTo { get; set; }
        public int? IdRepeatingTime { get; set; }
        public string Remark { get; set; }
        public DateTime CreatedAt { get; set; }
    }
}

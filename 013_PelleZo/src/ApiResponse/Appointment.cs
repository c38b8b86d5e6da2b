/*
 * Holds an appointment of a person with an employee in a clinic room. It has a time span, active
 * and arrival flags, an optional online flag, and the linked Person and ClinicAppointmentType
 * objects.
 */
namespace PelleZo.ApiResponse
{
    public class Appointment
    {
        public string IdAppointment { get; set; }
        public string IdPerson { get; set; }
        public string IdEmployee { get; set; }
        public DateTime TimeFrom { get; set; }
        public DateTime TimeTo { get; set; }       
        public bool IsActive { get; set; }
        public bool DidPersonArrive { get; set; }
        public DateTime EntryDate { get; set; }
        public DateTime ModifyDate { get; set; }
        public DateTime Date { get; set; }
        public string Remark { get; set; }
        public string IdClinic { get; set; }
        public string IdRoom { get; set; }
        public string IdClinicAppointmentType { get; set; }
        public bool? IsOnline { get; set; }

        public Person Person { get; set; }

        public ClinicAppointmentType ClinicAppointmentType { get; set; }

        /// <summary>
        /// Shallow copy via MemberwiseClone: the copy refers to the same Person and
        /// ClinicAppointmentType instances, so changing those objects through the copy also changes
        /// them for the original.
        /// </summary>
        public Appointment Clone()
        {
            return (Appointment)this.MemberwiseClone();
        }
    }
}

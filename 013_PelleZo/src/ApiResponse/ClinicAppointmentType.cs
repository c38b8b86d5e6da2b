/*
 * Describes an appointment type offered by a clinic: name, duration, optional colour and group,
 * and active and recall flags.
 */
using System;
namespace PelleZo.ApiResponse
{
    public class ClinicAppointmentType
    {
        public string IdClinicAppointmentType { get; set; }
        public string IdClinic { get; set; }
        public int Duration { get; set; }
        /// <summary>
        /// A nullable int; null means no colour is set.
        /// </summary>
        public int? Colour { get; set; }
        public bool IsActive { get; set; }
        public string Name { get; set; }
        public DateTime? EntryDate { get; set; }
        public int? IdAppointmentTypeGroup { get; set; }
        public bool IsRecallPossible { get; set; }
    }
}

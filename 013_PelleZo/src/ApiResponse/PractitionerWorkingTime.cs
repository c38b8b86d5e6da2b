/*
 * Describes one working-time block of an employee in a room and clinic. It holds a date, start and
 * end times, a remark, an integer colour, a title, and an IdWorkingTimeHeader string.
 */
using System;

namespace PelleZo.ApiResponse
{
    public class PractitionerWorkingTime 
    {
        public string IdPractitionerWorkingTime { get; set; }
        public string IdEmployee { get; set; }
        public string IdRoom { get; set; }
        public string IdClinic { get; set; }
        public DateTime Date { get; set; }
        public DateTime TimeFrom { get; set; }
        public DateTime TimeTo { get; set; }
        public string Remark { get; set; }
        public DateTime EntryDate { get; set; }
        public DateTime ModificationDate { get; set; }
        public int Colour { get; set; }
        public string IdWorkingTimeHeader { get; set; }
        public string Title { get; set; }
    }
}

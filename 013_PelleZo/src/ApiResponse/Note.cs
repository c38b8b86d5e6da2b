/*
 * Carries a note for a clinic. It can point to a person, treatment and employee, and has a
 * priority and type, optional due and finished dates, and the note text.
 */
using PelleZo.ApiResponse;
using System;
using System.ComponentModel.DataAnnotations;

namespace PelleZo.ApiResponse
{
    public class Note
    {
        public int IdNote { get; set; }
        /// <summary>
        /// Because of the [Required] attribute, DataAnnotations validation rejects a note whose
        /// IdClinic is null or empty.
        /// </summary>
        [Required]
        public string IdClinic { get; set; }
        public string IdPerson { get; set; } //wichtig: wenn ein Eintrag gelöscht wird, geht auch der Link zum zugehörigen Patientenstamm verloren
        public string IdTreatment { get; set; }
        public string IdEmployee { get; set; }
        public int IdPriority { get; set; }
        public int IdClinicNoteType { get; set; }
        public DateTime? DateToDo { get; set; }
        public DateTime? FinishedDate { get; set; }
        public DateTime EntryDate { get; set; }
        /// <summary>
        /// Text and UserInitials start as empty strings, so a new note holds no null there until a
        /// caller assigns one.
        /// </summary>
        public string Text { get; set; } = string.Empty;
        public string UserInitials { get; set; } = string.Empty;
        public Treatment Treatment { get; set; }
    }
}

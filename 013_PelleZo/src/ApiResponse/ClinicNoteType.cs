/*
 * Defines a clinic's note type with a name, an integer colour and a priority.
 */
namespace PelleZo.ApiResponse
{
    public class ClinicNoteType
    {
        public int IdClinicNoteType { get; set; }
        public string IdClinic { get; set; }
        public string Name { get; set; }
        public int Colour { get; set; }
        public int Priority { get; set; }
    }
}

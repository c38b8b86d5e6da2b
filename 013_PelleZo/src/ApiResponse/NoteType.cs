/*
 * Carries a note type with a name, an integer colour and an integer priority, plus a translation
 * record that gives the type's name for one language id.
 */
using PelleZo.ApiResponse;
using System.ComponentModel.DataAnnotations;

namespace PelleZo.ApiResponse
{
    public class NoteType
    {
        public int IdNoteType { get; set; }
        public string Name { get; set; }
        public int Colour { get; set; }
        public int Priority { get; set; }
    }
    public class NoteTypeTranslation
    {
        public string IdNoteType { get; set; }
        public int IdLanguage { get; set; }
        public string Name { get; set; }

    }
}

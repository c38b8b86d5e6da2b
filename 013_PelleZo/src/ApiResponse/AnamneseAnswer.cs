/*
 * Stores a person's answer to one anamnese question as text, with an optional yes/no value and an
 * optional modification date.
 */
namespace PelleZo.ApiResponse
{
    public class AnamneseAnswer
    {
        public string IdAnamneseAnswer { get; set; }
        public string IdAnamneseQuestion { get; set; }
        public string IdPerson { get; set; }
        public string Answer { get; set; }
        public bool? YesNo { get; set; }
        public DateTime? ModificationDate { get; set; }
    }
}

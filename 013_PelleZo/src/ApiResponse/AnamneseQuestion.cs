/*
 * Describes one clinic's anamnese question by its text, colour, critical flag and sort position.
 * Flags mark whether it is yes/no or takes an additional answer, and it can carry a subquestion.
 */
namespace PelleZo.ApiResponse
{
    public class AnamneseQuestion
    {
        public string IdAnamneseQuestion { get; set; }
        public string IdClinic { get; set; } 
        public string Question { get; set; }
        public int Colour { get; set; }
        public bool IsCritical { get; set; }
        public int Position { get; set; }
        public bool IsYesNo { get; set; }
        public bool HasAdditionalAnswer { get; set; }
        public string Subquestion { get; set; }
    }
}

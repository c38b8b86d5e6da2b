/*
 * Carries a treatment status with a name and an integer colour, plus translations that give that
 * name for each language id.
 */
namespace PelleZo.ApiResponse
{
    public class TreatmentStatus
    {            
        public int IdTreatmentStatus { get; set; }
        public string Name { get; set; }//ext Table
        public int Colour { get; set; }
    }
    public class TreatmentStatusTranslation
    {
        public string IdTreatmentStatus { get; set; }
        public int IdLanguage { get; set; }
        public string Name { get; set; }
    }
}

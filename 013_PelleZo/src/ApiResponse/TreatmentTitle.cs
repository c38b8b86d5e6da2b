/*
 * Carries a treatment title as a string id and a name.
 */
namespace PelleZo.ApiResponse
{
    public class TreatmentTitle
    {
        public string IdTreatmentTitle { get; set; }
        public string Name { get; set; }
    }
}

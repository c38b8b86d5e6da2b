/*
 * Carries a titled treatment set group with an order number, tied to a clinic and an article
 * catalog.
 */
namespace PelleZo.ApiResponse
{
    public class TreatmentSetGroup
    {
        public string IdTreatmentSetGroup { get; set; }
        public string IdClinic { get; set; }
        public string Title { get; set; }
        public int OrderNo { get; set; }
        public string IdArticleCatalog { get; set; }
    }
}

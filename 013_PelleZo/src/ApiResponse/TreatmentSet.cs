/*
 * Describes one article entry in a treatment set: a quantity, an order number and the id of its
 * subgroup, plus the article's number and description.
 */
namespace PelleZo.ApiResponse
{
    public class TreatmentSet
    {
        public string IdTreatmentSet { get; set; }
        public string IdArticle { get; set; }
        public int Quantity { get; set; }
        public int OrderNo { get; set; }
        public string IdTreatmentSetSubgroup { get; set; }
        public string Description { get; set; }
        public string No { get; set; }
    }
}

/*
 * Carries a titled subgroup with an order number that refers to its treatment set group by id.
 */
namespace PelleZo.ApiResponse
{
    public class TreatmentSetSubGroup
    {
        public string IdTreatmentSetSubgroup { get; set; }
        public string IdTreatmentSetGroup { get; set; }
        public string Title { get; set; }
        public int OrderNo { get; set; }
    }
}

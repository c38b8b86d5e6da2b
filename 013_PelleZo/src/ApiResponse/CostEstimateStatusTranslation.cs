/*
 * Holds a status name for one language, keyed by a string Language rather than an int id.
 */
namespace PelleZo.ApiResponse
{
    public class CostEstimateStatusTranslation
    {
        public string IdCostEstimateStatus { get; set; }
        public string Language { get; set; }
        public string Name { get; set; }
    }
}

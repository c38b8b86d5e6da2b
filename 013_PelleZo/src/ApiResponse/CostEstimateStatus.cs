/*
 * Describes a cost estimate status with its name and an integer colour.
 */
namespace PelleZo.ApiResponse
{
    public class CostEstimateStatus
    {
        public int IdCostEstimateStatus { get; set; }
        public string Name { get; set; }
        public int Colour { get; set; }
    }
}

/*
 * Describes a credit check status with a colour code and a description.
 */
namespace PelleZo.ApiResponse
{
    public class CreditCheckStatus
    {
        public int IdCreditCheckStatus { get; set; }
        public string ColourCode { get; set; }
        public string Description { get; set; }
    }
}

/*
 * Carries an invoice's new remain, paid amount and status id as a small result.
 */
namespace CalculationsService.CalcModel
{
    public class InvoiceChangedRemain
    {
        public decimal Remain { get; set; }
        public decimal PaidAmount { get; set; }
        public int IdInvoiceStatus { get; set; }
    }
}

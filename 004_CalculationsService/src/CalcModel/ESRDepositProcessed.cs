/*
 * Pairs a deposit with the invoice and person it was matched to, an error flag with its text, and
 * the resulting payment instruction.
 */
namespace CalculationsService.CalcModel
{
    public class ESRDepositProcessed
    {
        public ESRDeposit ESRDeposit { get; set; }
        public Invoice Invoice { get; set; }
        public Person Person { get; set; }
        public bool HasError { get; set; }
        public string ErrorText { get; set; }

        public PaymentInstruction PaymentInstruction { get; set; }
    }
}

/*
 * Result of PaymentInstructionManager: the chosen case, the amounts to book as invoice payment,
 * fee write-back, loss and advance, the invoice's new remain and status, and the invoice and
 * booking details as they stand after the payment.
 */
namespace CalculationsService.CalcModel
{
    public class PaymentInstruction
    {
        public Enums.PaymentCase Case { get; set; }
        public decimal BookReminderFeeBackAmount { get; set; }
        public decimal BookPPFeeBackAmount { get; set; }
        public decimal BookLossAmount { get; set; }
        public decimal InvoiceRemain { get; set; }
        public decimal BookInvoicePaymentAmount { get; set; }
        public decimal PaymentAmount { get; set; }
        public decimal BookPaymentInAdvance { get; set; }
        public Enums.InvoiceStatuses InvoiceStatus { get; set; }
        public Invoice InvoiceUpdatedByPayment { get; set; }
        public InvoiceBookingDetails IBDAfterPayment { get; set; }
    }
}

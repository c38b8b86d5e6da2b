/*
 * Wraps an invoice with its reminder and PP account balances and derives the remains that
 * PaymentInstructionManager compares a payment against. TotalRemain is the invoice's own Remain,
 * InvoiceNoCostRemain takes both fee balances off it, and PaidAmount is what was billed plus fees
 * minus what remains. ResetTotalBalanceTo0 zeroes the balances and marks the wrapped invoice Paid,
 * which changes the shared Invoice object itself.
 */
namespace CalculationsService.CalcModel
{
    public class InvoiceBookingDetails
    {
        public Invoice Invoice { get; set; }
        public decimal ReminderAccountBalance { get; set; }
        public decimal PPAccountBalance { get; set; }
        public decimal CalculatedInvoiceBalance { get; set; }
        public decimal CostsRemain
        {
            get
            {
                return ReminderAccountBalance + PPAccountBalance;
            }
        }
        public decimal TotalRemain
        {
            get
            {
                return Invoice.Remain;
            }
        }
        public decimal InvoiceNoCostRemain
        {
            get
            {
                return Invoice.Remain - ReminderAccountBalance - PPAccountBalance;
            }
        }
        public decimal PaidAmount
        {
            get
            {
                // Example: total 100, reminder cost 20, PP cost 10 and remain 40 give 90 paid.
                return Invoice.TotalAmount + Invoice.ReminderCost + Invoice.PPCost - TotalRemain;
            }
        }

        public InvoiceBookingDetails(Invoice invoice, decimal reminderAccountBalance, decimal pPAccountBalance, decimal invBalance)
        {
            Invoice = invoice;
            ReminderAccountBalance = reminderAccountBalance;
            PPAccountBalance = pPAccountBalance;
            CalculatedInvoiceBalance = invBalance;
        }

        public void ResetTotalBalanceTo0()
        {
            ReminderAccountBalance = decimal.Zero;
            PPAccountBalance = decimal.Zero;
            CalculatedInvoiceBalance = decimal.Zero;

            this.Invoice.Remain = decimal.Zero;
            this.Invoice.IdInvoiceStatus = (int)Enums.InvoiceStatuses.Paid;
        }
    }
}

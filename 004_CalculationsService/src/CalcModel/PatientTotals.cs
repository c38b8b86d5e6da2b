/*
 * Accumulates a patient's financial totals from lists of invoices, payments and prepayment
 * bookings. Each Calculate method sets one or two properties, and an empty list gives zero. The
 * two combining methods read earlier results, so CalculateAvailableAndOpenAmount needs the
 * prepayment total, back-booked and reserved sums set first, and CalculatePatientBalance needs the
 * invoice and payment totals.
 */
using System.Collections.Generic;
using System.Linq;

namespace CalculationsService.CalcModel
{
    public class PatientTotals
    {
        public decimal InvoicesTotal { get; set; }
        public decimal PrintedInvoicesTotal { get; set; }
        public decimal PaymentsTotal { get; set; }
        public decimal BookedPaymentsTotal { get; set; }
        public decimal Balance { get; set; }
        public decimal PatientBalance { get; set; }
        public decimal TotalPrepayments { get; set; }
        public decimal OpenPrepayments { get; set; }
        public decimal AvailablePrepayments { get; set; }
        public decimal ReservedPrepayments { get; set; }
        public decimal BookedPrepayments { get; set; }

        public void CalculateInvoicesTotal(List<Invoice> invoices)
        {
            InvoicesTotal = invoices.Sum(i => i.TotalAmount);
        }
        public void CalculatePrintedInvoicesTotal(List<Invoice> printedInvoices)
        {
            PrintedInvoicesTotal = printedInvoices.Sum(i => i.TotalAmount);
        }
        public void CalculatePaymentsTotal(List<Payment> payments)
        {
            PaymentsTotal = payments.Sum(p => p.PaymentAmount);
        }
        public void CalculateBookedPaymentsTotal(List<Payment> bookedPayments)
        {
            BookedPaymentsTotal = bookedPayments.Sum(p => p.PaymentAmount);
        }

        public void CalculatePrepaymentsTotal(List<Booking> prepayments)
        {
            TotalPrepayments = prepayments.Sum(p => p.Amount);
        }
        public void CalculateBackBookedPrepayments(List<Booking> prepayments)
        {
            BookedPrepayments = prepayments.Sum(p => p.Amount);
        }
        public void CalculateReservedPrepayments(List<Invoice> invoicesWithPrepayment)
        {
            // Invoices without a prepayment amount count as 0.
            ReservedPrepayments = invoicesWithPrepayment.Sum(p => p.PrepaymentAmount ?? 0);
        }

        public void CalculateAvailableAndOpenAmount()
        {
            // Example: total 500, back-booked 200 and reserved 100 give open 300 and available
            // 200.
            OpenPrepayments = TotalPrepayments - BookedPrepayments;
            AvailablePrepayments = OpenPrepayments - ReservedPrepayments;
        }

        public void CalculatePatientBalance(List<Booking> bookings)
        {
            // Takes the balance of the last booking in list order, or 0 for an empty list, so the
            // order of the list decides which balance is used.
            PatientBalance = bookings.LastOrDefault()?.Balance ?? 0;
            // Independent of PatientBalance: invoices 800 and payments 650 give 150 whatever the
            // bookings say.
            Balance = InvoicesTotal - PaymentsTotal;
        }

    }
}

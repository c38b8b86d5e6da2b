/*
 * Holds one numbered instalment of a plan: due date, amount, a paid flag, and the payment date and
 * payment id; PaymentDate is nullable, so an unpaid rate can leave it empty.
 */
using System;

namespace CalculationsService.CalcModel
{
    public class PartlyPaymentRate
    {
        public string IdPartlyPaymentRate { get; set; }
        public string IdPartlyPayment { get; set; }
        public int RateNo { get; set; }
        public DateTime Date { get; set; }
        public decimal Amount { get; set; }
        public bool Paid { get; set; }
        public DateTime? PaymentDate { get; set; }
        public string IdPayment { get; set; }
    }
}

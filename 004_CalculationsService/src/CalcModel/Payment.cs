/*
 * Holds one payment: amount, date, account code and links to person, clinic, employee user and an
 * optional invoice; PatientTotals sums PaymentAmount over lists of these.
 */
using System;

namespace CalculationsService.CalcModel
{
    public class Payment
    {
        public string IdPayment { get; set; }
        public string IdInvoice { get; set; }
        public decimal PaymentAmount { get; set; }
        public DateTime PaymentDate { get; set; }
        public int IdAccountCode { get; set; }
        public string IdPerson { get; set; }
        public string IdClinic { get; set; }
        public string IdEmployeeUser { get; set; }

        public int IdPaymentInt { get; set; }
        public int? IdInvoiceInt { get; set; }
        public int IdPersonInt { get; set; }
        public int IdClinicInt { get; set; }
        public int? IdEmployeeUserInt { get; set; }
    }
}

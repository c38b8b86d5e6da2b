/*
 * Describes an instalment plan for an invoice and treatment: the invoice and total amounts, the
 * number of rates, the interest, an EZ flag with an optional print date, and a remark. The plan
 * carries a list of PartlyPaymentRate rows, each with a rate number, a due date, an amount, a paid
 * flag and an optional payment date and payment id.
 */
using System;
using System.Collections.Generic;

namespace PelleZo.ApiResponse
{
    public class PartlyPayment
    {        
        public string IdPartlyPayment { get; set; }
        public string IdClinic { get; set; }
        public string IdPerson { get; set; }
        public string IdInvoice { get; set; }
        public string IdTreatment { get; set; }
        public DateTime EntryDate { get; set; }
        public decimal InvoiceAmount { get; set; }
        public decimal TotalAmount { get; set; }
        public int NumberOfRates { get; set; }
        public decimal Interes { get; set; }
        public bool EZ { get; set; }
        public DateTime? PrintEZDate { get; set; }
        public string Remark { get; set; }
        public string IdEmployeeUser { get; set; }
        /// <summary>
        /// Each PartlyPaymentRate in this list holds the IdPartlyPayment string of this plan.
        /// </summary>
        public List<PartlyPaymentRate> PartlyPaymentRates { get; set; }
    }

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

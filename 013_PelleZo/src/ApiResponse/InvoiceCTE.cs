/*
 * Holds one row of the reminder lists as plain properties. Most dates and fees are strings, so
 * sorting or adding them needs parsing first. Amount, Remain, Paid and RateAmount stay decimal,
 * and LastRate stays a nullable DateTime.
 */
using System;

namespace PelleZo.ApiResponse
{
    /// <summary>
    /// Flat row of an invoice and its person for the reminder lists; dates and fees are already
    /// formatted as text.
    /// </summary>
    public class InvoiceCTE
    {
        public string IdInvoice { get; set; }
        public string InvoiceDate { get; set; }
        public int Number { get; set; }
        public decimal Amount { get; set; }
        public decimal Remain { get; set; }
        public decimal Paid { get; set; }
        public string LastPayment { get; set; }
        public string Title { get; set; }
        public bool IsSelected { get; set; }
        public string Status { get; set; }
        public string PPCost { get; set; }
        public string PPContractDate { get; set; }
        public int ReminderNo { get; set; }
        public string ReminderCost { get; set; }
        public string LastName { get; set; }
        public string FirstName { get; set; }
        public string City { get; set; }
        public string Phone1 { get; set; }
        public string Phone2 { get; set; }
        public string Phone3 { get; set; }
        public string Email { get; set; }
        public string StopReminderUntil { get; set; }
        /// <summary>
        /// Unlike the string IdPerson, PersonNo is a nullable number and is null when the row
        /// carries none.
        /// </summary>
        public int? PersonNo { get; set; }
        public string IdPerson { get; set; }
        public DateTime? LastRate { get; set; }
        public decimal RateAmount { get; set; }
        public string BillAtText { get; set; }
    }
}

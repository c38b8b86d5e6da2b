/*
 * Carries one invoice between the API and the program as a plain property bag with no behaviour of
 * its own. Ids are strings, money is decimal, and optional values are nullable types, so null
 * stays distinct from zero or DateTime.MinValue.
 */
using System;
using System.Collections.Generic;

namespace PelleZo.ApiResponse
{
    /// <summary>
    /// An invoice (or cost estimate) of a treatment as the API sends it: the amounts the
    /// calculation model works on, plus display data such as Status, Person and the last payment.
    /// </summary>
    public class Invoice
    {
        public string IdInvoice { get; set; }
        public string IdTreatment { get; set; }
        public DateTime InvoiceDate { get; set; }
        public decimal InvoiceAmount { get; set; }
        public int ReminderNo { get; set; }
        public decimal ReminderCost { get; set; }
        public decimal PPCost { get; set; }
        public bool IsFactoring { get; set; }
        public decimal Remain { get; set; }
        public decimal PaidAmount { get; set; }
        public decimal Discount { get; set; }
        public decimal PointValue { get; set; }
        public string Remarks { get; set; }
        public string InvoiceTitle { get; set; }
        /// <summary>
        /// DateTo and DateFrom are not nullable, so an invoice without them holds DateTime.MinValue
        /// rather than null.
        /// </summary>
        public DateTime DateTo { get; set; }
        public DateTime DateFrom { get; set; }
        /// <summary>
        /// Holds a LicenseType value as an int: 1 is VT and 2 is HT; the default 0 matches neither.
        /// </summary>
        public int IdTariffType { get; set; }
        public string BillAtText { get; set; }
        public int IdRecipientType { get; set; }
        public string IdPersonGuarantor { get; set; }
        public string IdClinicAcceptorCompany { get; set; }
        public int InvoiceNumber { get; set; }
        public string IdPerson { get; set; }
        public string IdClinic { get; set; }
        public string IdEmployee { get; set; }
        /// <summary>
        /// Null means no prepayment was given, which is not the same as a prepayment of 0.
        /// </summary>
        public decimal? PrepaymentAmount { get; set; }
        public decimal TotalAmount { get; set; }
        public int IdInvoiceStatus { get; set; }
        public int? IdInvoiceDeliveryType { get; set; }
        public bool IsCostEstimate { get; set; }
        public int? IdCostEstimateStatus { get; set; }
        public bool PrintEmptyAmount { get; set; }
        public decimal? AmountOnQRform { get; set; }
        public bool WithPaymentFormular { get; set; }

        /// <summary>
        /// Nothing here keeps Status in step with IdInvoiceStatus, or CEStatus with
        /// IdCostEstimateStatus, so set each pair together.
        /// </summary>
        public InvoiceStatus Status { get; set; }
        public CostEstimateStatus CEStatus { get; set; }
        public Person Person { get; set; }
        /// <summary>
        /// Lines stays null until it is assigned, so code that loops over it needs a null check.
        /// </summary>
        public List<TreatmentLine> Lines { get; set; }
        public DateTime? LastPaymentDate { get; set; }
        public DateTime? PPContractDate { get; set; }
        public decimal RateAmount { get; set; }
        public bool IsSelected { get; set; }
    }
}

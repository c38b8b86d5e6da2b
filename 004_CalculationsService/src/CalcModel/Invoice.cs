/*
 * Holds one invoice's amounts, fees, status and links to treatment, person, clinic, employee and
 * guarantor, each link kept as a string id and a separate int id. Remain, PaidAmount and
 * IdInvoiceStatus are the fields a payment changes: InvoiceBookingDetails reads Remain, and
 * PaymentInstructionManager overwrites Remain and status and adds to PaidAmount.
 */
using System;

namespace CalculationsService.CalcModel
{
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
        public DateTime DateTo { get; set; }
        public DateTime DateFrom { get; set; }
        public int IdTariffType { get; set; }
        public string BillAtText { get; set; }
        public int IdRecipientType { get; set; }
        public string IdPersonGuarantor { get; set; }
        public int InvoiceNumber { get; set; }
        public string IdPerson { get; set; }
        public string IdClinic { get; set; }
        public string IdEmployee { get; set; }
        /// <summary>
        /// Null means no prepayment; PatientTotals counts it as 0 when it sums reserved
        /// prepayments.
        /// </summary>
        public decimal? PrepaymentAmount { get; set; }
        public decimal TotalAmount { get; set; }
        /// <summary>
        /// Holds an Enums.InvoiceStatuses value cast to int.
        /// </summary>
        public int IdInvoiceStatus { get; set; }

        /// <summary>
        /// These are independent settable properties; nothing in this class keeps them in step with
        /// the string ids above.
        /// </summary>
        public int IdInvoiceInt { get; set; }
        public int IdTreatmentInt { get; set; }
        public int IdPersonInt { get; set; }
        public int IdClinicInt { get; set; }
        public int? IdEmployeeInt { get; set; }
        public int? IdPersonGuarantorInt { get; set; }
        public int InvoiceNumberInt { get; set; }


        public byte[] RowVersion { get; set; }

        public bool IsCostEstimate { get; set; }
        public int? IdCostEstimateStatus { get; set; }

        public bool PrintEmptyAmount { get; set; }
        public decimal? AmountOnQRform { get; set; }


    }
}

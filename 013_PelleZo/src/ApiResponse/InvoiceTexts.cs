using System;

namespace PelleZo.ApiResponse
{
    /// <summary>
    /// Texts printed on an invoice: patient and recipient address, insurance data and the free
    /// invoice text.
    /// </summary>
    public class InvoiceTexts
    {
        public string IdInvoice { get; set; }
        public string PatFirstName { get; set; }
        public string PatLastName { get; set; }
        public string PatientExtraName { get; set; }
        public string PatAddress { get; set; }
        public string PatPLC { get; set; }
        public string PatCity { get; set; }
        public string PatIdCountry { get; set; }
        public int PatPersonNo { get; set; }
        public string RecFirstName { get; set; }
        public string RecLastName { get; set; }
        public string RecExtraName { get; set; }
        public string RecAddress { get; set; }
        public string RecPLC { get; set; }
        public string RecCity { get; set; }
        public string RecIdCountry { get; set; }
        /// <summary>
        /// Null when the recipient is not a person (a company, or none chosen).
        /// </summary>
        public int? RecPersonNo { get; set; }
        public string InsuranceExtraName { get; set; }
        public string InsuranceNo { get; set; }
        public DateTime? InsuranceDate { get; set; }
        public string PaymentCondition { get; set; }
        public string InvoiceText { get; set; }
    }
}

/*
 * Holds one deposit record: value and booking dates, amount and currency, reference, an optional
 * acceptance date, payer name and address, and the invoice and person it may be matched to, with
 * ids in string and int form.
 */
using System;

namespace CalculationsService.CalcModel
{
    public class ESRDeposit
    {
        public string IdESRDeposit { get; set; }
        public int IdESRDepositInt { get; set; }

        public string IdESRHeader { get; set; }
        public int IdESRHeaderInt { get; set; }

        public DateTime ValueDate { get; set; }
        public decimal Amount { get; set; }
        public string Currency { get; set; }
        /// <summary>
        /// Nullable, so the indicator can be left unset as well as true or false.
        /// </summary>
        public bool? CrOrDbtIndicator { get; set; }
        public string Reference { get; set; }
        public string IdInvoice { get; set; }
        public int? IdInvoiceInt { get; set; }

        public bool IsResolved { get; set; }

        public string IdPerson { get; set; }
        public int? IdPersonInt { get; set; }

        public DateTime BookingDate { get; set; }
        public DateTime? AcceptanceDate { get; set; }

        public string Name { get; set; }
        public string Address { get; set; }
        public int PatientNo { get; set; }
        public string DocId { get; set; }
        public int DocIdInt { get; set; }
    }
}

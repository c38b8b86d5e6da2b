/*
 * Holds one ledger booking: amount, booking and entry dates, booking case, two account codes, the
 * running Balance and links to invoice, person, clinic, employee user and payment, each kept as a
 * string id and as a separate int id.
 */
using System;

namespace CalculationsService.CalcModel
{
    public class Booking
    {
        public string IdBooking { get; set; }
        public DateTime BookingDate { get; set; }
        public decimal Amount { get; set; }
        public int IdBookingCase { get; set; }
        public DateTime EntryDate { get; set; }
        public string IdInvoice { get; set; }
        public string IdPerson { get; set; }
        public string IdClinic { get; set; }
        public int IdAccountCode1 { get; set; }
        public int IdAccountCode2 { get; set; }
        public string IdEmployeeUser { get; set; }
        public string IdPayment { get; set; }
        public string Remarks { get; set; }
        /// <summary>
        /// PatientTotals.CalculatePatientBalance reads Balance from the last booking of a list, so
        /// this value is treated as a running total.
        /// </summary>
        public decimal Balance { get; set; }

        public int IdBookingInt { get; set; }
        public int IdPersonInt { get; set; }
        public int IdClinicInt { get; set; }
        public int? IdInvoiceInt { get; set; }
        public int? IdPaymentInt { get; set; }
        public int? IdEmployeeUserInt { get; set; }
    }
}

/*
 * Carries one booking entry as a flat record: its identifiers, booking and entry dates, amount,
 * the Balance, Plus and Minus figures, and display texts such as the booking case name, invoice
 * number and account code descriptions. The type has no behaviour, and every member is an
 * auto-property that starts at its type's default value.
 */
using System;

namespace PelleZo.ApiResponse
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
        /// <summary>
        /// Both account code ids are non-nullable ints, so an unset value reads as 0 rather than
        /// null.
        /// </summary>
        public int IdAccountCode1 { get; set; }
        public int IdAccountCode2 { get; set; }
        public string IdEmployeeUser { get; set; }
        public string IdPayment { get; set; }
        public string Remarks { get; set; }
        public byte[] RowVersion { get; set; }
        public decimal Balance { get; set; }
        public decimal Plus { get; set; }
        public decimal Minus { get; set; }
        public string BookingCaseName { get; set; }
        public string InvoiceNumber { get; set; }
        public string ClinicBookingAccountNDescription1 { get; set; }
        public string ClinicBookingAccountCode1 { get; set; }
        public string ClinicBookingAccountNDescription2 { get; set; }
        public string ClinicBookingAccountCode2 { get; set; }
        public string AccountCode1Name { get; set; }
        public string AccountCode2Name { get; set; }
        public string AccountButtonName { get; set; }
    }
}

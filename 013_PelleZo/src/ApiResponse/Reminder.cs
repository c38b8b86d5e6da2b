/*
 * Describes a reminder for an invoice: its reminder number and optional date, the remaining
 * invoice amount, optional earlier costs, and the cost of the new reminder. It also holds the
 * notification type and the recipient's address, email and phone.
 */
using System;

namespace PelleZo.ApiResponse
{
    public class Reminder
    {
        public string IdInvoice { get; set; }
        public int ReminderNo { get; set; }
        public DateTime? ReminderDate { get; set; }
        public decimal InvoiceRemain { get; set; }
        public decimal? PPCost { get; set; }
        public decimal? ReminderCost { get; set; }
        public decimal NewReminderCost { get; set; }
        public string NotificationType { get; set; }
        public string Address { get; set; }
        public string PLC { get; set; }
        public string City { get; set; }
        public string Country { get; set; }
        public string Email { get; set; }
        public string Phone { get; set; }
    }
}

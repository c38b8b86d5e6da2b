/*
 * Builds new, unsaved double-entry booking records for the stages of an invoice: the treatment
 * charge, payments, reminders and reminder fees, partial-payment interest, loss differences,
 * advance payments and their transfer onto an invoice, and reversals. Each method fills a new
 * CalcModel.Booking from the invoice, payment or booking passed in and returns it, with no state
 * shared between calls. IdAccountCode1 is the side whose balance rises and IdAccountCode2 the side
 * whose balance falls, as CalculationsManager.CalculateBalanceOnActiveAccount sums them. So
 * charges put PATIENT first and payments put it second. IdBooking is set to an empty string in
 * every method except StornoBooking.
 */
using static Enums;
using System;
using System.Collections.Generic;
using System.Linq;
using SELRELIA.Translations;
using System.Resources;

namespace CalculationsService
{
    public class BookingFactory : IBookingFactory
    {
        /// <summary>
        /// Creates the treatment charge for the full invoice TotalAmount, dated on the invoice
        /// date, with PATIENT as the rising account. The other account is picked by the lowest
        /// CatalogCode among the lines, so with mixed catalogs only the catalog with the smallest
        /// code counts. Any code not listed falls back to TREATMENT_Dentist. Min over an empty
        /// lines list yields no code, so lines needs at least one entry.
        /// </summary>
        public CalcModel.Booking InitialBooking(CalcModel.Invoice invoice, List<CalcModel.Line> lines)
        {
            // EntryDate records the moment the booking is created, while BookingDate carries the
            // accounting date with the time part stripped.
            CalcModel.Booking b = new CalcModel.Booking()
            {
                IdBooking = "",
                EntryDate = DateTime.Now,
                Amount = invoice.TotalAmount,
                IdBookingCase = (int)BookingCase.TREATMENT,
                BookingDate = invoice.InvoiceDate.Date,
                IdInvoice = invoice.IdInvoice,
                IdPerson = invoice.IdPerson,
                IdClinic = invoice.IdClinic,

                IdInvoiceInt = invoice.IdInvoiceInt,
                IdClinicInt = invoice.IdClinicInt,
                IdPersonInt = invoice.IdPersonInt,
                IdEmployeeUserInt = invoice.IdEmployeeInt,

                IdAccountCode1 = (int)AccountCode.PATIENT,
                IdAccountCode2 = (int)lines.Min(x => x.CatalogCode) switch
                {
                    (int)ArticleCatalogs.DENTOTAR => (int)AccountCode.TREATMENT_Dentist,
                    (int)ArticleCatalogs.DHTarif => (int)AccountCode.TREATMENT_Dentist,
                    (int)ArticleCatalogs.LaborTarif => (int)AccountCode.TREATMENT_Laboratory,
                    (int)ArticleCatalogs.DENTTarif => (int)AccountCode.TREATMENT_Dentist,
                    (int)ArticleCatalogs.Artikel => (int)AccountCode.TREATMENT_Artikel,
                    _ => (int)AccountCode.TREATMENT_Dentist,
                },
                //if all treatments are from catalog DENTOTAR --> account code 14;
                //if all treatments are from catalog DHTariff or DENTTariff --> account code 14;
                //if all treatments are from catalog LaborTariff --> account code 16;
                IdEmployeeUser = invoice.IdEmployee,
                IdPayment = null
            };
            return b;
        }
        /// <summary>
        /// Returns the treatment charge followed by a payment against it, in that order. The
        /// payment has PATIENT as its falling account, so summed with the charge the patient
        /// balance becomes TotalAmount minus PaymentAmount. For example, 250 charged and 250 paid
        /// leaves 0, which CalculateInvoicePaymentStatusFromBalance maps to Paid.
        /// </summary>
        public List<CalcModel.Booking> PrintAndPayInvoice(CalcModel.Invoice invoice, List<CalcModel.Line> lines, CalcModel.Payment payment)
        {
            List<CalcModel.Booking> bookings = new List<CalcModel.Booking>()
            {
                InitialBooking(invoice, lines)
            };

            // IdPerson and the rising account come from the payment, while the integer ids and
            // employee come from the invoice. BookingDate is the payment date rather than today.
            CalcModel.Booking p = new CalcModel.Booking()
            {
                IdBooking = "",
                EntryDate = DateTime.Now,
                Amount = payment.PaymentAmount,
                IdBookingCase = (int)BookingCase.Payment,
                BookingDate = payment.PaymentDate.Date,
                IdInvoice = invoice.IdInvoice,
                IdPerson = payment.IdPerson,
                IdClinic = invoice.IdClinic,

                IdInvoiceInt = invoice.IdInvoiceInt,
                IdClinicInt = invoice.IdClinicInt,
                IdPersonInt = invoice.IdPersonInt,
                IdEmployeeUserInt = invoice.IdEmployeeInt,
                IdPaymentInt = payment.IdPaymentInt,

                IdAccountCode1 = payment.IdAccountCode,
                IdAccountCode2 = (int)AccountCode.PATIENT,

                IdEmployeeUser = invoice.IdEmployee,
                IdPayment = payment.IdPayment
            };
            bookings.Add(p);
            return bookings;
        }
        /// <summary>
        /// Charges a reminder amount to the patient, dated today. Remarks append the next reminder
        /// number to the given text, so ReminderNo 1 with text "Reminder" gives "Reminder 2".
        /// ReminderNo itself is not changed here.
        /// </summary>
        public CalcModel.Booking BookingReminder(CalcModel.Invoice invoice, decimal ReminderAmount, string reminderText)
        {
            CalcModel.Booking b = new CalcModel.Booking()
            {
                IdBooking = "",
                EntryDate = DateTime.Now,
                Amount = ReminderAmount,
                IdBookingCase = (int)BookingCase.REMINDER,
                BookingDate = DateTime.Today,
                IdInvoice = invoice.IdInvoice,
                IdPerson = invoice.IdPerson,
                IdClinic = invoice.IdClinic,

                IdInvoiceInt = invoice.IdInvoiceInt,
                IdClinicInt = invoice.IdClinicInt,
                IdPersonInt = invoice.IdPersonInt,
                IdEmployeeUserInt = invoice.IdEmployeeInt,

                IdAccountCode1 = (int)AccountCode.PATIENT,
                IdAccountCode2 = (int)AccountCode.REMINDER,
                IdEmployeeUser = invoice.IdEmployee,
                IdPayment = null,
                Remarks = $"{reminderText} {invoice.ReminderNo + 1}"
            };
            return b;
        }
        /// <summary>
        /// Uses the same booking case and accounts as BookingReminder, but for the fee amount and
        /// without remarks, so both reminder bookings land on the REMINDER account.
        /// </summary>
        public CalcModel.Booking BookingReminderFee (CalcModel.Invoice invoice, decimal amount)
        {
            CalcModel.Booking b = new CalcModel.Booking()
            {
                IdBooking = "",
                EntryDate = DateTime.Now,
                Amount = amount,
                IdBookingCase = (int)BookingCase.REMINDER,
                BookingDate = DateTime.Today,
                IdInvoice = invoice.IdInvoice,
                IdPerson = invoice.IdPerson,
                IdClinic = invoice.IdClinic,

                IdInvoiceInt = invoice.IdInvoiceInt,
                IdClinicInt = invoice.IdClinicInt,
                IdPersonInt = invoice.IdPersonInt,
                IdEmployeeUserInt = invoice.IdEmployeeInt,

                IdAccountCode1 = (int)AccountCode.PATIENT,
                IdAccountCode2 = (int)AccountCode.REMINDER,

                IdEmployeeUser = invoice.IdEmployee,
                IdPayment = null
            };
            return b;
        }
        /// <summary>
        /// Charges partial-payment interest to the patient for this invoice, dated today, against
        /// the PP_Interst account.
        /// </summary>
        public CalcModel.Booking BookingInterest (CalcModel.Invoice invoice, decimal interest)
        {
            CalcModel.Booking b = new CalcModel.Booking()
            {
                IdBooking = "",
                EntryDate = DateTime.Now,
                Amount = interest,
                IdBookingCase = (int)BookingCase.PPINTEREST,
                BookingDate = DateTime.Today,
                IdInvoice = invoice.IdInvoice,
                IdPerson = invoice.IdPerson,
                IdClinic = invoice.IdClinic,

                IdInvoiceInt = invoice.IdInvoiceInt,
                IdClinicInt = invoice.IdClinicInt,
                IdPersonInt = invoice.IdPersonInt,
                IdEmployeeUserInt = invoice.IdEmployeeInt,

                IdAccountCode1 = (int)AccountCode.PATIENT,
                IdAccountCode2 = (int)AccountCode.PP_Interst,

                IdEmployeeUser = invoice.IdEmployee,
                IdPayment = null
            };
            return b;
        }

        /// <summary>
        /// Overload that builds the same interest booking from a partly-payment record, taking its
        /// amount from Interes and its ids from that record.
        /// </summary>
        public CalcModel.Booking BookingInterest(CalcModel.PartlyPayment partlyPayment)
        {
            CalcModel.Booking b = new CalcModel.Booking()
            {
                IdClinicInt = partlyPayment.IdClinicInt,
                IdInvoiceInt = partlyPayment.IdInvoiceInt,
                IdPersonInt = partlyPayment.IdPersonInt,

                IdBooking = "",
                EntryDate = DateTime.Now,
                Amount = partlyPayment.Interes,
                IdBookingCase = (int)BookingCase.PPINTEREST,
                BookingDate = DateTime.Today,
                IdInvoice = partlyPayment.IdInvoice,
                IdPerson = partlyPayment.IdPerson,
                IdClinic = partlyPayment.IdClinic,

                IdAccountCode1 = (int)AccountCode.PATIENT,
                IdAccountCode2 = (int)AccountCode.PP_Interst,

                IdEmployeeUser = partlyPayment.IdEmployeeUser,
                IdPayment = null
            };
            return b;
        }

        /// <summary>
        /// Books a difference against LOSS_Difference with PATIENT as the rising account, dated
        /// today. A positive difference therefore raises the patient balance and a negative one
        /// lowers it.
        /// </summary>
        public CalcModel.Booking BookingDifference(CalcModel.Invoice invoice, decimal difference)
        {
            CalcModel.Booking b = new CalcModel.Booking()
            {
                IdBooking = "",
                EntryDate = DateTime.Now,
                Amount = difference,
                IdBookingCase = (int)BookingCase.LOSS,
                BookingDate = DateTime.Today,
                IdInvoice = invoice.IdInvoice,
                IdPerson = invoice.IdPerson,
                IdClinic = invoice.IdClinic,

                IdInvoiceInt = invoice.IdInvoiceInt,
                IdClinicInt = invoice.IdClinicInt,
                IdPersonInt = invoice.IdPersonInt,
                IdEmployeeUserInt = invoice.IdEmployeeInt,

                IdAccountCode1 = (int)AccountCode.PATIENT,
                IdAccountCode2 = (int)AccountCode.LOSS_Difference,
                IdEmployeeUser = invoice.IdEmployee,
                IdPayment = null
            };
            return b;
        }
        /// <summary>
        /// Records money received before any invoice exists, so IdInvoice is null. The amount moves
        /// from the payment's own account to PATIENT_ADVANCE_payment. The amount comes from
        /// paymentAmount, not payment.PaymentAmount, so the two can differ.
        /// </summary>
        public CalcModel.Booking PaymentInAdvance(CalcModel.Payment payment, decimal paymentAmount, string remark = "")
        {
            CalcModel.Booking b = new CalcModel.Booking()
            {
                IdPaymentInt = payment.IdPaymentInt,
                IdInvoiceInt = payment.IdInvoiceInt,
                IdClinicInt = payment.IdClinicInt,
                IdPersonInt = payment.IdPersonInt,

                IdBooking = "",
                EntryDate = DateTime.Now,
                Amount = paymentAmount,
                IdBookingCase = (int)BookingCase.ADVANCE,
                BookingDate = DateTime.Today,
                IdInvoice = null,
                IdPerson = payment.IdPerson,
                IdClinic = payment.IdClinic,

                IdAccountCode1 = payment.IdAccountCode,
                IdAccountCode2 = (int)AccountCode.PATIENT_ADVANCE_payment,
                IdEmployeeUser = payment.IdEmployeeUser,
                IdPayment = payment.IdPayment,

                Remarks = remark
            };
            return b;
        }

        /// <summary>
        /// Moves the invoice's prepayment from the advance account to the patient side. PATIENT is
        /// the falling account, so the patient balance drops by PrepaymentAmount. PrepaymentAmount
        /// must have a value, because .Value on an empty nullable throws InvalidOperationException.
        /// </summary>
        public CalcModel.Booking PaymentInAdvanceBackBooking(CalcModel.Invoice invoice)
        {
            CalcModel.Booking b = new CalcModel.Booking()
            {
                IdBooking = "",
                BookingDate = DateTime.Today,
                Amount = invoice.PrepaymentAmount.Value,
                IdBookingCase = (int)BookingCase.BACKADVANCE,
                EntryDate = DateTime.Now,
                IdInvoice = invoice.IdInvoice,

                IdInvoiceInt = invoice.IdInvoiceInt,
                IdClinicInt = invoice.IdClinicInt,
                IdPersonInt = invoice.IdPersonInt,
                IdEmployeeUserInt = invoice.IdEmployeeInt,

                IdPerson = invoice.IdPerson,
                IdClinic = invoice.IdClinic,

                IdAccountCode1 = (int)AccountCode.PATIENT_ADVANCE_payment,
                IdAccountCode2 = (int)AccountCode.PATIENT,

                IdEmployeeUser = invoice.IdEmployee,
                IdPayment = null
            };

            return b;
        }

        /// <summary>
        /// Builds the same payment booking as the second entry of PrintAndPayInvoice, adding the
        /// given remarks, for paying an invoice on its own.
        /// </summary>
        public CalcModel.Booking PaymentInvoice(CalcModel.Invoice invoice, CalcModel.Payment payment, string remarks)
        {
            CalcModel.Booking p = new CalcModel.Booking()
            {
                IdBooking = "",
                EntryDate = DateTime.Now,
                Amount = payment.PaymentAmount,
                IdBookingCase = (int)BookingCase.Payment,
                BookingDate = payment.PaymentDate.Date,
                IdInvoice = invoice.IdInvoice,
                IdPerson = payment.IdPerson,
                IdClinic = invoice.IdClinic,

                IdInvoiceInt = invoice.IdInvoiceInt,
                IdClinicInt = invoice.IdClinicInt,
                IdPersonInt = invoice.IdPersonInt,
                IdEmployeeUserInt = invoice.IdEmployeeInt,
                IdPaymentInt = payment.IdPaymentInt,

                IdAccountCode1 = payment.IdAccountCode,
                IdAccountCode2 = (int)AccountCode.PATIENT,

                IdEmployeeUser = invoice.IdEmployee,
                IdPayment = payment.IdPayment,
                Remarks = remarks
            };

            return p;
        }

        /// <summary>
        /// Builds a reversal with the same accounts and booking case but the negated amount, so an
        /// original and its reversal together add nothing to any balance. For example, 80 booked
        /// and -80 reversed sum to 0 on both accounts. The reversal is dated today and carries the
        /// storno remark from Resources.
        /// </summary>
        public CalcModel.Booking StornoBooking(CalcModel.Booking booking)
        {
            CalcModel.Booking b = new CalcModel.Booking()
            {
                //IDBooking is not set --> we want exactly the same id in storno booking
                //we want to make possible DELETE operations for storno booking
                //and deletes are deleting the last added booking -> it must has the same id as the original booking
                EntryDate = DateTime.Now,
                Amount = (-1) * booking.Amount,
                BookingDate = DateTime.Today,
                IdInvoice = booking.IdInvoice,
                IdAccountCode1 = booking.IdAccountCode1,
                IdAccountCode2 = booking.IdAccountCode2,
                IdPerson = booking.IdPerson,
                IdBookingCase = booking.IdBookingCase,
                IdClinic = booking.IdClinic,

                IdClinicInt = booking.IdClinicInt,

                IdPayment = booking.IdPayment,
                Remarks = Resources.stornoBooking,

                IdInvoiceInt = booking.IdInvoiceInt,
                IdPersonInt = booking.IdPersonInt,
                IdBookingInt = booking.IdBookingInt,
                IdPaymentInt = booking.IdPaymentInt,
                IdEmployeeUserInt = booking.IdEmployeeUserInt
            };
            return b;
        }
    }
}

using System.Collections.Generic;
using CalculationsService.CalcModel;

namespace CalculationsService;

/// <summary>
/// Factory for creating invoice bookings and payment bookings.
/// </summary>
public interface IBookingFactory
{
    /// <summary>
    /// Creates the initial booking for an invoice (from invoice and lines).
    /// </summary>
    Booking InitialBooking(Invoice invoice, List<Line> lines);

    /// <summary>
    /// Creates bookings for invoice print/pay (invoice + related payments).
    /// </summary>
    List<Booking> PrintAndPayInvoice(Invoice invoice, List<Line> lines, Payment payment);

    /// <summary>
    /// Creates a payment-in-advance-back booking for an invoice.
    /// </summary>
    Booking PaymentInAdvanceBackBooking(Invoice invoice);

    /// <summary>
    /// Creates an interest booking for an invoice.
    /// </summary>
    Booking BookingInterest(Invoice invoice, decimal interest);

    /// <summary>
    /// Creates a reminder fee booking for an invoice.
    /// </summary>
    Booking BookingReminderFee(Invoice invoice, decimal amount);

    /// <summary>
    /// Creates a difference booking for an invoice.
    /// </summary>
    Booking BookingDifference(Invoice invoice, decimal difference);

    /// <summary>
    /// Creates a reminder booking for an invoice.
    /// </summary>
    Booking BookingReminder(Invoice invoice, decimal amount, string reminderText);

    /// <summary>
    /// Creates a storno (reversal) booking for an existing booking.
    /// </summary>
    Booking StornoBooking(Booking booking);

    /// <summary>
    /// Creates an interest booking for a partly payment.
    /// </summary>
    Booking BookingInterest(PartlyPayment partlyPayment);

    /// <summary>
    /// Creates a payment booking for an invoice.
    /// </summary>
    Booking PaymentInvoice(Invoice invoice, Payment payment, string remark = "");

    /// <summary>
    /// Creates a payment-in-advance booking with specified amount.
    /// </summary>
    Booking PaymentInAdvance(Payment payment, decimal paymentAmount, string remark = "");
}

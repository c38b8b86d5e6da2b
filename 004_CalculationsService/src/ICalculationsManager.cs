using System.Collections.Generic;
using CalculationsService.CalcModel;
using static Enums;

namespace CalculationsService;

/// <summary>
/// Contract for the invoice arithmetic of the billing service: the balance is derived from the
/// invoice's bookings, and the payment status is derived from that balance, so a new balance should
/// be calculated before the status is asked for. Totals come in two forms. CalculateInvoiceTotals
/// takes discount and prepayment from the invoice. CalculateTreatmentTotals takes them as separate
/// percentages for additional treatments. Two rounding rules are offered, plain two-decimal
/// rounding and two decimals in 0.05 steps, and callers must pick the one their amounts require.
/// UpdateInvoiceAfterBookingsChanged also closes invoices, but it leaves reminder fee changes from
/// sending reminders to the reminder process.
/// </summary>
public interface ICalculationsManager
{
    /// <summary>
    /// Calculates and returns the current balance of an invoice based on its bookings.
    /// </summary>
    decimal CalculateInvoiceBalance(List<Booking> bookings);

    /// <summary>
    /// Calculate the payment status of an invoice based on remaining balance.
    /// </summary>
    /// <param name="invoice">The invoice object</param>
    /// <param name="newBalance">The remaining balance</param>
    /// <returns>New payment status</returns>
    InvoiceStatuses CalculateInvoicePaymentStatusFromBalance(Invoice invoice, decimal newBalance);

    /// <summary>
    /// Calculates total for invoice consisting of one or more TreatmentLines
    /// </summary>
    /// <param name="treatmentLines">List of treatments</param>
    /// <param name="invoice">Invoice</param>
    /// <returns>Total amounts with info of discount and prepayment </returns>
    TreatmentTotals CalculateInvoiceTotals(List<Line> treatmentLines, Invoice invoice);

    /// <summary>
    /// Calculates the total for a single treatment line.
    /// </summary>
    /// <param name="line">treatment line</param>
    /// <returns>Total amount</returns>
    decimal CalculateLineTotal(Line line);

    /// <summary>
    /// Calculates totals for additional treatments
    /// </summary>
    /// <param name="treatmentLines">List of invoice lines</param>
    /// <param name="discount">%-discount</param>
    /// <param name="prepayment">%-prepayment</param>
    /// <returns>Total amounts with info of discount and prepayment</returns>
    TreatmentTotals CalculateTreatmentTotals(List<Line> treatmentLines, decimal discount, decimal prepayment);

    /// <summary>
    /// Generate a new invoice from treatment.
    /// </summary>
    Invoice CreateInvoiceFromTreatment(
        Treatment treatment,
        Person person,
        List<Line> lines
    );

    /// <summary>
    /// Calculates the total for a line and rounds the result to 2 decimal places.
    /// </summary>
    /// <param name="line">The treatment line</param>
    /// <returns>The rounded total with 2 decimal places</returns>
    decimal GetLineTotalRounded2Dec(Line line);

    /// <summary>
    /// Round a decimal value to 2 decimal places.
    /// </summary>
    /// <param name="total">Decimal value</param>
    /// <returns>Rounded value with two decimals</returns>
    decimal Round2Dec(decimal total);

    /// <summary>
    /// Generic function for rounding to 2 decimal places, with 0.05-rounding (logic in the department of damages)
    /// </summary>
    decimal Round2DecTo5(decimal total);

    /// <summary>
    /// Updates an invoice after bookings have changed (e.g. due to manual change or client payment).
    /// Also handles closing of invoices if no more payments are possible.
    /// Does not handle reminderfee updates that occurs when sending reminders (they are updated in the initial mail).
    /// </summary>
    /// <param name="invoice">Invoice object</param>
    /// <param name="invoiceBookings">Invoice bookings for new balance calculation</param>
    /// <returns>The updated invoice</returns>
    InvoiceChangedRemain UpdateInvoiceAfterBookingsChanged(Invoice invoice, List<Booking> invoiceBookings);
}

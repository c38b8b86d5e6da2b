/*
 * Computes invoice money figures: line totals, discounted invoice totals rounded to 0.05, the
 * patient balance from double-entry bookings, and the payment status that balance implies.
 * CalculateInvoiceTotals and CreateInvoiceFromTreatment pass lines into CalculateTreatmentTotals,
 * which relies on CalculateDiscount and Round2DecTo5. UpdateInvoiceAfterBookingsChanged works
 * through CalculateInvoiceBalance and then CalculateInvoicePaymentStatusFromBalance. The class has
 * no fields, so all state lives in the objects passed in; the prepayment methods and
 * CalculateLineTotal modify those objects in place.
 */
using static Enums;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CalculationsService
{
    public class CalculationsManager : ICalculationsManager
    {
        /// <summary>
        /// Discount applies only to points-priced lines; price-priced lines are added undiscounted,
        /// and lines of any other price type are left out. Example: services 200 at discount 10
        /// plus other 33.33 give 213.33, which rounds to 213.35; with prepayment 50 the Difference
        /// is 163.35. A null list returns all-default totals.
        /// </summary>
        public CalcModel.TreatmentTotals CalculateTreatmentTotals(List<CalcModel.Line> treatmentLines, decimal discount, decimal prepayment)
        {
            CalcModel.TreatmentTotals TreatmentTotals = new CalcModel.TreatmentTotals();
            if (treatmentLines != null)
            {
                TreatmentTotals.TotalPoints = treatmentLines.Where(l => l.IdPriceType == (int)PriceType.Points).Sum(l => l.Points * Convert.ToDecimal(l.Quantity));
                TreatmentTotals.TotalServices = treatmentLines.Where(l => l.IdPriceType == (int)PriceType.Points).Sum(l => l.Total);
                TreatmentTotals.TotalOther = treatmentLines.Where(l => l.IdPriceType == (int)PriceType.Price).Sum(l => l.Total);
                TreatmentTotals.TotalNoDiscount = TreatmentTotals.TotalServices + TreatmentTotals.TotalOther;
                TreatmentTotals.DiscountAmount = CalculateDiscount(TreatmentTotals.TotalServices, discount);
                TreatmentTotals.Total = TreatmentTotals.TotalServices - TreatmentTotals.DiscountAmount + TreatmentTotals.TotalOther;
                // Adding 0.00M keeps at least two decimal places in the stored value, so a rounded
                // 12 or 12.5 is held as 12.00 or 12.50.
                TreatmentTotals.Total = this.Round2DecTo5(TreatmentTotals.Total) + 0.00M;
                TreatmentTotals.Difference = TreatmentTotals.Total - prepayment;
                TreatmentTotals.Difference = this.Round2DecTo5(TreatmentTotals.Difference) + 0.00M;

                // Every line must have a Date here, since .Value throws on a null one.
                if (treatmentLines.Any())
                {
                    TreatmentTotals.DateFrom = treatmentLines.Min(l => l.Date.Value);
                    TreatmentTotals.DateTo = treatmentLines.Max(l => l.Date.Value);
                }
            }
            return TreatmentTotals;
        }

        public CalcModel.TreatmentTotals CalculateInvoiceTotals(List<CalcModel.Line> treatmentLines, CalcModel.Invoice invoice)
        {
            CalcModel.TreatmentTotals TreatmentTotals = new CalcModel.TreatmentTotals();
            if (treatmentLines != null)
            {
                // A missing prepayment counts as 0.
                TreatmentTotals = CalculateTreatmentTotals(treatmentLines, invoice.Discount, invoice.PrepaymentAmount.GetValueOrDefault());
            }
            return TreatmentTotals;
        }

        public CalcModel.Invoice CreateInvoiceFromTreatment(CalcModel.Treatment treatment, CalcModel.Person person, List<CalcModel.Line> lines)
        {
            CalcModel.Invoice Invoice = new CalcModel.Invoice()
            {
                IdClinic = treatment.IdClinic,
                IdPerson = treatment.IdPerson,
                IdInvoiceStatus = (int)InvoiceStatuses.InWork,
                IdEmployee = treatment.IdEmployee,
                IdPersonGuarantor = treatment.IdPerson,
                IdPersonGuarantorInt = treatment.IdPersonInt,
                IdRecipientType = (int)RecipientType.Person,
                BillAtText = "",
                DateFrom = DateTime.Now,
                DateTo = DateTime.Now,
                InvoiceDate = DateTime.Now,
                Discount = treatment.Discount,
                IdTariffType = treatment.IdTariffType.GetValueOrDefault(),
                IdTreatment = treatment.IdTreatment,

                InvoiceTitle = treatment.TreatmentTitle,
                Remarks = treatment.Remarks,
                InvoiceNumber = 0,
                PointValue = treatment.PointValue,

                IdTreatmentInt = (int)(treatment.IdTreatmentInt != null ? treatment.IdTreatmentInt : 0),
                IdPersonInt = person.IdPersonInt,
                IdClinicInt = (int)(treatment.IdClinicInt != null ? treatment.IdClinicInt : 0),
                IdEmployeeInt = treatment.IdEmployeeInt,
                IsCostEstimate = treatment.IsCostEstimate

            };
            // Prepayment is set to zero before totals are computed, so Difference equals Total,
            // and InvoiceAmount, Remain and TotalAmount start out equal.
            Invoice.PrepaymentAmount = 0.00M;

            var treatmentTotals = CalculateInvoiceTotals(lines, Invoice);
            Invoice.TotalAmount = treatmentTotals.Total;
            Invoice.InvoiceAmount = treatmentTotals.Difference; //InvoiceAmount + PrepaymentAmount = TotalAmount
            Invoice.Remain = treatmentTotals.Difference;
            // Without lines, DateFrom and DateTo keep the creation time set above.
            if (lines.Any())

            {
                Invoice.DateFrom = lines.Min(l => l.Date.Value);
                Invoice.DateTo = lines.Max(l => l.Date.Value);
            }
            return Invoice;
        }

        /// <summary>
        /// discount is a percentage: an amount of 200 at 10 gives 20. A zero or negative discount
        /// gives 0.
        /// </summary>
        public decimal CalculateDiscount(decimal amount, decimal discount)
        {
            if (discount > 0)
            {
                return amount * discount / 100;
            }
            return 0;
        }

        public decimal GetLineTotalRounded2Dec(CalcModel.Line line)
        {
            return Round2Dec(CalculateLineTotal(line));
        }

        /// <summary>
        /// Math.Round without a mode rounds midpoints to even, so 2.345 becomes 2.34, unlike
        /// Round2DecTo5, which rounds midpoints away from zero.
        /// </summary>
        public decimal Round2Dec(decimal total)
        {
            return Math.Round(total, 2);
        }

        /// <summary>
        /// Rounds to the nearest 0.05 by multiplying by 20, rounding to a whole number with
        /// midpoints away from zero, and dividing back. Example: 1.025 becomes 20.5, then 21, then
        /// 1.05; 1.02 becomes 20.4, then 20, then 1. Negative values mirror this.
        /// </summary>
        public decimal Round2DecTo5(decimal total)
        {
            decimal zaokruzenaSumaNa2DecPrecizna = Math.Round((total * 20), MidpointRounding.AwayFromZero);
            decimal rezultujucaSumaNa2DecSaPetIljadu = zaokruzenaSumaNa2DecPrecizna / 20;
            decimal rez = Math.Round(rezultujucaSumaNa2DecSaPetIljadu, 2);
            return rez;
        }

        /// <summary>
        /// Changes the line it is given: for price-priced lines it may move Points into Price and
        /// always sets PointValue to 1. Other lines use Quantity * Points * PointValue, for example
        /// 2 * 15 * 1.2 = 36. The result is not rounded; GetLineTotalRounded2Dec rounds it.
        /// </summary>
        public decimal CalculateLineTotal(CalcModel.Line line)
        {
            decimal total = 0;

            if (line.IdPriceType == (int)PriceType.Price)
            {
                SetPriceIfFromDB(line);

                //any service does not have points - they have prices
                line.PointValue = 1;
                total = line.Quantity * line.Price;

                //any tariff treatment is quantity * points * point value
            }
            else
            {
                total = line.Quantity * line.Points * line.PointValue;
            }
            return total;
        }

        /// <summary>
        /// A line with Price 0 but nonzero Points is treated as holding its price in Points, so
        /// Points 45 becomes Price 45 and Points 0. A second call changes nothing.
        /// </summary>
        public void SetPriceIfFromDB(CalcModel.Line line)
        {
            if (line.Price == 0 && line.Points != 0)
            {
                line.Price = line.Points;
                line.Points = 0;
            }
        }

        #region Prepayment calculations

        /// <summary>
        /// OpenAmount holds the person's advance money; all four prepayment methods do nothing for
        /// a null person.
        /// </summary>
        public void AddPrepaymentToPerson(CalcModel.Person person, CalcModel.Payment payment)
        {
            if (person != null)
            {
                person.OpenAmount += payment.PaymentAmount;
            }
        }

        /// <summary>
        /// Sets the invoice's prepayment aside without spending it, so OpenAmount stays unchanged.
        /// </summary>
        public void ReservePrepaymentForInvoice(CalcModel.Person person, CalcModel.Invoice invoice)
        {
            if (person != null)
            {
                person.ReservedAmount += invoice.PrepaymentAmount.GetValueOrDefault();
            }
        }

        /// <summary>
        /// Spends a reserved prepayment, lowering both ReservedAmount and OpenAmount by it. Amounts
        /// are read at call time, so a PrepaymentAmount changed after reserving leaves
        /// ReservedAmount off by the difference.
        /// </summary>
        public void BookPrepaymentForInvoice(CalcModel.Person person, CalcModel.Invoice invoice)
        {
            if (person != null)
            {
                person.ReservedAmount -= invoice.PrepaymentAmount.GetValueOrDefault();
                person.OpenAmount -= invoice.PrepaymentAmount.GetValueOrDefault();
            }
        }

        /// <summary>
        /// Exactly undoes BookPrepaymentForInvoice for the same PrepaymentAmount, restoring both
        /// totals.
        /// </summary>
        public void UndoBookPrepaymentForInvoice(CalcModel.Person person, CalcModel.Invoice invoice)
        {
            if (person != null)
            {
                person.ReservedAmount += invoice.PrepaymentAmount.GetValueOrDefault();
                person.OpenAmount += invoice.PrepaymentAmount.GetValueOrDefault();
            }
        }
        #endregion

        #region Booking calculations

        public decimal CalculateInvoiceBalance(List<CalcModel.Booking> bookings)
        {
            //Saldo on ACTIVE account for patient. It is not a balance for whole invoice!
            //A balance for whole invoice for the account patient is balance on ACTIVE account minus balance on PASSIVE account
            //because account Patient is neither active nor passive but combined in AS/A
            //so, if balance is positive --> positive amount is expected;

            return CalculateBalanceOnActiveAccount(bookings, AccountCode.PATIENT);
        }

        /// <summary>
        /// Bookings that name the account in IdAccountCode1 add to it and those that name it in
        /// IdAccountCode2 subtract, giving one net balance. Example: a 250 treatment charge and a
        /// 100 payment on PATIENT give 150. An empty list gives 0.
        /// </summary>
        public decimal CalculateBalanceOnActiveAccount(List<CalcModel.Booking> bookings, AccountCode accountCode)
        {
            decimal balanceActiveAccount = 0;

            decimal onActiveAccount = bookings.Where(b => b.IdAccountCode1 == (int)accountCode).Sum(b => b.Amount);
            decimal onPassiveAccount = bookings.Where(b => b.IdAccountCode2 == (int)accountCode).Sum(b => b.Amount);
            balanceActiveAccount = onActiveAccount - onPassiveAccount;

            return balanceActiveAccount;
        }

        /// <summary>
        /// Returns the same net figure with its sign flipped, for reading an account from its
        /// falling side.
        /// </summary>
        public decimal CalculateBalanceOnPassiveAccount(List<CalcModel.Booking> bookings, AccountCode accountCode)
        {
            decimal balanceOnActiveAccount = CalculateBalanceOnActiveAccount(bookings, accountCode);

            return (-1) * balanceOnActiveAccount;
        }

        /// <summary>
        /// A zero balance means Paid, and a balance above zero and below TotalAmount means
        /// PartlyPaid. Anything else gives Printed, including a negative balance and one at or
        /// above TotalAmount, such as after a reminder fee. With TotalAmount 100, a balance of 40
        /// is PartlyPaid.
        /// </summary>
        public InvoiceStatuses CalculateInvoicePaymentStatusFromBalance(CalcModel.Invoice invoice, decimal newBalance)
        {
            if (newBalance == 0)
            {
                return InvoiceStatuses.Paid;
            }
            if (newBalance > 0 && newBalance < invoice.TotalAmount)
            {
                return InvoiceStatuses.PartlyPaid;
            }
            return InvoiceStatuses.Printed;
        }

        public CalcModel.InvoiceChangedRemain UpdateInvoiceAfterBookingsChanged(CalcModel.Invoice invoice, List<CalcModel.Booking> invoiceBookings)
        {
            decimal remain = CalculateInvoiceBalance(invoiceBookings);
            InvoiceStatuses newStatus = CalculateInvoicePaymentStatusFromBalance(invoice, remain);

            //paidAmount can be less than total amount only if it is canceled with money in advance, so the invoice was canceled and not paid
            decimal paidAmount = invoice.TotalAmount + invoice.PPCost + invoice.ReminderCost - remain;

            CalcModel.InvoiceChangedRemain bal = new CalcModel.InvoiceChangedRemain()
            {
                Remain = remain,
                PaidAmount = paidAmount,
                IdInvoiceStatus = (int)newStatus
            };
            return bal;
        }
        #endregion
    }
}

/*
 * Turns one incoming payment against one invoice into a PaymentInstruction that names one of nine
 * cases and says how much to book as invoice payment, fee write-back, loss or advance.
 * GetPaymentInstruction compares PaymentAmount with thresholds built from the
 * InvoiceBookingDetails balances and DifferenceLimit, lets one private builder fill a new
 * instruction, then calls UpdateInvoiceFromPaymentInstruction to copy the result onto Invoice. The
 * instruction's IBDAfterPayment is the same object as IBD, so builders that call
 * ResetTotalBalanceTo0 zero the manager's own balances and the remain and status of IBD.Invoice;
 * the manager holds pre-payment balances only until its first GetPaymentInstruction call.
 */
using CalculationsService.CalcModel;

namespace CalculationsService
{
    public class PaymentInstructionManager
    {
        public decimal PaymentAmount { get; private set; }
        public decimal DifferenceLimit { get; private set; }
        public Invoice Invoice { get; }
        public InvoiceBookingDetails IBD { get; }

        /// <summary>
        /// Instruction built by the latest GetPaymentInstruction call; it is null until then, so
        /// UpdateInvoiceFromPaymentInstruction can only run after that call.
        /// </summary>
        private PaymentInstruction ins;
        /// <summary>
        /// Set when the current instruction has been copied to the invoice; reset to false each
        /// time a new instruction is created.
        /// </summary>
        private bool insApplied;
        public PaymentInstructionManager(decimal paymentAmount, decimal differenceLimit, Invoice invoice, InvoiceBookingDetails invoiceBookingDetails)
        {
            this.PaymentAmount = paymentAmount;
            this.DifferenceLimit = differenceLimit;
            this.Invoice = invoice;
            this.IBD = invoiceBookingDetails;
        }

        /// <summary>
        /// PaidAmount is added to once per instruction; further calls for the same instruction
        /// change nothing.
        /// </summary>
        public void UpdateInvoiceFromPaymentInstruction()
        {
            if (insApplied)
                return;
            insApplied = true;

            // Remain and status are overwritten while PaidAmount accumulates, which is why the
            // guard above matters.
            Invoice.Remain = ins.InvoiceRemain;
            Invoice.PaidAmount += ins.BookInvoicePaymentAmount;
            Invoice.IdInvoiceStatus = (int)ins.InvoiceStatus;

            // Points the instruction and its after-payment details at this manager's Invoice,
            // which need not be the same object IBD held.
            ins.InvoiceUpdatedByPayment = Invoice;
            ins.IBDAfterPayment.Invoice = Invoice;
        }

        public PaymentInstruction GetPaymentInstruction()
        {
            // Example: Remain 130, reminder balance 20 and PP balance 10 give InvoiceNoCostRemain
            // 100; with DifferenceLimit 5, belowRemain is 95, overRemain 120 and overTotal 135.
            decimal belowRemain = IBD.InvoiceNoCostRemain - DifferenceLimit;
            decimal overRemain = IBD.InvoiceNoCostRemain + IBD.ReminderAccountBalance;
            decimal overTotal = IBD.TotalRemain + DifferenceLimit;

            // All conditions are evaluated before any builder runs, because builders reset IBD to
            // zero. With the numbers above, 90 is partly paid, 97 paid with loss, 100 exact, 110
            // part of the reminder fee, 120 exact reminder fee, 125 part of the PP fee, 130 all
            // costs, 133 over total and 140 in advance. With DifferenceLimit 0 the loss range is
            // empty.
            bool PaymentSmallerThenRemainMinusDifferenceLimit = PaymentAmount < belowRemain;
            bool PaymentIsInRange = PaymentAmount < IBD.InvoiceNoCostRemain && PaymentAmount >= belowRemain;
            bool PaymentIsMatch = PaymentAmount == IBD.InvoiceNoCostRemain;
            bool PaymentIsInRangeRemFee = PaymentAmount > IBD.InvoiceNoCostRemain && PaymentAmount < overRemain;
            // Needs a positive reminder balance; when it is zero, overRemain equals
            // InvoiceNoCostRemain and the exact match above has already taken that amount.
            bool PaymentIsMatchRemFee = PaymentAmount == overRemain && IBD.ReminderAccountBalance > decimal.Zero;
            bool PaymentIsInRangePPInterest = PaymentAmount > overRemain && PaymentAmount < IBD.TotalRemain;
            bool PaymentIsMatchPPInterest = PaymentAmount == IBD.TotalRemain;
            bool PaymentIsInRangeOverTotal = PaymentAmount > IBD.TotalRemain && PaymentAmount <= overTotal;
            bool PaymentIsOverOverTotal = PaymentAmount > overTotal;


            ins = new PaymentInstruction();
            insApplied = false;

            ins.InvoiceUpdatedByPayment = Invoice;
            ins.IBDAfterPayment = IBD;

            // Only the first true condition picks a builder; the ranges run from the smallest
            // amount to the largest.
            if (PaymentSmallerThenRemainMinusDifferenceLimit)
            {
                GetPartlyPaidInstruction();
            }
            else if (PaymentIsInRange)
            {
                GetPaidWithLossInstruction();
            }
            else if (PaymentIsMatch)
            {
                GetPaidExactlyInstruction();
            }
            else if (PaymentIsInRangeRemFee)
            {
                GetPaidPartOfRemFeeInstruction();
            }
            else if (PaymentIsMatchRemFee)
            {
                GetPaidExactlyRemFeeInstruction();
            }
            else if (PaymentIsInRangePPInterest)
            {
                GetPaidPartOfPPFeeInstruction();
            }
            else if (PaymentIsMatchPPInterest)
            {
                GetPaidAllCostsInstruction();
            }
            else if (PaymentIsInRangeOverTotal)
            {
                GetPaidOverTotalCostsInstruction();
            }
            else if (PaymentIsOverOverTotal)
            {
                GetPaidInAdvanceInstruction();
            }

            // Applied here so the returned instruction already carries the updated invoice; later
            // explicit calls for the same instruction change nothing.
            UpdateInvoiceFromPaymentInstruction();

            return ins;
        }

        /// <summary>
        /// Pays off the whole remain, costs included, and books the rest as advance: remain 130 and
        /// payment 140 give 130 to the invoice and 10 in advance. BookLossAmount keeps its default
        /// of zero.
        /// </summary>
        private void GetPaidInAdvanceInstruction()
        {
            ins.Case = Enums.PaymentCase.CASE9_PaidInAdvance;
            ins.BookInvoicePaymentAmount = IBD.TotalRemain;
            ins.PaymentAmount = PaymentAmount;
            ins.InvoiceRemain = decimal.Zero;

            ins.BookPPFeeBackAmount = decimal.Zero;
            ins.BookReminderFeeBackAmount = decimal.Zero;
            ins.BookPaymentInAdvance = PaymentAmount - IBD.TotalRemain;

            ins.InvoiceStatus = Enums.InvoiceStatuses.Paid;

            // Runs last because it zeroes the IBD balances that the lines above read.
            ins.IBDAfterPayment.ResetTotalBalanceTo0();
        }
        private void GetPaidOverTotalCostsInstruction()
        {
            // The surplus within DifferenceLimit over the total remain, e.g. 133 - 130 = 3, is
            // booked as loss rather than advance, while the full payment counts as invoice
            // payment.
            decimal loss = PaymentAmount - IBD.TotalRemain;

            ins.Case = Enums.PaymentCase.CASE8_PaidOverTotalCosts;
            ins.BookInvoicePaymentAmount = PaymentAmount;
            ins.PaymentAmount = PaymentAmount;
            ins.InvoiceRemain = decimal.Zero;

            ins.BookPPFeeBackAmount = decimal.Zero;
            ins.BookReminderFeeBackAmount = decimal.Zero;
            ins.BookLossAmount = loss;


            ins.InvoiceStatus = Enums.InvoiceStatuses.Paid;

            ins.IBDAfterPayment.ResetTotalBalanceTo0();
        }
        private void GetPaidAllCostsInstruction()
        {
            // The payment equals remain with all costs, so no fee is written back.
            ins.Case = Enums.PaymentCase.CASE7_PaidAllCosts;
            ins.BookInvoicePaymentAmount = PaymentAmount;
            ins.PaymentAmount = PaymentAmount;
            ins.InvoiceRemain = decimal.Zero;

            ins.BookPPFeeBackAmount = decimal.Zero;
            ins.BookReminderFeeBackAmount = decimal.Zero;
            ins.BookLossAmount = decimal.Zero;

            ins.InvoiceStatus = Enums.InvoiceStatuses.Paid;

            ins.IBDAfterPayment.ResetTotalBalanceTo0();
        }
        private void GetPaidPartOfPPFeeInstruction()
        {
            // Share of the PP fee covered after invoice and reminder fee: payment 125, no-cost
            // remain 100 and reminder 20 give ad 5, so 10 - 5 = 5 of the PP fee is booked back.
            decimal ad = PaymentAmount - IBD.InvoiceNoCostRemain - IBD.ReminderAccountBalance;

            ins.Case = Enums.PaymentCase.CASE6_PaidPartOfPPFee;
            ins.BookInvoicePaymentAmount = PaymentAmount;
            ins.PaymentAmount = PaymentAmount;
            ins.InvoiceRemain = decimal.Zero;

            ins.BookPPFeeBackAmount = IBD.PPAccountBalance - ad;
            ins.BookReminderFeeBackAmount = decimal.Zero;
            ins.BookLossAmount = decimal.Zero;

            ins.InvoiceStatus = Enums.InvoiceStatuses.Paid;

            ins.IBDAfterPayment.ResetTotalBalanceTo0();
        }
        private void GetPaidExactlyRemFeeInstruction()
        {
            // Invoice and reminder fee are covered exactly, so the whole PP balance is booked
            // back.
            ins.Case = Enums.PaymentCase.CASE5_PaidExactlyReminderFee;
            ins.BookInvoicePaymentAmount = PaymentAmount;
            ins.PaymentAmount = PaymentAmount;
            ins.InvoiceRemain = decimal.Zero;

            ins.BookPPFeeBackAmount = IBD.PPAccountBalance;
            ins.BookReminderFeeBackAmount = decimal.Zero;
            ins.BookLossAmount = decimal.Zero;

            ins.InvoiceStatus = Enums.InvoiceStatuses.Paid;

            ins.IBDAfterPayment.ResetTotalBalanceTo0();
        }
        private void GetPaidPartOfRemFeeInstruction()
        {
            // Amount beyond the no-cost remain that went to the reminder fee: payment 110 gives ad
            // 10, so 20 - 10 = 10 of the reminder fee is booked back along with all of the PP fee.
            decimal ad = PaymentAmount - IBD.InvoiceNoCostRemain;

            ins.Case = Enums.PaymentCase.CASE4_PaidPartOfReminderFee;
            ins.BookInvoicePaymentAmount = PaymentAmount;
            ins.InvoiceRemain = decimal.Zero;
            ins.PaymentAmount = PaymentAmount;

            ins.BookPPFeeBackAmount = IBD.PPAccountBalance;
            ins.BookReminderFeeBackAmount = IBD.ReminderAccountBalance - ad;
            ins.BookLossAmount = decimal.Zero;

            ins.InvoiceStatus = Enums.InvoiceStatuses.Paid;

            ins.IBDAfterPayment.ResetTotalBalanceTo0();
        }
        private void GetPaidExactlyInstruction()
        {
            // The payment matches the no-cost remain, so both fee balances are booked back in
            // full.
            ins.Case = Enums.PaymentCase.CASE3_PaidExactlyRemain;
            ins.BookInvoicePaymentAmount = PaymentAmount;
            ins.InvoiceRemain = decimal.Zero;
            ins.PaymentAmount = PaymentAmount;

            ins.BookPPFeeBackAmount = IBD.PPAccountBalance;
            ins.BookReminderFeeBackAmount = IBD.ReminderAccountBalance;
            ins.BookLossAmount = decimal.Zero;

            ins.InvoiceStatus = Enums.InvoiceStatuses.Paid;

            ins.IBDAfterPayment.ResetTotalBalanceTo0();
        }
        private void GetPaidWithLossInstruction()
        {
            ins.Case = Enums.PaymentCase.CASE2_PaidWithLoss;
            ins.BookInvoicePaymentAmount = PaymentAmount;
            ins.InvoiceRemain = decimal.Zero;
            ins.PaymentAmount = PaymentAmount;

            ins.BookPPFeeBackAmount = IBD.PPAccountBalance;
            ins.BookReminderFeeBackAmount = IBD.ReminderAccountBalance;
            // Signed difference within the tolerance: payment 97 against no-cost remain 100 gives
            // -3.
            ins.BookLossAmount = PaymentAmount - IBD.InvoiceNoCostRemain;

            ins.InvoiceStatus = Enums.InvoiceStatuses.Paid;

            ins.IBDAfterPayment.ResetTotalBalanceTo0();
        }
        private void GetPartlyPaidInstruction()
        {
            // Fees stay open and the invoice keeps a remain, and unlike the other builders this
            // one leaves IBD unchanged.
            ins.Case = Enums.PaymentCase.CASE1_PartlyPaid;
            ins.BookInvoicePaymentAmount = PaymentAmount;
            ins.PaymentAmount = PaymentAmount;
            // Uses the manager's Invoice.Remain, which includes costs: remain 130 and payment 90
            // leave 40.
            ins.InvoiceRemain = Invoice.Remain - PaymentAmount;

            ins.BookPPFeeBackAmount = decimal.Zero;
            ins.BookReminderFeeBackAmount = decimal.Zero;
            ins.BookLossAmount = decimal.Zero;

            ins.InvoiceStatus = Enums.InvoiceStatuses.PartlyPaid;
        }
    }
}

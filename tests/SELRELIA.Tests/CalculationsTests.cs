/*
 * Checks the invoice arithmetic without a server: which payment case an amount falls into, how
 * remain, status and paid amount follow from tariff lines and bookings, how a storno reverses a
 * payment, and rounding to five rappen. NewInvoice and Tariff build the shared inputs, with the
 * remain starting equal to the total.
 */
using CalculationsService;
using CalculationsService.CalcModel;
using static Enums;

namespace SELRELIA.Tests;

public class CalculationsTests
{
    private static Invoice NewInvoice(decimal total) => new Invoice
    {
        IdInvoice = "inv-1", IdPerson = "p-1", IdClinic = "c-1", IdEmployee = "e-1",
        InvoiceDate = new DateTime(2026, 3, 2), TotalAmount = total, Remain = total
    };

    /// <summary>
    /// One points line: 2 × 10 points × 4.20 gives 84, the line total the booking test builds on.
    /// </summary>
    private static Line Tariff(int catalog) => new Line { Quantity = 2, Points = 10, PointValue = 4.20m, IdPriceType = (int)PriceType.Points, CatalogCode = catalog };

    // An invoice of 130 of which 20 are reminder fees and 10 partial-payment fees, with a limit of 5.
    [Theory]
    [InlineData(50, PaymentCase.CASE1_PartlyPaid, InvoiceStatuses.PartlyPaid, 80, 0)]
    [InlineData(97, PaymentCase.CASE2_PaidWithLoss, InvoiceStatuses.Paid, 0, 0)]
    [InlineData(100, PaymentCase.CASE3_PaidExactlyRemain, InvoiceStatuses.Paid, 0, 0)]
    [InlineData(125, PaymentCase.CASE6_PaidPartOfPPFee, InvoiceStatuses.Paid, 0, 0)]
    [InlineData(160, PaymentCase.CASE9_PaidInAdvance, InvoiceStatuses.Paid, 0, 30)]
    public void PaymentInstructionTellsThePaymentCasesApart(decimal payment, PaymentCase expectedCase, InvoiceStatuses status, decimal remain, decimal inAdvance)
    {
        Invoice invoice = NewInvoice(100);
        // The remain includes the fees, so it is raised from the total of 100 to 130 before the
        // manager reads it.
        invoice.Remain = 130;
        // Traced from the rows: 50 leaves 130 − 50 = 80 open; 97 is 3 short of 100, within the
        // limit of 5, yet the invoice counts as paid; 160 pays 30 over the 130, and those 30 are
        // booked in advance.
        var manager = new PaymentInstructionManager(payment, 5, invoice, new InvoiceBookingDetails(invoice, 20, 10, 130));

        PaymentInstruction ins = manager.GetPaymentInstruction();

        Assert.Equal(expectedCase, ins.Case);
        // The manager writes status and remain onto the invoice itself, so both are read from it
        // rather than from the instruction.
        Assert.Equal((int)status, invoice.IdInvoiceStatus);
        Assert.Equal(remain, invoice.Remain);
        Assert.Equal(inAdvance, ins.BookPaymentInAdvance);
    }

    [Fact]
    public void InvoiceBookedAndPaidGetsItsStatusFromThePatientAccount()
    {
        var calc = new CalculationsManager();
        var factory = new BookingFactory();
        var lines = new List<Line> { Tariff((int)ArticleCatalogs.LaborTarif), Tariff((int)ArticleCatalogs.DENTOTAR) };
        // Two lines of 84 each give 168.
        Invoice invoice = NewInvoice(lines.Sum(calc.CalculateLineTotal));
        Assert.Equal(168m, invoice.TotalAmount);

        var payment = new Payment { PaymentAmount = 60, IdAccountCode = (int)AccountCode.CASH1, PaymentDate = invoice.InvoiceDate };
        // bookings[0] is expected to be the treatment booking, with the payment of 60 after it.
        List<Booking> bookings = factory.PrintAndPayInvoice(invoice, lines, payment);

        Assert.Equal((int)AccountCode.TREATMENT_Dentist, bookings[0].IdAccountCode2);
        Assert.Equal((int)BookingCase.TREATMENT, bookings[0].IdBookingCase);
        InvoiceChangedRemain partly = calc.UpdateInvoiceAfterBookingsChanged(invoice, bookings);
        // 168 − 60 = 108 still open, so the invoice is partly paid.
        Assert.Equal(108m, partly.Remain);
        Assert.Equal((int)InvoiceStatuses.PartlyPaid, partly.IdInvoiceStatus);

        // A second payment of exactly the rest is appended to the same list, and the remain is
        // worked out again from the whole list.
        bookings.Add(factory.PaymentInvoice(invoice, new Payment { PaymentAmount = 108, IdAccountCode = (int)AccountCode.BANK1 }, "rest"));
        InvoiceChangedRemain paid = calc.UpdateInvoiceAfterBookingsChanged(invoice, bookings);
        Assert.Equal(0m, paid.Remain);
        Assert.Equal((int)InvoiceStatuses.Paid, paid.IdInvoiceStatus);
        // PaidAmount adds both payments: 60 + 108 = 168.
        Assert.Equal(168m, paid.PaidAmount);
    }

    [Fact]
    public void StornoOfAPaymentReopensTheInvoice()
    {
        var calc = new CalculationsManager();
        var factory = new BookingFactory();
        Invoice invoice = NewInvoice(120.50m);
        List<Booking> bookings = factory.PrintAndPayInvoice(invoice, new List<Line> { Tariff((int)ArticleCatalogs.DENTOTAR) },
            new Payment { PaymentAmount = 120.50m, IdAccountCode = (int)AccountCode.CARD });

        // bookings[1] is the card payment of 120.50; its storno mirrors it with the negative
        // amount on the same account.
        Booking storno = factory.StornoBooking(bookings[1]);
        bookings.Add(storno);

        Assert.Equal(-120.50m, storno.Amount);
        Assert.Equal(bookings[1].IdAccountCode1, storno.IdAccountCode1);
        Assert.Equal(SELRELIA.Translations.Resources.stornoBooking, storno.Remarks);
        // With the payment cancelled nothing is paid, so the invoice falls back to Printed.
        Assert.Equal((int)InvoiceStatuses.Printed, calc.UpdateInvoiceAfterBookingsChanged(invoice, bookings).IdInvoiceStatus);
    }

    [Theory]
    [InlineData(12.325, 12.35)]
    [InlineData(12.32, 12.30)]
    [InlineData(-0.025, -0.05)]
    public void RoundingToFiveRappenGoesAwayFromZero(decimal total, decimal expected)
    {
        // 12.325 lies halfway between 12.30 and 12.35 and goes up; -0.025 lies halfway between 0
        // and -0.05 and goes to -0.05, away from zero.
        Assert.Equal(expected, new CalculationsManager().Round2DecTo5(total));
    }
}

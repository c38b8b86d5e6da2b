using CalculationsService;
using Newtonsoft.Json;
using PelleZo.Mapper;
using System.Text;
using static Enums;
using Api = PelleZo.ApiResponse;
using Calc = CalculationsService.CalcModel;

namespace SELRELIA.Tests;

/// <summary>The totals the treatment and invoice screens compute, called as their view models call them.</summary>
public class TreatmentsCalculationTests
{
    private static readonly DateTime Day = new DateTime(2026, 3, 2);

    // A line as the treatment toolbox adds it: its total is rounded to two decimals, a price line
    // stored with its amount in Points (as it comes from the backend) still totals its price.
    [Theory]
    [InlineData((int)PriceType.Points, 3, 12.5, 0, 4.17, 156.38)]
    [InlineData((int)PriceType.Price, 2, 0, 45.25, 1, 90.50)]
    [InlineData((int)PriceType.Price, 2, 45.25, 0, 1, 90.50)]
    public void TreatmentLineTotal(int priceType, int quantity, double points, double price, double pointValue, double expected)
    {
        var line = new Api.TreatmentLine { Quantity = quantity, Points = (decimal)points, Price = (decimal)price, PointValue = (decimal)pointValue, IdPriceType = priceType, Date = Day };

        Assert.Equal((decimal)expected, new CalculationsManager().GetLineTotalRounded2Dec(LineMapper.MapToCalcModel(line)));
    }

    // InvoiceViewModel.CalculateInvoiceTotal: the invoice's discount takes off the tariff lines
    // only, the prepayment it uses comes off the rounded total, and what is left is the invoice
    // amount and remain.
    [Fact]
    public void InvoiceFromTreatmentLinesUsesItsPrepayment()
    {
        var calc = new CalculationsManager();
        var lines = new List<Api.TreatmentLine>
        {
            new Api.TreatmentLine { Quantity = 2, Points = 10, PointValue = 4.20m, Total = 84m, IdPriceType = (int)PriceType.Points, Date = Day },
            new Api.TreatmentLine { Quantity = 1, Price = 33.33m, Total = 33.33m, IdPriceType = (int)PriceType.Price, Date = Day.AddDays(3) },
        };
        var invoice = new Api.Invoice { IdInvoice = "inv-1", Discount = 10, PrepaymentAmount = 50m, InvoiceDate = Day, Lines = lines };

        var totals = calc.CalculateInvoiceTotals(lines.Select(l => LineMapper.MapToCalcModel(l)).ToList(), InvoiceMapper.MapToCalcModel(invoice));

        Assert.Equal((8.40m, 108.95m, 58.95m), (totals.DiscountAmount, totals.Total, totals.Difference));
        Assert.Equal((Day, Day.AddDays(3)), (totals.DateFrom.Date, totals.DateTo.Date));
    }

    // A prepayment of 100, then an invoice of 84 that takes 50 of it, in the bookings ledger:
    // reserved while the invoice is in work, booked back onto it when printed (leaving it partly
    // paid), and free again after a storno of that back booking.
    [Fact]
    public void PrepaymentThenAnInvoiceThatUsesIt()
    {
        var calc = new CalculationsManager();
        var factory = new BookingFactory();
        var prepayment = new Api.Payment { IdPayment = "pay-1", IdPerson = "p-1", PaymentAmount = 100, IdAccountCode = (int)AccountCode.CASH1, PaymentDate = Day };
        var bookings = new List<Api.Booking> { factory.PaymentInAdvance(prepayment.MapToCalcModel(), 100).MapToApiResponse() };
        List<Calc.Line> lines = new List<Api.TreatmentLine> { new Api.TreatmentLine { Quantity = 2, Points = 10, PointValue = 4.20m, Total = 84m, IdPriceType = (int)PriceType.Points, CatalogCode = (int)ArticleCatalogs.DENTOTAR, Date = Day } }
            .Select(l => l.MapToCalcModel()).ToList();
        var invoice = new Api.Invoice { IdInvoice = "inv-1", IdPerson = "p-1", IdInvoiceStatus = (int)InvoiceStatuses.InWork, PrepaymentAmount = 50, InvoiceDate = Day };

        Calc.TreatmentTotals totals = calc.CalculateInvoiceTotals(lines, invoice.MapToCalcModel());
        (invoice.TotalAmount, invoice.Remain) = (totals.Total, totals.Difference);
        Assert.Equal((100m, 50m), OpenAndAvailablePrepayments(bookings, invoice));

        Calc.Invoice printed = invoice.MapToCalcModel();
        bookings.Add(factory.InitialBooking(printed, lines).MapToApiResponse());
        bookings.Add(factory.PaymentInAdvanceBackBooking(printed).MapToApiResponse());
        Calc.InvoiceChangedRemain changed = calc.UpdateInvoiceAfterBookingsChanged(printed, bookings.Where(b => b.IdInvoice == "inv-1").MapToCalcModel());
        (invoice.Remain, invoice.IdInvoiceStatus) = (changed.Remain, changed.IdInvoiceStatus);
        Assert.Equal((34m, (int)InvoiceStatuses.PartlyPaid), (invoice.Remain, invoice.IdInvoiceStatus));
        Assert.Equal((50m, 50m), OpenAndAvailablePrepayments(bookings, invoice));

        bookings.Add(factory.StornoBooking(bookings[2].MapToCalcModel()).MapToApiResponse());
        Assert.Equal((100m, 100m), OpenAndAvailablePrepayments(bookings, invoice));
        Assert.Equal((int)InvoiceStatuses.Printed, calc.UpdateInvoiceAfterBookingsChanged(printed, bookings.Where(b => b.IdInvoice == "inv-1").MapToCalcModel()).IdInvoiceStatus);
    }

    // BookingsViewModel.CalculatePatientTotals over its lists: prepayments and their back bookings
    // by booking case, the prepayment of invoices not printed yet reserved.
    private static (decimal Open, decimal Available) OpenAndAvailablePrepayments(List<Api.Booking> bookings, params Api.Invoice[] invoices)
    {
        int[] notPrinted = { (int)InvoiceStatuses.InWork, (int)InvoiceStatuses.Waiting, (int)InvoiceStatuses.ReadyToPrint };
        var totals = new Calc.PatientTotals();
        totals.CalculatePrepaymentsTotal(bookings.Where(b => b.IdBookingCase == (int)BookingCase.ADVANCE).MapToCalcModel());
        totals.CalculateBackBookedPrepayments(bookings.Where(b => b.IdBookingCase == (int)BookingCase.BACKADVANCE).MapToCalcModel());
        totals.CalculateReservedPrepayments(invoices.Where(i => notPrinted.Contains(i.IdInvoiceStatus) && i.PrepaymentAmount > 0).MapToCalcModelList());
        totals.CalculateAvailableAndOpenAmount();
        return (totals.OpenPrepayments, totals.AvailablePrepayments);
    }

    // EnterPaymentViewModel's preview: the backend's payment instruction, read as the invoice
    // endpoint reads it, gives the invoice (mapped back, its id kept) its new remain and status.
    [Fact]
    public async Task PaymentPreviewGivesTheInvoiceItsNewStatus()
    {
        var open = new Calc.Invoice { IdInvoice = "inv-1", TotalAmount = 84, Remain = 84, InvoiceDate = Day, IdInvoiceStatus = (int)InvoiceStatuses.Printed };
        Calc.PaymentInstruction fromBackend = new PaymentInstructionManager(50, 5, open, new Calc.InvoiceBookingDetails(open, 0, 0, 84)).GetPaymentInstruction();
        var content = new StringContent(JsonConvert.SerializeObject(fromBackend), Encoding.UTF8, "application/json");

        Calc.PaymentInstruction read = await content.ReadAsAsync<Calc.PaymentInstruction>();
        Api.Invoice mapped = read.IBDAfterPayment.Invoice.MapToApiResponse();

        Assert.Equal((PaymentCase.CASE1_PartlyPaid, 84m), (read.Case, read.IBDAfterPayment.CalculatedInvoiceBalance));
        Assert.Equal(("inv-1", 34m, 50m, (int)InvoiceStatuses.PartlyPaid), (mapped.IdInvoice, mapped.Remain, mapped.PaidAmount, mapped.IdInvoiceStatus));
    }
}

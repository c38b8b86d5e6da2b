/*
 * Runs API-shaped data through the PelleZo mappers into the calculation service and back. One test
 * builds an invoice from a treatment, then books it, a partly payment's interest and two payments,
 * and checks the remain, status and bookings. The other flattens an invoice into a reminder list
 * row. Both use the fixed Day, so amounts and formatted dates compare exactly.
 */
using CalculationsService;
using PelleZo.Mapper;
using static Enums;
using Api = PelleZo.ApiResponse;
using Calc = CalculationsService.CalcModel;

namespace SELRELIA.Tests;

public class PelleZoMapperTests
{
    /// <summary>
    /// Shows as 02.03.2026 in the reminder row.
    /// </summary>
    private static readonly DateTime Day = new DateTime(2026, 3, 2);

    // The API's treatment, person, lines, payments and partly payment go through the mappers into
    // the calculation, and the invoice and bookings it changed come back in the API's shape.
    [Fact]
    public void InvoiceWithPaymentsAndPartlyPaymentRoundTripsThroughTheCalculation()
    {
        var calc = new CalculationsManager();
        var factory = new BookingFactory();
        var person = new Api.Person { IdPerson = "p-1", FirstName = "Anna", LastName = "Muster", PersonNo = 42 };
        var treatment = new Api.Treatment { IdTreatment = "t-1", IdClinic = "c-1", IdEmployee = "e-1", IdPerson = "p-1", PointValue = 4.20m, TreatmentTitle = "Crown", IdTariffType = 1 };
        var lines = new List<Api.TreatmentLine> { new Api.TreatmentLine { IdTreatment = "t-1", Quantity = 2, Points = 10, PointValue = 4.20m, IdPriceType = (int)PriceType.Points, CatalogCode = (int)ArticleCatalogs.DENTOTAR, Total = 84m, Date = Day } };
        List<Calc.Line> calcLines = lines.Select(l => l.MapToCalcModel()).ToList();

        // 84 is 2 × 10 points × 4.20. The new invoice starts in work and dates from its only line.
        Api.Invoice created = calc.CreateInvoiceFromTreatment(treatment.MapToDataModel(), person.MapToDataModel(), calcLines).MapToApiResponse();
        Assert.Equal(84m, created.TotalAmount);
        Assert.Equal(("Crown", "p-1", (int)InvoiceStatuses.InWork, Day), (created.InvoiceTitle, created.IdPerson, created.IdInvoiceStatus, created.DateFrom));

        // Gives the invoice the id that the payments and the partly payment point to, and a PPCost
        // the round trip must keep.
        created.IdInvoice = "inv-1";
        created.PPCost = 10;
        Calc.Invoice invoice = created.MapToCalcModel();
        List<Calc.Payment> payments = new List<Api.Payment>
        {
            new Api.Payment { IdPayment = "pay-1", IdPerson = "p-1", IdInvoice = "inv-1", PaymentAmount = 50, IdAccountCode = (int)AccountCode.CASH1, PaymentDate = Day },
            new Api.Payment { IdPayment = "pay-2", IdPerson = "p-1", IdInvoice = "inv-1", PaymentAmount = 30, IdAccountCode = (int)AccountCode.BANK1, PaymentDate = Day }
        }.MapToCalcModel();
        Calc.PartlyPayment partly = new Api.PartlyPayment { IdPartlyPayment = "pp-1", IdInvoice = "inv-1", IdPerson = "p-1", IdClinic = "c-1", Interes = 10 }.MapToCalcModel();

        // Gives two bookings: the invoice's 84 and the first payment's 50.
        List<Calc.Booking> bookings = factory.PrintAndPayInvoice(invoice, calcLines, payments[0]);
        bookings.Add(factory.BookingInterest(partly));
        bookings.Add(factory.PaymentInvoice(invoice, payments[1], "rate 1"));
        // The remain of 14 is 84 plus 10, less the 80 paid by both payments, so the status becomes
        // partly paid.
        Calc.InvoiceChangedRemain changed = calc.UpdateInvoiceAfterBookingsChanged(invoice, bookings);
        (invoice.Remain, invoice.PaidAmount, invoice.IdInvoiceStatus) = (changed.Remain, changed.PaidAmount, changed.IdInvoiceStatus);

        Api.Invoice back = invoice.MapToApiResponse();
        List<Api.Booking> apiBookings = bookings.MapToApiResponse();
        Assert.Equal((14m, 80m, (int)InvoiceStatuses.PartlyPaid, 10m), (back.Remain, back.PaidAmount, back.IdInvoiceStatus, back.PPCost));
        Assert.Equal(new[] { 84m, 50m, 10m, 30m }, apiBookings.Select(b => b.Amount));
        // Only the two payment bookings carry a payment id. The invoice and interest bookings have
        // none.
        Assert.Equal(new[] { null, "pay-1", null, "pay-2" }, apiBookings.Select(b => b.IdPayment));
        Assert.All(apiBookings, b => Assert.Equal(("inv-1", "p-1"), (b.IdInvoice, b.IdPerson)));
    }

    // The reminder list shows the next reminder number, dd.MM.yyyy dates and each phone number
    // behind its own prefix without the leading zero; without a person the person fields stay empty.
    [Fact]
    public void InvoiceBecomesAReminderRow()
    {
        var person = new Api.Person { IdPerson = "p-1", PersonNo = 7, PrefixPhone1 = "+41", Phone1 = "0791234567", PrefixPhone3 = "+49", Phone3 = "0301234567", StopReminderUntil = Day };
        var invoice = new Api.Invoice { IdInvoice = "inv-1", InvoiceDate = Day, InvoiceNumber = 12, ReminderNo = 0, ReminderCost = 20, LastPaymentDate = Day.AddDays(5), Person = person };

        // ReminderNo 0 gives row number 1, the next reminder. ReminderCost becomes the string
        // "20", and each phone number drops its leading zero behind its own prefix.
        Api.InvoiceCTE row = invoice.MapInvoiceToInvoiceCTE();
        Assert.Equal((1, "02.03.2026", "07.03.2026", "02.03.2026"), (row.ReminderNo, row.InvoiceDate, row.LastPayment, row.StopReminderUntil));
        Assert.Equal(("+41791234567", "+49301234567", 7, "20"), (row.Phone1, row.Phone3, row.PersonNo, row.ReminderCost));

        // Without a person or a last payment date, those fields of the row stay null.
        invoice.Person = null;
        invoice.LastPaymentDate = null;
        row = invoice.MapInvoiceToInvoiceCTE();
        Assert.Equal(((int?)null, (string)null, (string)null, (string)null), (row.PersonNo, row.IdPerson, row.LastName, row.LastPayment));
    }
}

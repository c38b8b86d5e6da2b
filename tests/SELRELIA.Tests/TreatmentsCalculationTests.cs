using CalculationsService;
using PelleZo.Mapper;
using static Enums;
using Api = PelleZo.ApiResponse;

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
}

/*
 * Converts invoices between the calculation service model and the API response type. The same
 * thirty-one fields are copied in each direction: identifiers, dates, amounts, reminder and cost
 * values, status and cost-estimate data. The list helpers pass the single-item methods as method
 * groups to Select and build a new List eagerly. Nothing is computed here; totals, remains and
 * paid amounts must already be set on the source.
 */
using CalculationsService.CalcModel;
using PelleZo.ApiResponse;
using System.Collections.Generic;
using System.Linq;

namespace PelleZo.Mapper;

public static class InvoiceMapper
{
    /// <summary>
    /// Builds a new API invoice from the calculation model. API-side properties outside the
    /// thirty-one listed stay at their defaults. These include Person, Status, LastPaymentDate and
    /// IsSelected, which the InvoiceCTE mapper reads, so callers that need them must fill them
    /// after mapping.
    /// </summary>
    public static PelleZo.ApiResponse.Invoice MapToApiResponse(this CalculationsService.CalcModel.Invoice model)
    {
        return new PelleZo.ApiResponse.Invoice
        {
            IsFactoring = model.IsFactoring,
            IdInvoice = model.IdInvoice,
            IdTreatment = model.IdTreatment,
            InvoiceDate = model.InvoiceDate,
            InvoiceAmount = model.InvoiceAmount,
            ReminderNo = model.ReminderNo,
            ReminderCost = model.ReminderCost,
            PPCost = model.PPCost,
            Remain = model.Remain,
            PaidAmount = model.PaidAmount,
            Discount = model.Discount,
            PointValue = model.PointValue,
            Remarks = model.Remarks,
            InvoiceTitle = model.InvoiceTitle,
            DateTo = model.DateTo,
            DateFrom = model.DateFrom,
            IdTariffType = model.IdTariffType,
            BillAtText = model.BillAtText,
            IdRecipientType = model.IdRecipientType,
            IdPersonGuarantor = model.IdPersonGuarantor,
            InvoiceNumber = model.InvoiceNumber,
            IdPerson = model.IdPerson,
            IdClinic = model.IdClinic,
            IdEmployee = model.IdEmployee,
            PrepaymentAmount = model.PrepaymentAmount,
            TotalAmount = model.TotalAmount,
            IdInvoiceStatus = model.IdInvoiceStatus,
            IsCostEstimate = model.IsCostEstimate,
            IdCostEstimateStatus = model.IdCostEstimateStatus,
            PrintEmptyAmount = model.PrintEmptyAmount,
            AmountOnQRform = model.AmountOnQRform
        };
    }

    /// <summary>
    /// Reverse mapping with the same thirty-one fields in a different order. The order carries no
    /// meaning because each assignment is independent. A null dto throws NullReferenceException.
    /// </summary>
    public static CalculationsService.CalcModel.Invoice MapToCalcModel(this PelleZo.ApiResponse.Invoice dto)
    {
        return new CalculationsService.CalcModel.Invoice
        {
            IdInvoice = dto.IdInvoice,
            IdClinic = dto.IdClinic,
            IdPerson = dto.IdPerson,
            Remarks = dto.Remarks,
            InvoiceDate = dto.InvoiceDate,
            IdInvoiceStatus = dto.IdInvoiceStatus,
            IdEmployee = dto.IdEmployee,
            IdPersonGuarantor = dto.IdPersonGuarantor,
            IdRecipientType = dto.IdRecipientType,
            BillAtText = dto.BillAtText,
            IdTariffType = dto.IdTariffType,
            InvoiceTitle = dto.InvoiceTitle,
            DateFrom = dto.DateFrom,
            DateTo = dto.DateTo,
            PointValue = dto.PointValue,
            Discount = dto.Discount,
            InvoiceAmount = dto.InvoiceAmount,
            TotalAmount = dto.TotalAmount,
            InvoiceNumber = dto.InvoiceNumber,
            PrepaymentAmount = dto.PrepaymentAmount,
            IdTreatment = dto.IdTreatment,
            IsFactoring = dto.IsFactoring,
            PPCost = dto.PPCost,
            ReminderCost = dto.ReminderCost,
            ReminderNo = dto.ReminderNo,
            PaidAmount = dto.PaidAmount,
            Remain = dto.Remain,
            IsCostEstimate = dto.IsCostEstimate,
            IdCostEstimateStatus = dto.IdCostEstimateStatus,
            PrintEmptyAmount = dto.PrintEmptyAmount,
            AmountOnQRform = dto.AmountOnQRform
        };
    }

    /// <summary>
    /// Select(MapToApiResponse) resolves to the single-invoice overload. The result is a new List,
    /// which is empty for an empty input; a null input throws ArgumentNullException.
    /// </summary>
    public static List<PelleZo.ApiResponse.Invoice> MapToApiList(this IEnumerable<CalculationsService.CalcModel.Invoice> models)
    => models.Select(MapToApiResponse).ToList();

    /// <summary>
    /// Same eager conversion toward the calculation model, with one new object per element.
    /// </summary>
    public static List<CalculationsService.CalcModel.Invoice> MapToCalcModelList(this IEnumerable<PelleZo.ApiResponse.Invoice> dtos)
        => dtos.Select(MapToCalcModel).ToList();
}

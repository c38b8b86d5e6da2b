/*
 * Converts treatment lines between the calculation service's Line type and the API's
 * TreatmentLine. The same twelve fields are copied each way: line, treatment, clinic, invoice and
 * price-type ids, quantity, points, catalog code, price, total, point value and date.
 */
using CalculationsService.CalcModel;
using PelleZo.ApiResponse;

namespace PelleZo.Mapper;

public static class LineMapper
{
    /// <summary>
    /// Total is copied as given, not recomputed from Quantity and Price, so it holds whatever the
    /// calculation model already held.
    /// </summary>
    public static PelleZo.ApiResponse.TreatmentLine MapToApiResponse(this CalculationsService.CalcModel.Line model)
    {
        return new PelleZo.ApiResponse.TreatmentLine
        {
            IdTreatmentLine = model.IdTreatmentLine,
            IdTreatment = model.IdTreatment,
            Quantity = model.Quantity,
            Points = model.Points,
            CatalogCode = model.CatalogCode,
            IdClinic = model.IdClinic,
            IdPriceType = model.IdPriceType,
            Price= model.Price,
            Total = model.Total,
            PointValue = model.PointValue,
            IdInvoice = model.IdInvoice,
            Date = model.Date
        };
    }

    /// <summary>
    /// Copies the same twelve fields in the other direction. No list overload exists here, so
    /// callers convert sequences themselves.
    /// </summary>
    public static CalculationsService.CalcModel.Line MapToCalcModel(this PelleZo.ApiResponse.TreatmentLine dto)
    {
        return new CalculationsService.CalcModel.Line
        {
            IdClinic = dto.IdClinic,
            IdInvoice = dto.IdInvoice,
            IdPriceType = dto.IdPriceType,
            IdTreatment = dto.IdTreatment,
            IdTreatmentLine = dto.IdTreatmentLine,
            CatalogCode = dto.CatalogCode,
            PointValue = dto.PointValue,
            Points = dto.Points,
            Price = dto.Price,
            Quantity = dto.Quantity,
            Total = dto.Total,
            Date = dto.Date
        };
    }
}

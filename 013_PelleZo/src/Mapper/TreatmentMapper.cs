/*
 * Converts treatments between the calculation model and the API type. The same nine fields are
 * copied each way: the treatment, clinic, employee and person ids, point value, discount, remarks,
 * title and tariff type.
 */
using PelleZo.ApiResponse;
using CalculationsService.CalcModel;

namespace PelleZo.Mapper
{
    public static class TreatmentMapper
    {
        /// <summary>
        /// PointValue and Discount are passed through as they are; nothing is recalculated here.
        /// </summary>
        public static PelleZo.ApiResponse.Treatment MapToApiResponse(this CalculationsService.CalcModel.Treatment model)
        {
            return new PelleZo.ApiResponse.Treatment
            {
                IdTreatment = model.IdTreatment,
                IdClinic = model.IdClinic,
                IdEmployee= model.IdEmployee,
                PointValue = model.PointValue,
                Discount = model.Discount,
                Remarks = model.Remarks,
                TreatmentTitle = model.TreatmentTitle,
                IdTariffType = model.IdTariffType,
                IdPerson = model.IdPerson
            };
        }

        /// <summary>
        /// Named MapToDataModel; it builds a calculation-model Treatment from the same nine fields.
        /// </summary>
        public static CalculationsService.CalcModel.Treatment MapToDataModel(this PelleZo.ApiResponse.Treatment dto)
        {
            return new CalculationsService.CalcModel.Treatment
            {
                IdTreatment = dto.IdTreatment,
                IdClinic = dto.IdClinic,
                IdEmployee = dto.IdEmployee,
                PointValue = dto.PointValue,
                Discount = dto.Discount,
                Remarks = dto.Remarks,
                TreatmentTitle = dto.TreatmentTitle,
                IdTariffType = dto.IdTariffType,
                IdPerson = dto.IdPerson
            };
        }
    }
}

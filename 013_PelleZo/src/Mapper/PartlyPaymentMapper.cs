/*
 * Converts partly-payment records between the calculation model and the API type. Six fields are
 * copied each way: the record id, the clinic, invoice, person and employee-user ids, and Interes.
 * There are no list helpers.
 */
using CalculationsService.CalcModel;
using PelleZo.ApiResponse;

namespace PelleZo.Mapper
{
    public static class PartlyPaymentMapper
    {
        /// <summary>
        /// Only these six fields are copied; every other property of the new object keeps its
        /// default.
        /// </summary>
        public static PelleZo.ApiResponse.PartlyPayment MapToApiResponse(this CalculationsService.CalcModel.PartlyPayment model)
        {
            return new PelleZo.ApiResponse.PartlyPayment
            {
                IdClinic = model.IdClinic,
                IdPartlyPayment = model.IdPartlyPayment,
                IdInvoice = model.IdInvoice,
                IdPerson = model.IdPerson,
                IdEmployeeUser = model.IdEmployeeUser,
                Interes = model.Interes
            };
        }

        /// <summary>
        /// Mirror of MapToApiResponse. A null dto throws NullReferenceException at the first member
        /// read.
        /// </summary>
        public static CalculationsService.CalcModel.PartlyPayment MapToCalcModel(this PelleZo.ApiResponse.PartlyPayment dto)
        {
            return new CalculationsService.CalcModel.PartlyPayment
            {
                IdClinic = dto.IdClinic,
                IdInvoice = dto.IdInvoice,
                IdPartlyPayment = dto.IdPartlyPayment,
                IdPerson = dto.IdPerson,
                IdEmployeeUser = dto.IdEmployeeUser,
                Interes = dto.Interes
            };
        }
    }
}

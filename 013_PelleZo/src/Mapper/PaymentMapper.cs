/*
 * Converts payments between the calculation model and the API type. The same eight fields are
 * copied each way: the account code, clinic, invoice, payment, person and employee-user ids, plus
 * the amount and date. The list overloads share names with the single-item methods; each converts
 * every element eagerly into a new List.
 */
using PelleZo.ApiResponse;
using CalculationsService.CalcModel;
using System.Collections.Generic;
using System.Linq;
namespace PelleZo.Mapper
{
    public static class PaymentMapper
    {
        /// <summary>
        /// Amount and date are assigned directly; no rounding or conversion step happens here.
        /// </summary>
        public static PelleZo.ApiResponse.Payment MapToApiResponse(this CalculationsService.CalcModel.Payment model)
        {
            return new PelleZo.ApiResponse.Payment
            {
                IdAccountCode = model.IdAccountCode,
                IdClinic = model.IdClinic,
                IdInvoice= model.IdInvoice,
                IdPayment = model.IdPayment,
                IdPerson = model.IdPerson,
                IdEmployeeUser = model.IdEmployeeUser,
                PaymentAmount = model.PaymentAmount,
                PaymentDate = model.PaymentDate
            };
        }

        /// <summary>
        /// Copies the same eight fields back into a new calculation-model payment.
        /// </summary>
        public static CalculationsService.CalcModel.Payment MapToCalcModel(this PelleZo.ApiResponse.Payment dto)
        {
            return new CalculationsService.CalcModel.Payment
            {
                IdClinic = dto.IdClinic,
                IdInvoice = dto.IdInvoice,
                IdPayment = dto.IdPayment,
                IdPerson = dto.IdPerson,
                IdEmployeeUser = dto.IdEmployeeUser,
                IdAccountCode = dto.IdAccountCode,
                PaymentAmount = dto.PaymentAmount,
                PaymentDate = dto.PaymentDate
            };
        }

        /// <summary>
        /// Picks the single-item overload for each element. An empty input gives an empty List.
        /// </summary>
        public static List<PelleZo.ApiResponse.Payment> MapToApiResponse(this IEnumerable<CalculationsService.CalcModel.Payment> model)
        {
            return model.Select(x => MapToApiResponse(x)).ToList();
        }

        /// <summary>
        /// Same eager conversion toward the calculation model.
        /// </summary>
        public static List<CalculationsService.CalcModel.Payment> MapToCalcModel(this IEnumerable<PelleZo.ApiResponse.Payment> dto)
        {
            return dto.Select(x => MapToCalcModel(x)).ToList();
        }

    }
}

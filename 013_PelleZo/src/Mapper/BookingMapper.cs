/*
 * Converts bookings in both directions between the calculation service model and the API response
 * type, so a booking can move into calculations and back. Each single-item method builds a new
 * object and copies the same fourteen fields. The list methods apply the single-item method to
 * every element and collect the results in a new List.
 */
using CalculationsService.CalcModel;
using PelleZo.ApiResponse;
using System.Collections.Generic;
using System.Linq;

namespace PelleZo.Mapper
{
    public static class BookingMapper
    {
        /// <summary>
        /// A property of the new object that is not named here keeps its default. A null model
        /// throws NullReferenceException at the first member read.
        /// </summary>
        public static PelleZo.ApiResponse.Booking MapToApiResponse(this CalculationsService.CalcModel.Booking model)
        {
            return new PelleZo.ApiResponse.Booking
            {
                IdAccountCode1 = model.IdAccountCode1,
                IdAccountCode2 = model.IdAccountCode2,
                IdBooking = model.IdBooking,
                IdBookingCase = model.IdBookingCase,
                IdClinic = model.IdClinic,
                IdInvoice = model.IdInvoice,
                IdPayment = model.IdPayment,
                IdPerson = model.IdPerson,
                IdEmployeeUser = model.IdEmployeeUser,
                Remarks = model.Remarks,
                Amount = model.Amount,
                Balance = model.Balance,
                BookingDate = model.BookingDate,
                EntryDate = model.EntryDate
            };
        }

        /// <summary>
        /// Mirror of MapToApiResponse: it copies the same fourteen fields back into a new
        /// calculation-model booking.
        /// </summary>
        public static CalculationsService.CalcModel.Booking MapToCalcModel(this PelleZo.ApiResponse.Booking dto)
        {
            return new CalculationsService.CalcModel.Booking
            {
                IdAccountCode1 = dto.IdAccountCode1,
                IdAccountCode2 = dto.IdAccountCode2,
                IdBooking = dto.IdBooking,
                IdBookingCase = dto.IdBookingCase,
                IdClinic = dto.IdClinic,
                IdInvoice = dto.IdInvoice,
                IdPayment = dto.IdPayment,
                IdPerson = dto.IdPerson,
                IdEmployeeUser = dto.IdEmployeeUser,
                Remarks = dto.Remarks,
                Amount = dto.Amount,
                Balance = dto.Balance,
                BookingDate = dto.BookingDate,
                EntryDate = dto.EntryDate
            };
        }

        /// <summary>
        /// The mapping runs eagerly because of ToList, so later changes to the source sequence do
        /// not affect the result. An empty input gives an empty List, and a null sequence makes
        /// Select throw ArgumentNullException.
        /// </summary>
        public static List<PelleZo.ApiResponse.Booking> MapToApiResponse(this IEnumerable<CalculationsService.CalcModel.Booking> model)
        {
            return model.Select(x => MapToApiResponse(x)).ToList();
        }

        /// <summary>
        /// Same eager per-element conversion in the other direction.
        /// </summary>
        public static List<CalculationsService.CalcModel.Booking> MapToCalcModel(this IEnumerable<PelleZo.ApiResponse.Booking> dto)
        {
            return dto.Select(x => MapToCalcModel(x)).ToList();
        }

    }
}

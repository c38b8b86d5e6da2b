/*
 * Converts persons between the calculation model and the API type. Only the id, first and last
 * names, person number and the open and reserved amounts are carried each way.
 */
using PelleZo.ApiResponse;
using CalculationsService.CalcModel;
namespace PelleZo.Mapper
{
    public static class PersonMapper
    {
        /// <summary>
        /// Other API person fields, such as phones or email, stay at their defaults after this
        /// call.
        /// </summary>
        public static PelleZo.ApiResponse.Person MapToApiResponse(this CalculationsService.CalcModel.Person model)
        {
            return new PelleZo.ApiResponse.Person
            {
                IdPerson = model.IdPerson,
                FirstName = model.FirstName,
                LastName = model.LastName,
                OpenAmount = model.OpenAmount,
                ReservedAmount = model.ReservedAmount,
                PersonNo = model.PersonNo
            };
        }

        /// <summary>
        /// Named MapToDataModel rather than MapToCalcModel, but it likewise builds a
        /// calculation-model Person from the same six fields.
        /// </summary>
        public static CalculationsService.CalcModel.Person MapToDataModel(this PelleZo.ApiResponse.Person dto)
        {
            return new CalculationsService.CalcModel.Person
            {
                IdPerson = dto.IdPerson,
                FirstName = dto.FirstName,
                LastName = dto.LastName,
                OpenAmount = dto.OpenAmount,
                ReservedAmount = dto.ReservedAmount,
                PersonNo = dto.PersonNo
            };
        }
    }
}

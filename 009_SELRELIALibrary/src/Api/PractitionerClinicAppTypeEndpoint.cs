/*
 * Calls the practitioner clinic appointment type routes of the service, using the injected
 * manager's ApiClient for every request. Reads and the update deserialize the JSON body on success
 * and otherwise throw an Exception holding the response text. The lookup by id is the exception to
 * this: it turns any failure into null. The two copy operations are triggered by GET requests and
 * report only failure. Deletion builds its own DELETE request so that the entity can go as a JSON
 * body to the collection route.
 */
using PelleZo.ApiRequest;
using PelleZo.ApiResponse;
using System.Net.Http.Formatting;
using System.Text;

namespace SELRELIA.Library.Api
{
    public class PractitionerClinicAppTypeEndPoint
    {
        /// <summary>
        /// Only its ApiClient is used in this class; it is set once in the constructor.
        /// </summary>
        private IApiCallManager _apiCallManager;

        public PractitionerClinicAppTypeEndPoint(IApiCallManager apiCallManager)
        {
            _apiCallManager = apiCallManager;
        }

        public async Task<Practitioner_ClinicAppointmentType> GetPractitioner_ClinicAppointmentTypeById(string IdEmployee, string idClinicAppointmentType)
        {
            // Every exception raised in this block is caught below and turned into a null result.
            // That includes a network error, a failed status and unreadable JSON, so a null return
            // covers both a missing record and any failed call.
            try
            {
                using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync($"/api/practitionerClinicAppTypes/{IdEmployee}/{idClinicAppointmentType}"))
                {
                    if (response.IsSuccessStatusCode)
                    {
                        Practitioner_ClinicAppointmentType practitioner_ClinicAppointmentType = await response.Content.ReadAsAsync<Practitioner_ClinicAppointmentType>();
                        return practitioner_ClinicAppointmentType;
                    }
                    else
                    {
                        throw new Exception(await response.Content.ReadAsStringAsync());
                    }
                }
            }
            catch (Exception e)
            {
                var message = e.Message;
                return null;
            }
        }
        /// <summary>
        /// Copy is triggered with a GET; errors are caught below and passed on to the caller as
        /// exceptions.
        /// </summary>
        public async Task CopyAllFromClinic(string IdEmployee, string idClinic)
        {
            try
            {
                // Success needs no body; any success status returns at once.
                using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync($"/api/practitionerClinicAppTypes/{IdEmployee}/copy/{idClinic}"))
                {
                    if (response.IsSuccessStatusCode)
                    {
                        return;
                    }
                    else
                    {
                        throw new Exception(await response.Content.ReadAsStringAsync());
                    }
                }

            }
            catch (Exception e)
            {
                var message = e.Message;
                // A bare throw rethrows the same exception with its original stack trace. Callers
                // therefore receive either the server text thrown above or the client's own error.
                throw;
            }
        }

        /// <summary>
        /// Unlike GetAllForPractitionerPerClinic, this route yields ClinicAppointmentType items,
        /// not Practitioner_ClinicAppointmentType link records.
        /// </summary>
        public async Task<List<ClinicAppointmentType>> GetAllForPractitionerPerCompany(string IdEmployee, string idCompany)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync($"/api/practitionerClinicAppTypes/{IdEmployee}/ByCompany/{idCompany}"))
            {
                if (response.IsSuccessStatusCode)
                {
                    List<ClinicAppointmentType> practitioner_ClinicAppointmentType = await response.Content.ReadAsAsync<List<ClinicAppointmentType>>();
                    return practitioner_ClinicAppointmentType;
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        public async Task<List<Practitioner_ClinicAppointmentType>> GetAllForPractitionerPerClinic(string IdEmployee, string idClinic)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync($"/api/practitionerClinicAppTypes/{IdEmployee}/ByClinic/{idClinic}"))
            {
                if (response.IsSuccessStatusCode)
                {
                    List<Practitioner_ClinicAppointmentType> practitioner_ClinicAppointmentType = await response.Content.ReadAsAsync<List<Practitioner_ClinicAppointmentType>>();
                    return practitioner_ClinicAppointmentType;
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        /// <summary>
        /// Same error behaviour as CopyAllFromClinic; the group id is sent as its decimal
        /// text in the route.
        /// </summary>
        public async Task CopyGroupFromClinic(string IdEmployee, string idClinic, int idAppTypeGroup)
        {

            try
            {
                // For example, employee E, clinic C and group 7 give
                // /api/practitionerClinicAppTypes/E/Copy/C/Group/7. This route spells Copy with a
                // capital letter, while CopyAllFromClinic uses lowercase copy.
                using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync($"/api/practitionerClinicAppTypes/{IdEmployee}/Copy/{idClinic}/Group/{idAppTypeGroup.ToString()}"))
                {
                    if (response.IsSuccessStatusCode)
                    {
                        return;
                    }
                    else
                    {
                        throw new Exception(await response.Content.ReadAsStringAsync());
                    }
                }

            }
            catch (Exception e)
            {
                var message = e.Message;
                throw;
            }
        }

        public async Task<Practitioner_ClinicAppointmentType> UpdatePractitionerClinicAppType(Practitioner_ClinicAppointmentType Practitioner_ClinicAppointmentType)
        {
            // Serialized with a JsonMediaTypeFormatter; the method returns the object the server
            // sends back, not the argument.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.PutAsync("/api/practitionerClinicAppTypes", Practitioner_ClinicAppointmentType, new JsonMediaTypeFormatter()))
            {
                if (response.IsSuccessStatusCode)
                {
                    Practitioner_ClinicAppointmentType responseResult = await response.Content.ReadAsAsync<Practitioner_ClinicAppointmentType>();
                    return responseResult;
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }
        public async Task DeletePractitionerClinicAppType(Practitioner_ClinicAppointmentType Practitioner_ClinicAppointmentType)
        {
            HttpRequestMessage httpRequestMessage = new HttpRequestMessage
            {
                Method = HttpMethod.Delete,
                RequestUri = new Uri(_apiCallManager.ApiClient.BaseAddress + "api/practitionerClinicAppTypes"),
                Content = new StringContent(Newtonsoft.Json.JsonConvert.SerializeObject(Practitioner_ClinicAppointmentType), Encoding.UTF8, "application/json")
            };

            using (HttpResponseMessage response = await _apiCallManager.ApiClient.SendAsync(httpRequestMessage))
            {
                // Only failure is checked; a successful delete returns without reading the body.
                if (!response.IsSuccessStatusCode)
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }
    }
}

/*
 * Gives typed async access to the server's appointment type routes through the HttpClient held by
 * the injected IApiCallManager. When the status is a success, each call reads the JSON body into
 * an AppointmentType or a list of them. Otherwise it throws an Exception whose message is the raw
 * response body. Ids are int values turned into text and added to the path. Inserts and updates
 * send the whole object, and deletion works either by id or by sending the object in the body of a
 * DELETE.
 */
using PelleZo.ApiResponse;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace SELRELIA.Library.Api
{
    public class AppointmentTypeEndpoint
    {
        /// <summary>
        /// Shared by every call below; only its ApiClient is read.
        /// </summary>
        private IApiCallManager _apiCallManager;

        public AppointmentTypeEndpoint(IApiCallManager apiCallManager) => _apiCallManager = apiCallManager;

        public async Task<List<AppointmentType>> GetAllAppointmentTypes()
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/appointmentTypes"))
            {
                if (response.IsSuccessStatusCode)
                {
                    var result = await response.Content.ReadAsAsync<List<AppointmentType>>();
                    return result;
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        /// <summary>
        /// Uses the Translated sub-route with the same int id; for id 7 the path is
        /// /api/appointmentTypes/Translated/7.
        /// </summary>
        public async Task<AppointmentType> GetAppTypeWithTranslation(int idAppointmentType)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/appointmentTypes/Translated/" + idAppointmentType.ToString()))
            {
                if (response.IsSuccessStatusCode)
                {
                    var result = await response.Content.ReadAsAsync<AppointmentType>();
                    return result;
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        /// <summary>
        /// This request goes to the appointmentTypes route that the rest
        /// of this class uses.
        /// </summary>
        public async Task<AppointmentType> GetAppointmentTypeById(int idAppointmentType)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/appointmentTypes/" + idAppointmentType.ToString()))
            {
                if (response.IsSuccessStatusCode)
                {
                    var result = await response.Content.ReadAsAsync<AppointmentType>();
                    return result;
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        public async Task<AppointmentType> InsertAppointmentType(AppointmentType appointmentType)
        {
            // Passing a JsonMediaTypeFormatter explicitly serialises the object as JSON, giving
            // the same kind of body that PostAsJsonAsync produces in the appointment endpoint.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.PostAsync("/api/appointmentTypes", appointmentType, new System.Net.Http.Formatting.JsonMediaTypeFormatter()))
            {
                if (response.IsSuccessStatusCode)
                {
                    var result = await response.Content.ReadAsAsync<AppointmentType>();
                    return result;
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        /// <summary>
        /// Returns the type as read back from the server after the PUT, not the object passed in,
        /// so callers get whatever the server stored.
        /// </summary>
        public async Task<AppointmentType> UpdateAppointmentType(AppointmentType appointmentType)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.PutAsync("/api/appointmentTypes", appointmentType, new System.Net.Http.Formatting.JsonMediaTypeFormatter()))
            {
                if (response.IsSuccessStatusCode)
                {
                    var result = await response.Content.ReadAsAsync<AppointmentType>();
                    return result;
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        /// <summary>
        /// The object travels in the body of a DELETE, which DeleteAsync cannot carry, so the
        /// request is built by hand and sent with SendAsync.
        /// </summary>
        public async Task DeleteAppointmentType(AppointmentType appointmentType)
        {
            var HttpContent = new StringContent(JsonConvert.SerializeObject(appointmentType), Encoding.UTF8, "application/json");
            var request = new HttpRequestMessage
            {
                Method = HttpMethod.Delete,
                RequestUri = new Uri(_apiCallManager.ApiClient.BaseAddress + "api/appointmentTypes"),
                Content = HttpContent
            };
            // The address is BaseAddress as text plus a path with no leading slash, so the base
            // must end in a slash for the two parts to join into the appointmentTypes route.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.SendAsync(request))
            {
                if (!response.IsSuccessStatusCode)
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        /// <summary>
        /// Removes the type by id alone. For id 12 the request is DELETE /api/appointmentTypes/12,
        /// resolved from the host root of BaseAddress.
        /// </summary>
        public async Task DeleteAppointmentTypeById(int idAppointmentType)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.DeleteAsync("/api/appointmentTypes/" + idAppointmentType.ToString()))
            {
                if (!response.IsSuccessStatusCode)
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }
    }
}

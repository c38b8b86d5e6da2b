/*
 * Wraps the server's appointment routes in typed async calls over the HttpClient that the injected
 * IApiCallManager exposes. Each method sends one request and disposes the response when done. On a
 * success status it reads the JSON body into the result type; any other status becomes a plain
 * Exception carrying the response body. Lookups by id put the id in the URL path, while list
 * filters and writes send the model or request object as a JSON body.
 */
using PelleZo.ApiRequest;
using PelleZo.ApiResponse;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace SELRELIA.Library.Api
{
    public class AppointmentEndpoint
    {
        /// <summary>
        /// Only this manager's ApiClient is used, and its BaseAddress decides which server every
        /// call below reaches. Because the relative paths start with a slash, any path part of that
        /// address is replaced rather than extended.
        /// </summary>
        private IApiCallManager _apiCallManager;

        public AppointmentEndpoint(IApiCallManager apiCallManager) => _apiCallManager = apiCallManager;

        /// <summary>
        /// The id is appended to the path unchanged, so a null id gives a URL that ends right after
        /// the route name.
        /// </summary>
        public async Task<bool> CheckIfRoomCouldBeDeleted(string idRoom)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/appointments/CheckIfRoomCouldBeDeleted/" + idRoom))
            {
                if (response.IsSuccessStatusCode)
                {
                    var result = await response.Content.ReadAsAsync<bool>();
                    return result;
                }
                else
                {
                    // Unlike the other methods, this one parses the error body as a JSON string
                    // rather than reading it as raw text, and puts the reason phrase in front of
                    // it in the message.
                    string errorMessage = await response.Content.ReadAsAsync<string>();
                    throw new Exception(response.ReasonPhrase + "; Error:" + errorMessage);
                }
            }
        }

        public async Task<List<Appointment>> GetByPerson(string idPerson)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/appointments/ByPerson/" + idPerson))
            {
                if (response.IsSuccessStatusCode)
                {
                    var result = await response.Content.ReadAsAsync<List<Appointment>>();
                    return result;
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        /// <summary>
        /// Sends the request object as a JSON body to the ListForPeriod route and returns the list
        /// the server sends back; GetOnline follows the same path to the online route.
        /// </summary>
        public async Task<List<Appointment>> GetAll(AppointmentsRequest appointmentsRequest)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.PostAsJsonAsync("/api/appointments/ListForPeriod", appointmentsRequest))
            {
                if (response.IsSuccessStatusCode)
                {
                    var result = await response.Content.ReadAsAsync<List<Appointment>>();
                    return result;
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        public async Task<List<Appointment>> GetOnline(AppointmentsRequest appointmentsRequest)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.PostAsJsonAsync("/api/appointments/online", appointmentsRequest))
            {
                if (response.IsSuccessStatusCode)
                {
                    var result = await response.Content.ReadAsAsync<List<Appointment>>();
                    return result;
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        /// <summary>
        /// Returns the object read from the server's response, not the argument passed in.
        /// </summary>
        public async Task<Appointment> Insert(Appointment appointment)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.PostAsJsonAsync("/api/appointments", appointment))
            {
                if (response.IsSuccessStatusCode)
                {
                    var result = await response.Content.ReadAsAsync<Appointment>();
                    return result;
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        /// <summary>
        /// Sends the whole appointment with PUT to the collection route rather than to an id route,
        /// so the server must find the record from the body.
        /// </summary>
        public async Task Update(Appointment appointment)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.PutAsJsonAsync("/api/appointments", appointment))
            {
                if (response.IsSuccessStatusCode)
                {
                    var result = await response.Content.ReadAsAsync<Appointment>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        public async Task<Appointment> GetAppointmentById(string idAppointment)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/appointments/" + idAppointment))
            {
                if (response.IsSuccessStatusCode)
                {
                    var result = await response.Content.ReadAsAsync<Appointment>();
                    return result;
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        /// <summary>
        /// HttpClient's DeleteAsync takes no content, so a DELETE that carries the appointment as a
        /// JSON body has to be built as an HttpRequestMessage and sent with SendAsync.
        /// </summary>
        public async Task DeleteAppointment(Appointment appointment)
        {
            var HttpContent = new StringContent(JsonConvert.SerializeObject(appointment), Encoding.UTF8, "application/json");
            var request = new HttpRequestMessage
            {
                Method = HttpMethod.Delete,
                RequestUri = new Uri(_apiCallManager.ApiClient.BaseAddress + "api/appointments"),
                Content = HttpContent
            };
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.SendAsync(request))
            {
                if (!response.IsSuccessStatusCode)
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        /// <summary>
        /// Deletes by id carried in the path, so no body is needed and plain DeleteAsync is enough.
        /// </summary>
        public async Task DeleteAppointmentById(string idAppointment)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.DeleteAsync("/api/appointments/" + idAppointment))
            {
                if (!response.IsSuccessStatusCode)
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }
    }
}

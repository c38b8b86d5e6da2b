/*
 * Calls the reminder routes: reminders are read by person or clinic, inserted and deleted, and
 * reminder settings are read per clinic, inserted, updated and deleted. Reads are GETs with the id
 * in the path. Inserts and updates POST the object as JSON and return what the server sends back.
 * Deletes send the whole object as a JSON body on a DELETE request. A non-success status becomes
 * an Exception whose message is the response body, and nothing is caught here, so callers handle
 * it.
 */
using PelleZo.ApiResponse;
using System.Collections.Generic;
using System.Net.Http.Headers;
using System.Net.Http;
using System;
using System.Threading.Tasks;
using Newtonsoft.Json;
using System.Text;
using System.Net.Http.Formatting;

namespace SELRELIA.Library.Api
{
    public class ReminderEndpoint
    {
        /// <summary>
        /// ApiClient is read from the manager on every call rather than cached in this class.
        /// </summary>
        private IApiCallManager _apiCallManager;

        public ReminderEndpoint(IApiCallManager apiCallManager)
        {
            _apiCallManager = apiCallManager;
        }

        // GET: api/Reminder/GetRemindersByPerson/1 (person id)
        public async Task<List<Reminder>> GetRemindersByPerson(string idPatient)
        {
            // idPatient goes into the path unescaped, so it must already be a valid path segment
            // such as a numeric id.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/Reminder/GetRemindersByPerson/" + idPatient))
            {
                if (response.IsSuccessStatusCode)
                {
                    // ReadAsAsync deserializes through the default media-type formatters. A JSON
                    // array body becomes the list, and an empty array gives an empty list.
                    return await response.Content.ReadAsAsync<List<Reminder>>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        // GET: api/Reminder/GetRemindersByClinic/1 (clinic id)
        public async Task<List<Reminder>> GetRemindersByClinic(string idClinic)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/Reminder/GetRemindersByClinic/" + idClinic))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<List<Reminder>>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        // POST api/Reminder/InsertReminder
        public async Task<Reminder> InsertReminder(Reminder Reminder)
        {
            // JsonMediaTypeFormatter serializes the reminder into the request body. The method
            // returns the reminder deserialized from the response, not the argument, so callers
            // should use the returned object.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.PostAsync("/api/Reminder/InsertReminder", Reminder, new JsonMediaTypeFormatter()))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<Reminder>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        // DELETE api/Reminder/DeleteReminder
        public async Task DeleteReminder(Reminder Reminder)
        {
            // HttpClient.DeleteAsync takes no content, so the request is built by hand to carry
            // the reminder as a JSON body on a DELETE.
            var request = new HttpRequestMessage()
            {
                Method = HttpMethod.Delete,
                RequestUri = new Uri(_apiCallManager.ApiClient.BaseAddress + "api/Reminder/DeleteReminder"),
                Content = new StringContent(JsonConvert.SerializeObject(Reminder), Encoding.UTF8, "application/json")
            };
            // A success status ends the method with no value, and the response body is not read.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.SendAsync(request))
            {
                if (!response.IsSuccessStatusCode)
                {
                    // The error body becomes the exception message, so the server's text is all
                    // the caller learns about the failure.
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        // GET: api/Reminder/GetReminderSettings/1 (returns all reminder settings for the clinic)
        public async Task<List<ReminderSettings>> GetReminderSettingssByClinic(string idClinic)
        {
            // The route is GetReminderSettings with the clinic id appended, so the method name and
            // the route differ.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/Reminder/GetReminderSettings/" + idClinic))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<List<ReminderSettings>>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        // POST api/Reminder/InsertReminderSettings
        public async Task<ReminderSettings> InsertReminderSettings(ReminderSettings ReminderSettings)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.PostAsync("/api/Reminder/InsertReminderSettings", ReminderSettings, new JsonMediaTypeFormatter()))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<ReminderSettings>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        // POST api/Reminder/UpdateReminderSettings
        public async Task<ReminderSettings> UpdateReminderSettings(ReminderSettings ReminderSettings)
        {
            // Updates also go out as POST rather than PUT, to their own route. Like insert, the
            // method returns the server's deserialized settings.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.PostAsync("/api/Reminder/UpdateReminderSettings", ReminderSettings, new JsonMediaTypeFormatter()))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<ReminderSettings>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        // DELETE api/Reminder/DeleteReminderSettings
        public async Task DeleteReminderSettings(ReminderSettings ReminderSettings)
        {
            // The address is BaseAddress plus "api/..." by plain string concatenation. The base
            // must therefore end in "/" for the route to append as its own segment. Any path in
            // the base is kept, unlike the leading-slash paths above.
            var request = new HttpRequestMessage()
            {
                Method = HttpMethod.Delete,
                RequestUri = new Uri(_apiCallManager.ApiClient.BaseAddress + "api/Reminder/DeleteReminderSettings"),
                Content = new StringContent(JsonConvert.SerializeObject(ReminderSettings), Encoding.UTF8, "application/json")
            };
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.SendAsync(request))
            {
                if (!response.IsSuccessStatusCode)
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

    }
}

/*
 * Wraps the "/api/ClinicInactivStatus" routes that manage a clinic's inactive statuses: copying
 * defaults for a language, listing, reading, inserting, updating and deleting, plus a check for
 * whether a status can be deleted. Every call goes through the manager's shared HttpClient, and
 * any non-success status turns into an Exception carrying the response body. CanDelete lets a
 * caller ask the server before calling DeleteClinicInactivStatus, but the delete does not check it
 * itself.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using PelleZo.ApiResponse;
using Newtonsoft.Json;

namespace SELRELIA.Library.Api
{
    public class ClinicInactivStatusEndpoint
    {
        /// <summary>
        /// The only dependency; the HttpClient is read from it on every call.
        /// </summary>
        private IApiCallManager _apiCallManager;

        public ClinicInactivStatusEndpoint(IApiCallManager apiCallManager)
        {
            _apiCallManager = apiCallManager;
        }

        public async Task CopyDefault(string idClinic, int idLanguage)
        {
            // A GET triggers the copy; the route puts idClinic before the action and idLanguage
            // after, and any success body is ignored.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync($"/api/ClinicInactivStatus/" + idClinic + "/CopyDefault/" + idLanguage))
            {
                if (!response.IsSuccessStatusCode)
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        public async Task<List<ClinicInactivStatus>> GetAllByIdClinic(string idClinic)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync($"/api/ClinicInactivStatus/GetAllByIdClinic/" + idClinic))
            {
                if (response.IsSuccessStatusCode)
                {
                    var result = await response.Content.ReadAsAsync<List<ClinicInactivStatus>>();
                    return result;
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        public async Task<bool> CanDelete(string idClinicInactivStatus)
        {
            // The answer comes from the JSON body, so false arrives as a successful response; only
            // HTTP failures throw.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync($"/api/ClinicInactivStatus/CanDelete/" + idClinicInactivStatus))
            {
                if (response.IsSuccessStatusCode)
                {
                    var result = await response.Content.ReadAsAsync<bool>();
                    return result;

                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }
        public async Task<ClinicInactivStatus> GetClinicInactivStatusById(string idClinicInactivStatus)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/ClinicInactivStatus/GetClinicInactivStatusById/" + idClinicInactivStatus))
            {
                if (response.IsSuccessStatusCode)
                {
                    var result = await response.Content.ReadAsAsync<ClinicInactivStatus>();
                    return result;
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        public async Task<ClinicInactivStatus> InsertClinicInactivStatus(ClinicInactivStatus ClinicInactivStatus)
        {
            // PostAsJsonAsync serializes the argument as JSON, and the returned object is the one
            // the server sends back, not the instance passed in.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.PostAsJsonAsync("/api/ClinicInactivStatus/Insert", ClinicInactivStatus))
            {
                if (response.IsSuccessStatusCode)
                {
                    ClinicInactivStatus result = await response.Content.ReadAsAsync<ClinicInactivStatus>();
                    return result;
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        public async Task<ClinicInactivStatus> UpdateClinicInactivStatus(ClinicInactivStatus ClinicInactivStatus)
        {
            // Update also uses POST, to its own action, with the same round-trip as insert.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.PostAsJsonAsync("/api/ClinicInactivStatus/Update", ClinicInactivStatus))
            {
                if (response.IsSuccessStatusCode)
                {
                    ClinicInactivStatus result = await response.Content.ReadAsAsync<ClinicInactivStatus>();
                    return result;
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        public async Task DeleteClinicInactivStatus(ClinicInactivStatus ClinicInactivStatus)
        {
            // The URI is concatenated onto BaseAddress, which therefore must end in "/"; a null
            // BaseAddress leaves a relative string, and new Uri throws before anything is sent.
            HttpRequestMessage request = new HttpRequestMessage
            {
                Method = HttpMethod.Delete,
                RequestUri = new Uri(_apiCallManager.ApiClient.BaseAddress?.ToString() + "api/ClinicInactivStatus/Delete"),
                Content = new StringContent(JsonConvert.SerializeObject(ClinicInactivStatus), Encoding.UTF8, "application/json")
            };
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.SendAsync(request))
            {
                if (response.IsSuccessStatusCode)
                {
                    // On success the body is not read; the response is disposed on return.
                    return;
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

    }
}

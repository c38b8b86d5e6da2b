/*
 * Client-side calls for collection agencies and their settings on the remote API, all built on the
 * same pattern. Each method sends one request through the HttpClient taken from the injected
 * IApiCallManager and deserializes the JSON reply on a success status. On any other status it
 * throws an Exception carrying the response body as its message. The first group lists, reads,
 * inserts, updates and deletes agencies and filters them by clinic; the settings region repeats
 * these operations for CollectionAgencySettings, with reads filtered by clinic and employee. No
 * state is kept beyond the manager, so the calls need no particular order.
 */
using PelleZo.ApiResponse;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Text;
using System.Threading.Tasks;

namespace SELRELIA.Library.Api
{
    public class CollectionAgencyEndpoint
    {
        /// <summary>
        /// Assigned once in the constructor. Every method dereferences ApiClient on it, so a null
        /// argument surfaces as a NullReferenceException on the first call, not at construction.
        /// </summary>
        private IApiCallManager _apiCallManager;
        public CollectionAgencyEndpoint(IApiCallManager apiCallManager)
        {
            _apiCallManager = apiCallManager;
        }

        /// <summary>
        /// Fetch all collection agency.
        /// </summary>
        public async Task<List<CollectionAgency>> GetAllCollectionAgency()
        {
            // The interpolated string has no placeholders. Its leading '/' makes the path resolve
            // from the host root of BaseAddress, dropping any path that BaseAddress carries.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync($"/api/CollectionAgency/GetAllCollectionAgency"))
            {
                if (response.IsSuccessStatusCode)
                {
                    // ReadAsAsync parses the JSON array with the System.Net.Http.Formatting
                    // formatters; an empty array gives an empty list.
                    List<CollectionAgency> CollectionAgency = await response.Content.ReadAsAsync<List<CollectionAgency>>();
                    return CollectionAgency;
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }
        public async Task<CollectionAgency> GetCollectionAgencyById(string idCollectionAgency)
        {
            // The id is placed as a path segment exactly as given, with no URL encoding, so an id
            // containing '/' or '?' changes the route that is called.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync($"/api/CollectionAgency/GetCollectionAgencyById/{idCollectionAgency}"))
            {
                if (response.IsSuccessStatusCode)
                {
                    CollectionAgency CollectionAgency = await response.Content.ReadAsAsync<CollectionAgency>();
                    return CollectionAgency;
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }
        public async Task<CollectionAgency> InsertCollectionAgency(CollectionAgency CollectionAgency)
        {
            // Insert and update both POST the whole object through JsonMediaTypeFormatter and
            // return the copy deserialized from the reply, not the argument instance.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.PostAsync<CollectionAgency>("/api/CollectionAgency/InsertCollectionAgency", CollectionAgency, new JsonMediaTypeFormatter()))
            {
                if (response.IsSuccessStatusCode)
                {
                    CollectionAgency newCollectionAgency = await response.Content.ReadAsAsync<CollectionAgency>();
                    return newCollectionAgency;
                }
                else
                {
                    // The reply body becomes the exception message, so the caller sees whatever
                    // text the server returned and not the HTTP status code.
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }
        public async Task<CollectionAgency> UpdateCollectionAgency(CollectionAgency CollectionAgency)
        {
            // Same flow as InsertCollectionAgency, but sent to the update route.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.PostAsync<CollectionAgency>("/api/CollectionAgency/UpdateCollectionAgency", CollectionAgency, new JsonMediaTypeFormatter()))
            {
                if (response.IsSuccessStatusCode)
                {
                    CollectionAgency updateCollectionAgency = await response.Content.ReadAsAsync<CollectionAgency>();
                    return updateCollectionAgency;
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }
        public async Task DeleteCollectionAgency(CollectionAgency CollectionAgency)
        {
            // DeleteAsync has no body overload, so the request is built by hand: method DELETE,
            // the agency serialized with Newtonsoft.Json as UTF-8 application/json, and an
            // absolute URI. That URI appends a slash-less path to BaseAddress, so BaseAddress must
            // end in '/' for the two to join.
            HttpRequestMessage requestMessage = new HttpRequestMessage
            {
                Method = HttpMethod.Delete,
                RequestUri = new Uri(_apiCallManager.ApiClient.BaseAddress + "api/CollectionAgency/DeleteCollectionAgency"),
                Content = new StringContent(JsonConvert.SerializeObject(CollectionAgency), Encoding.UTF8, "application/json")
            };

            using (HttpResponseMessage response = await _apiCallManager.ApiClient.SendAsync(requestMessage))
            {
                // On success the reply body is ignored and the method completes without a value.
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

        /// <summary>
        /// Fetch all collection agency related to clinic
        /// </summary>
        public async Task<List<CollectionAgency>> GetCollectionAgencyByIdClinic(string idClinic)
        {
            // The clinic id becomes the final path segment: "c7" gives
            // "/api/CollectionAgency/GetCollectionAgencyByIdClinic/c7".
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync($"/api/CollectionAgency/GetCollectionAgencyByIdClinic/{idClinic}"))
            {
                if (response.IsSuccessStatusCode)
                {
                    List<CollectionAgency> CollectionAgency = await response.Content.ReadAsAsync<List<CollectionAgency>>();
                    return CollectionAgency;
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        #region CollectionAgency Settings
        /// <summary>
        /// Same list pattern as GetAllCollectionAgency, but for settings entries. There is no
        /// client-side filter, so every entry the server returns is passed through.
        /// </summary>
        public async Task<List<CollectionAgencySettings>> GetAllCollectionAgencySettings()
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync($"/api/CollectionAgency/GetAllCollectionAgencySettings"))
            {
                if (response.IsSuccessStatusCode)
                {
                    List<CollectionAgencySettings> CollectionAgencySettings = await response.Content.ReadAsAsync<List<CollectionAgencySettings>>();
                    return CollectionAgencySettings;
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        /// <summary>
        /// filter by clinic and employee
        /// </summary>
        public async Task<List<CollectionAgencySettings>> GetCollectionAgencySettingsByContract(string idClinic, string IdEmployee)
        {
            // Both ids go into the path in the order clinic, then employee: idClinic "c1" and
            // IdEmployee "e9" give ".../GetCollectionAgencySettingsByContract/c1/e9". A null id
            // leaves an empty segment such as "/c1/".
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync($"/api/CollectionAgency/GetCollectionAgencySettingsByContract/{idClinic}/{IdEmployee}"))
            {
                if (response.IsSuccessStatusCode)
                {
                    List<CollectionAgencySettings> CollectionAgencySettings = await response.Content.ReadAsAsync<List<CollectionAgencySettings>>();
                    return CollectionAgencySettings;
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        public async Task<CollectionAgencySettings> GetCollectionAgencySettingsById(string idCollectionAgencySettings, string idClinic, string IdEmployee)
        {
            // Three path segments in the fixed order settings id, clinic, employee. The arguments
            // must be passed in that same order, because nothing checks which value lands in which
            // segment.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync($"/api/CollectionAgency/GetCollectionAgencySettingsById/{idCollectionAgencySettings}/{idClinic}/{IdEmployee}"))
            {
                if (response.IsSuccessStatusCode)
                {
                    CollectionAgencySettings CollectionAgencySettings = await response.Content.ReadAsAsync<CollectionAgencySettings>();
                    return CollectionAgencySettings;
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        public async Task<CollectionAgencySettings> InsertCollectionAgencySettings(CollectionAgencySettings CollectionAgencySettings)
        {
            // Posts the settings object as JSON and returns the instance deserialized from the
            // server reply.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.PostAsync<CollectionAgencySettings>("/api/CollectionAgency/InsertCollectionAgencySettings", CollectionAgencySettings, new JsonMediaTypeFormatter()))
            {
                if (response.IsSuccessStatusCode)
                {
                    CollectionAgencySettings newCollectionAgencySettings = await response.Content.ReadAsAsync<CollectionAgencySettings>();
                    return newCollectionAgencySettings;
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        public async Task<CollectionAgencySettings> UpdateCollectionAgencySettings(CollectionAgencySettings CollectionAgencySettings)
        {
            // Same flow as InsertCollectionAgencySettings, sent to the update route.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.PostAsync<CollectionAgencySettings>("/api/CollectionAgency/UpdateCollectionAgencySettings", CollectionAgencySettings, new JsonMediaTypeFormatter()))
            {
                if (response.IsSuccessStatusCode)
                {
                    CollectionAgencySettings updateCollectionAgencySettings = await response.Content.ReadAsAsync<CollectionAgencySettings>();
                    return updateCollectionAgencySettings;
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        public async Task DeleteCollectionAgencySettings(CollectionAgencySettings CollectionAgencySettings)
        {
            // Built like DeleteCollectionAgency: a hand-made DELETE with the settings serialized
            // as a UTF-8 JSON body, and a URI formed by appending to BaseAddress.
            HttpRequestMessage requestMessage = new HttpRequestMessage
            {
                Method = HttpMethod.Delete,
                RequestUri = new Uri(_apiCallManager.ApiClient.BaseAddress + "api/CollectionAgency/DeleteCollectionAgencySettings"),
                Content = new StringContent(JsonConvert.SerializeObject(CollectionAgencySettings), Encoding.UTF8, "application/json")
            };

            using (HttpResponseMessage response = await _apiCallManager.ApiClient.SendAsync(requestMessage))
            {
                if (response.IsSuccessStatusCode)
                {
                    return;
                }
                else
                {
                    // Any non-success status ends here, with the reply text as the exception
                    // message.
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }
        #endregion
    }
}

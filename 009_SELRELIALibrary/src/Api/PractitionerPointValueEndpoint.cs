/*
 * Client-side wrapper for the practitioner point-value routes of a remote HTTP API. Lists are
 * fetched by path segments, inserts use POST and updates use PUT with a JSON body, and the stored
 * record is read back from the reply. A failed status always surfaces as an Exception carrying the
 * response body.
 */
using PelleZo.ApiResponse;
using System.Text;
using Newtonsoft.Json;
using System.Net.Http.Formatting;

namespace SELRELIA.Library.Api
{
    public class PractitionerPointValueEndpoint
    {
        /// <summary>
        /// The only state: each call borrows this manager's ApiClient, so its configuration governs
        /// every request.
        /// </summary>
        private IApiCallManager _apiCallManager;

        public PractitionerPointValueEndpoint(IApiCallManager apiCallManager)
        {
            _apiCallManager = apiCallManager;
        }

        public async Task<List<PractitionerPointValue>> ByClinic(string idClinic)
        {
            // The clinic id is appended unescaped as a single path segment and must be path-safe
            // text.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/PractitionerPointValues/" + idClinic))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<List<PractitionerPointValue>>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        public async Task<List<PractitionerPointValue>> ByContract(string idClinic, string IdEmployee)
        {
            // Two segments are joined with a slash, e.g. clinic "c1" and employee "e7" give
            // /api/PractitionerPointValues/c1/e7. Because this route shares its prefix with
            // ByClinic, the server tells them apart by the segment count.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/PractitionerPointValues/" + idClinic + "/" +IdEmployee))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<List<PractitionerPointValue>>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        public async Task<PractitionerPointValue> InsertPractitionerPointValue(PractitionerPointValue PractitionerPointValue)
        {
            // The explicit JsonMediaTypeFormatter makes the body JSON regardless of the client's
            // defaults.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.PostAsync("/api/PractitionerPointValues", PractitionerPointValue, new JsonMediaTypeFormatter()))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<PractitionerPointValue>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }


        public async Task<PractitionerPointValue> UpdatePractitionerPointValue(PractitionerPointValue PractitionerPointValue)
        {
            // The reply body is deserialized and returned, so callers get the server's copy of the
            // record rather than the one they passed in.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.PutAsync("/api/PractitionerPointValues", PractitionerPointValue, new JsonMediaTypeFormatter()))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<PractitionerPointValue>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        public async Task DeletePractitionerPointValue(PractitionerPointValue PractitionerPointValue)
        {
            // The body must carry the whole object, which DeleteAsync can't send, hence the
            // hand-built DELETE. The URI comes from BaseAddress text plus a path without a leading
            // slash, so the base address needs a trailing slash.
            var msg = new HttpRequestMessage
            {
                Method = HttpMethod.Delete,
                RequestUri = new Uri(_apiCallManager.ApiClient.BaseAddress + "api/PractitionerPointValues"),
                Content = new StringContent(JsonConvert.SerializeObject(PractitionerPointValue), Encoding.UTF8, "application/json"),
            };
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.SendAsync(msg))
            {
                if (!response.IsSuccessStatusCode)
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }
    }
}

/*
 * Client-side wrapper for the recall routes of a remote HTTP API, covering patient recalls, their
 * translated recall codes and periods, and per-clinic recall types. Each method makes one call
 * through the HttpClient of the injected IApiCallManager: lookups put an id in the path under a
 * route named after the action, while writes send JSON bodies. Inserts and updates both use POST,
 * and deletes by object use a hand-built DELETE with a body. Every non-success status throws an
 * Exception whose message is the response body, and successful replies are deserialized into the
 * matching model or list.
 */
using PelleZo.ApiRequest;
using PelleZo.ApiResponse;
using System.Text;
using Newtonsoft.Json;
using System.Net.Http.Json;
using System.Net.Http.Formatting;

namespace SELRELIA.Library.Api
{
    public class RecallEndpoint
    {
        /// <summary>
        /// Holds the only state; every request borrows this manager's ApiClient and its
        /// configuration.
        /// </summary>
        private IApiCallManager _apiCallManager;

        public RecallEndpoint(IApiCallManager apiCallManager)
        {
            _apiCallManager = apiCallManager;
        }

        public async Task<List<Recall>> RecallsByDateOn(RecallRequest request)
        {
            // The date filter is an object, so this read sends it as a JSON POST body; the
            // explicit formatter keeps the body JSON.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.PostAsync("/api/Recall/RecallsByDateOn", request, new JsonMediaTypeFormatter()))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<List<Recall>>();
                }
                else
                {
                    // The body text becomes the exception message, so callers only get whatever
                    // error text the server wrote, with no status code attached.
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }
        public async Task<List<Recall>> GetRecallsByPerson(string idPatient)
        {
            // The patient id is appended unescaped, so it must be path-safe text.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/Recall/GetRecallsByPerson/" + idPatient))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<List<Recall>>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }
        public async Task<List<Recall>> GetRecallsByClinic(string idClinic)
        {
            // Same flow as GetRecallsByPerson, keyed on the clinic id instead.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/Recall/GetRecallsByClinic/" + idClinic))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<List<Recall>>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }
        public async Task<List<Recall>> GetRecallsByRecallCode(int idRecallCode)
        {
            // The int is written as decimal text, e.g. 5 gives
            // /api/Recall/GetRecallsByRecallCode/5.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/Recall/GetRecallsByRecallCode/" + idRecallCode))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<List<Recall>>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }
        public async Task<List<Recall>> GetRecallsByRecallPeriod(int idRecallPeriod)
        {
            // Filters by period id, built the same way as the code filter above.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/Recall/GetRecallsByRecallPeriod/" + idRecallPeriod))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<List<Recall>>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }
        public async Task<Recall> GetRecallById(string idRecall)
        {
            // Reads one recall; an unknown id yields whatever non-success status the server
            // returns, which surfaces as an Exception.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/Recall/GetRecallById/" + idRecall))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<Recall>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }
        public async Task<Recall> InsertRecall(Recall Recall)
        {
            // The route name carries the action, so insert and update are told apart by path, not
            // by HTTP verb.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.PostAsync("/api/Recall/InsertRecall", Recall, new JsonMediaTypeFormatter()))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<Recall>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }
        public async Task<Recall> UpdateRecall(Recall Recall)
        {
            // Updates use POST to the UpdateRecall route instead of PUT, and the server's copy of
            // the recall is returned.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.PostAsync("/api/Recall/UpdateRecall", Recall, new JsonMediaTypeFormatter()))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<Recall>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }
        public async Task NewRecallSent(List<Recall> list)
        {
            // Posts the whole list in one request as a JSON array; success returns nothing, so the
            // caller's Recall objects are left unchanged.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.PostAsync("/api/Recall/NewRecallSent", list, new JsonMediaTypeFormatter()))
            {
                if (!response.IsSuccessStatusCode)
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }

            }

        }
        public async Task DeleteRecall(Recall Recall)
        {
            // DeleteAsync can't send a body, so this DELETE is built by hand with the recall
            // serialized as UTF-8 JSON. The URI is BaseAddress text plus a path with no leading
            // slash, so the base address must end in a slash.
            var msg = new HttpRequestMessage
            {
                Method = HttpMethod.Delete,
                RequestUri = new Uri(_apiCallManager.ApiClient.BaseAddress + "api/Recall/DeleteRecall"),
                Content = new StringContent(JsonConvert.SerializeObject(Recall), Encoding.UTF8, "application/json")
            };
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.SendAsync(msg))
            {
                if (!response.IsSuccessStatusCode)
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        public async Task<List<RecallCode>> GetRecallCodeTranslated(int idLanguage)
        {
            // The language id picks which translation of the recall codes the server returns, e.g.
            // 1 gives /api/Recall/GetRecallCodeTranslated/1.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/Recall/GetRecallCodeTranslated/" + idLanguage))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<List<RecallCode>>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }
        public async Task<RecallCode> GetRecallCodeById(int idRecallCode)
        {
            // Fetches one code by its int id; the reply is read as a single RecallCode.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/Recall/GetRecallCodeById/" + idRecallCode))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<RecallCode>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        public async Task<List<RecallPeriod>> GetRecallPeriodTranslated(int idLanguage)
        {
            // Mirrors GetRecallCodeTranslated for recall periods.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/Recall/GetRecallPeriodTranslated/" + idLanguage))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<List<RecallPeriod>>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }
        public async Task<RecallPeriod> GetRecallPeriodById(int idRecallPeriod)
        {
            // Fetches one period by int id, built like GetRecallCodeById.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/Recall/GetRecallPeriodById/" + idRecallPeriod))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<RecallPeriod>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        public async Task<List<ClinicRecallType>> GetClinicRecallTypesByClinic(string idClinic)
        {
            // The route segment is GetClinicRecallType while the method says ByClinic; the clinic
            // id is appended unescaped.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/Recall/GetClinicRecallType/" + idClinic))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<List<ClinicRecallType>>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        public async Task<ClinicRecallType> InsertClinicRecallType(ClinicRecallType ClinicRecallType)
        {
            // Like the other inserts, the reply is read back as the stored ClinicRecallType.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.PostAsync("/api/Recall/InsertClinicRecallType", ClinicRecallType, new JsonMediaTypeFormatter()))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<ClinicRecallType>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        public async Task<ClinicRecallType> UpdateClinicRecallType(ClinicRecallType ClinicRecallType)
        {
            // Sent as POST to its own route, matching UpdateRecall rather than a PUT.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.PostAsync("/api/Recall/UpdateClinicRecallType", ClinicRecallType, new JsonMediaTypeFormatter()))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<ClinicRecallType>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        public async Task DeleteClinicRecallType(ClinicRecallType ClinicRecallType)
        {
            // Built by hand like DeleteRecall so the clinic recall type travels in the DELETE
            // body.
            var msg = new HttpRequestMessage
            {
                Method = HttpMethod.Delete,
                RequestUri = new Uri(_apiCallManager.ApiClient.BaseAddress + "api/Recall/DeleteClinicRecallType"),
                Content = new StringContent(JsonConvert.SerializeObject(ClinicRecallType), Encoding.UTF8, "application/json")
            };
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.SendAsync(msg))
            {
                // A success status ends the call with no result; any other status throws with the
                // body text.
                if (!response.IsSuccessStatusCode)
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }
    }
}

/*
 * Turns the server's treatment-set routes into typed async calls on the HttpClient that the
 * injected IApiCallManager exposes. The calls cover three levels: sets, set groups and set
 * subgroups. Reads send a GET, some with an id appended to the path, and deserialize the JSON
 * reply. Inserts and updates POST the object as JSON and return the server's copy, and deletes
 * send a DELETE whose body carries the whole object. A non-success status becomes a plain
 * Exception built from the response body, and each response is disposed when its using block ends.
 */
using PelleZo.ApiResponse;
using SELRELIA.Library;
using Newtonsoft.Json;
using System.Diagnostics.Metrics;

namespace SELRELIA.Library.Api
{
    /// <summary>
    /// Caches nothing, and each public method issues exactly one HTTP request, so a result always
    /// reflects the server at the moment of the call.
    /// </summary>
    public class TreatmentSetEndpoint
    {

        /// <summary>
        /// ApiClient is read through this field on every call rather than copied here, so each
        /// request uses whatever client and headers the manager holds at that time.
        /// </summary>
        private IApiCallManager _apiCallManager;

        /// <summary>
        /// The argument is not checked; a null manager only shows up on the first call, as a
        /// NullReferenceException when ApiClient is read.
        /// </summary>
        public TreatmentSetEndpoint(IApiCallManager apiCallManager)
        {
            _apiCallManager = apiCallManager;
        }

        #region TreatmentSet

        public async Task<List<TreatmentSet>> GetAllTreatmentSets()
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/treatmentset/GetAllSet"))
            {
                if (response.IsSuccessStatusCode)
                {
                    // ReadAsAsync chooses a media formatter from the response content type; a JSON
                    // null body deserializes to null, not to an empty list.
                    return await response.Content.ReadAsAsync<List<TreatmentSet>>();
                }
                else
                {
                    // The error body is passed through the formatters as a string, so it must be a
                    // JSON string in a supported content type; otherwise ReadAsAsync throws its
                    // own exception and this one is never built.
                    throw new Exception(await response.Content.ReadAsAsync<string>());
                }
            }
        }

        /// <summary>
        /// idArticle is appended without escaping: null gives a path ending in
        /// '/GetAllSetByArticle/', and a '/' or '?' inside the id changes the route or starts a
        /// query string.
        /// </summary>
        public async Task<List<TreatmentSet>> GetAllSetByIdArticle(string idArticle)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/treatmentset/GetAllSetByArticle/" + idArticle))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<List<TreatmentSet>>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsAsync<string>());
                }
            }
        }

        /// <summary>
        /// Same pattern keyed by clinic: idClinic "7" requests
        /// /api/treatmentset/GetAllTreatmentSetByIdClinic/7.
        /// </summary>
        public async Task<List<TreatmentSet>> GetAllTreatmentSetByIdClinic(string idClinic)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/treatmentset/GetAllTreatmentSetByIdClinic/" + idClinic))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<List<TreatmentSet>>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsAsync<string>());
                }
            }
        }

        /// <summary>
        /// Together with GetAllSetSubGroupByIdTreatmentSetGroup and GetAllSetGroupByIdClinic, this
        /// lets a caller walk from a clinic's groups to their subgroups and then to their sets.
        /// </summary>
        public async Task<List<TreatmentSet>> GetAllSetByIdTreatmentSetSubgroup(string idTreatmentSetSubGroup)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/treatmentset/GetAllSetByTreatmentSetSubgroup/" + idTreatmentSetSubGroup))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<List<TreatmentSet>>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsAsync<string>());
                }
            }
        }

        /// <summary>
        /// The argument goes out as the JSON body and is not modified here; the caller has to use
        /// the returned instance to see what the server stored.
        /// </summary>
        public async Task<TreatmentSet> InsertTreatmentSet(TreatmentSet TreatmentSet)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.PostAsJsonAsync("/api/treatmentset/InsertSet", TreatmentSet))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<TreatmentSet>();
                }
                else
                {
                    // Unlike the list reads, this reads the error body raw with ReadAsStringAsync,
                    // so plain text or JSON ends up verbatim in the exception message.
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        /// <summary>
        /// Uses POST, the same verb as InsertTreatmentSet; only the route tells the server to
        /// update rather than insert.
        /// </summary>
        public async Task<TreatmentSet> UpdateTreatmentSet(TreatmentSet TreatmentSet)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.PostAsJsonAsync("/api/treatmentset/UpdateSet", TreatmentSet))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<TreatmentSet>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        /// <summary>
        /// A success reply with a JSON null body returns null, so callers must check the result
        /// before using it.
        /// </summary>
        public async Task<TreatmentSet> GetTreatmentSetById(string idTreatmentSet)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/treatmentset/GetSetById/" + idTreatmentSet))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<TreatmentSet>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        public async Task DeleteTreatmentSet(TreatmentSet TreatmentSet)
        {
            // HttpClient.DeleteAsync cannot send content, so the request is built by hand to carry
            // the serialized set as UTF-8 JSON.
            var request = new HttpRequestMessage
            {
                Method = HttpMethod.Delete,
                RequestUri = new Uri(_apiCallManager.ApiClient.BaseAddress + "api/treatmentset/DeleteSet"),
                Content = new StringContent(JsonConvert.SerializeObject(TreatmentSet), System.Text.Encoding.UTF8, "application/json")
            };
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.SendAsync(request))
            {
                // Only failure is checked, and a success body is ignored, so the caller learns
                // nothing beyond the absence of an exception.
                if (!response.IsSuccessStatusCode)
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        #endregion

        #region TreatmentSetGroup

        /// <summary>
        /// Takes no filter; GetAllSetGroupByIdClinic is the variant limited to one clinic.
        /// </summary>
        public async Task<List<TreatmentSetGroup>> GetAllTreatmentSetGroups()
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/treatmentSet/GetAllSetGroup"))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<List<TreatmentSetGroup>>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsAsync<string>());
                }
            }
        }

        /// <summary>
        /// The clinic id is appended unescaped; null leaves the path ending in
        /// '/GetAllSetGroupByIdClinic/'.
        /// </summary>
        public async Task<List<TreatmentSetGroup>> GetAllSetGroupByIdClinic(string IdClinic)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/treatmentSet/GetAllSetGroupByIdClinic/" + IdClinic))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<List<TreatmentSetGroup>>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsAsync<string>());
                }
            }
        }

        public async Task<List<TreatmentSetGroup>> GetAllSetGroupByClinicAndArticleCatalog(string idClinic, int idArticleCatalog)
        {
            // The catalog id comes before the action name and the clinic id after it:
            // idArticleCatalog 3 with idClinic "abc" gives
            // /api/treatmentSet/3/GetAllSetGroupByClinicAndArticleCatalog/abc.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/treatmentSet/" + idArticleCatalog + "/GetAllSetGroupByClinicAndArticleCatalog/" + idClinic))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<List<TreatmentSetGroup>>();
                }
                else
                {
                    // Same formatter-based error read as the other list calls, so a plain-text
                    // error body makes the read itself throw.
                    throw new Exception(await response.Content.ReadAsAsync<string>());
                }
            }
        }

        /// <summary>
        /// Returns the group as the server sends it back, not the instance passed in.
        /// </summary>
        public async Task<TreatmentSetGroup> InsertTreatmentSetGroup(TreatmentSetGroup TreatmentSetGroup)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.PostAsJsonAsync("/api/treatmentSet/InsertSetGroup", TreatmentSetGroup))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<TreatmentSetGroup>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        /// <summary>
        /// POST like InsertTreatmentSetGroup; only the UpdateSetGroup route separates the two.
        /// </summary>
        public async Task<TreatmentSetGroup> UpdateTreatmentSetGroup(TreatmentSetGroup TreatmentSetGroup)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.PostAsJsonAsync("/api/treatmentSet/UpdateSetGroup", TreatmentSetGroup))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<TreatmentSetGroup>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        /// <summary>
        /// Returns null on a success reply whose body is JSON null.
        /// </summary>
        public async Task<TreatmentSetGroup> GetTreatmentSetGroupById(string idTreatmentSetGroup)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/treatmentSet/GetSetGroupById/" + idTreatmentSetGroup))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<TreatmentSetGroup>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        public async Task DeleteTreatmentSetGroup(TreatmentSetGroup TreatmentSetGroup)
        {
            // The same hand-built DELETE as DeleteTreatmentSet, with the group serialized by
            // Newtonsoft into the body; BaseAddress again must be set and end with '/'.
            var request = new HttpRequestMessage
            {
                Method = HttpMethod.Delete,
                RequestUri = new Uri(_apiCallManager.ApiClient.BaseAddress + "api/treatmentSet/DeleteSetGroup"),
                Content = new StringContent(JsonConvert.SerializeObject(TreatmentSetGroup), System.Text.Encoding.UTF8, "application/json")
            };
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.SendAsync(request))
            {
                if (!response.IsSuccessStatusCode)
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        #endregion

        #region TreatmentSetSubGroup

        /// <summary>
        /// Takes no filter; the clinic-scoped and group-scoped variants follow.
        /// </summary>
        public async Task<List<TreatmentSetSubGroup>> GetAllTreatmentSetSubGroups()
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/treatmentSet/GetAllSetSubGroup"))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<List<TreatmentSetSubGroup>>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsAsync<string>());
                }
            }
        }

        public async Task<List<TreatmentSetSubGroup>> GetAllSetSubGroupByIdClinic(string idClinic)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/treatmentSet/GetAllSetSubGroupByIdClinic/" + idClinic))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<List<TreatmentSetSubGroup>>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsAsync<string>());
                }
            }
        }

        /// <summary>
        /// Selects subgroups by their parent group id, appended unescaped, so the id must not
        /// contain '/', '?' or '#'.
        /// </summary>
        public async Task<List<TreatmentSetSubGroup>> GetAllSetSubGroupByIdTreatmentSetGroup(string idTreatmentSetGroup)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/treatmentSet/GetAllSetSubGroupByTreatmentSetGroup/" + idTreatmentSetGroup))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<List<TreatmentSetSubGroup>>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsAsync<string>());
                }
            }
        }

        /// <summary>
        /// Error handling switches to raw ReadAsStringAsync here, the same as the other inserts and
        /// updates.
        /// </summary>
        public async Task<TreatmentSetSubGroup> InsertTreatmentSetSubGroup(TreatmentSetSubGroup TreatmentSetSubGroup)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.PostAsJsonAsync("/api/treatmentSet/InsertSetSubGroup", TreatmentSetSubGroup))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<TreatmentSetSubGroup>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        /// <summary>
        /// POST to UpdateSetSubGroup; the request shape is identical to the insert apart from the
        /// route.
        /// </summary>
        public async Task<TreatmentSetSubGroup> UpdateTreatmentSetSubGroup(TreatmentSetSubGroup TreatmentSetSubGroup)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.PostAsJsonAsync("/api/treatmentSet/UpdateSetSubGroup", TreatmentSetSubGroup))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<TreatmentSetSubGroup>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        /// <summary>
        /// A single-object read; the id becomes the last path segment, so an empty id gives a path
        /// ending in '/GetSetSubGroupById/'.
        /// </summary>
        public async Task<TreatmentSetSubGroup> GetTreatmentSetSubGroupById(string idTreatmentSetSubGroup)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/treatmentSet/GetSetSubGroupById/" + idTreatmentSetSubGroup))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<TreatmentSetSubGroup>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        public async Task DeleteTreatmentSetSubGroup(TreatmentSetSubGroup TreatmentSetSubGroup)
        {
            // Sends the whole subgroup as the DELETE body, because DeleteAsync offers no way to
            // attach content.
            var request = new HttpRequestMessage
            {
                Method = HttpMethod.Delete,
                RequestUri = new Uri(_apiCallManager.ApiClient.BaseAddress + "api/treatmentSet/DeleteSetSubGroup"),
                Content = new StringContent(JsonConvert.SerializeObject(TreatmentSetSubGroup), System.Text.Encoding.UTF8, "application/json")
            };
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.SendAsync(request))
            {
                if (!response.IsSuccessStatusCode)
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }
        #endregion
    }
}

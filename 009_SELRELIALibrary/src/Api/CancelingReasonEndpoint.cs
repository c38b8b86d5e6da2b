/*
 * Maps the canceling-reason API and its per-language translations onto async calls through the
 * call manager's client. Reads put the language and id into path segments and deserialize the JSON
 * reply; inserts and updates POST the object as JSON; deletes send either the whole object as a
 * JSON body on a DELETE request or just an id in the route. Every non-success status becomes an
 * Exception whose message is the response body. Reasons and their translations go through separate
 * calls and routes.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using PelleZo.ApiResponse;
using Newtonsoft.Json;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Text;

namespace SELRELIA.Library.Api
{

    /// <summary>
    /// Keeps no state beyond the manager, so instances can be created per use or shared.
    /// </summary>
    public class CancelingReasonEndpoint
    {
        /// <summary>
        /// Read on every call, so each request uses the client the manager exposes at that moment.
        /// </summary>
        private IApiCallManager _apiCallManager;
        /// <summary>
        /// The manager is stored unchecked; a null one fails only when the first request is made.
        /// </summary>
        public CancelingReasonEndpoint(IApiCallManager apiCallManager)
        {
            _apiCallManager = apiCallManager;
        }

        /// <summary>
        /// The language comes before the action here: 2 gives /api/cancelingReason/2/List.
        /// </summary>
        public async Task<List<CancelingReason>> GetListOfCancelingReasonTranslated(int idLanguage)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/cancelingReason/" + idLanguage.ToString()+"/List"))
            {
                if (response.IsSuccessStatusCode)
                {
                    // A JSON null reply yields null rather than an empty list.
                    return await response.Content.ReadAsAsync<List<CancelingReason>>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        /// <summary>
        /// No language is sent; id 5 gives /api/cancelingReason/GetById/5.
        /// </summary>
        public async Task<CancelingReason> GetCancelingReasonById(int idCancelingReason)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/cancelingReason/GetById/" + idCancelingReason.ToString()))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<CancelingReason>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        /// <summary>
        /// The object is serialized by a JsonMediaTypeFormatter created for this call, and the
        /// reply is read back as a new CancelingReason; the argument stays unchanged.
        /// </summary>
        public async Task<CancelingReason> InsertCancelingReason(CancelingReason cancelingReason)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.PostAsync<CancelingReason>("/api/cancelingReason/Insert",cancelingReason, new JsonMediaTypeFormatter() ))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<CancelingReason>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        /// <summary>
        /// Updates go by POST to /api/cancelingReason/Update; the result comes from the reply, not
        /// the argument.
        /// </summary>
        public async Task<CancelingReason> UpdateCancelingReason(CancelingReason cancelingReason)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.PostAsync<CancelingReason>("/api/cancelingReason/Update",cancelingReason, new JsonMediaTypeFormatter()))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<CancelingReason>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        /// <summary>
        /// The whole reason travels as a JSON body, and the URI is the base address text plus
        /// "api/cancelingReason/Delete", so the base must end in a slash; a null base address
        /// leaves a relative string and the Uri constructor throws before any request.
        /// </summary>
        public async Task DeleteCancelingReason(CancelingReason cancelingReason)
        {
            // Nelze použít metodu DeleteAsync, ta nemá tělo zprávy tak je nutné použít SendAsync, ale tato metoda ale zase neumá serializovat JsonContent, proto serializace je jako string a pomocí http metody Delete
            var request = new HttpRequestMessage
            {
                Method = HttpMethod.Delete,
                RequestUri = new Uri(_apiCallManager.ApiClient.BaseAddress?.ToString() + "api/cancelingReason/Delete"),
                Content = new StringContent(JsonConvert.SerializeObject(cancelingReason), Encoding.UTF8, "application/json")
            };
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.SendAsync(request))
            {
                // A success body is ignored; only failure reaches the caller, as an Exception
                // carrying the body text.
                if (!response.IsSuccessStatusCode)
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        /// <summary>
        /// Id-only variant: DeleteAsync sends no body, so the id goes in the route, and 4 gives
        /// DELETE /api/cancelingReason/Delete/4, resolved from the host root because of the leading
        /// slash.
        /// </summary>
        public async Task DeleteCancelingReasonById(int idCancelingReason)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.DeleteAsync("/api/cancelingReason/Delete/" + idCancelingReason.ToString()))
            {
                if (!response.IsSuccessStatusCode)
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }

        }

        /// <summary>
        /// Both keys are in the path, language first: reason 5 in language 2 gives
        /// /api/cancelingReason/2/GetByIdTranslation/5.
        /// </summary>
        public async Task<CancelingReasonTranslation> GetCancelingReasonTranslationById(int idCancelingReason, int idLanguage)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/cancelingReason/" + idLanguage.ToString() + "/GetByIdTranslation/" + idCancelingReason.ToString()))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<CancelingReasonTranslation>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        /// <summary>
        /// Callers get no object back; a failure status is reported as an Exception with the body
        /// text.
        /// </summary>
        public async Task InsertCancelingReasonTranslation(CancelingReasonTranslation cancelingReasonTranslation)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.PostAsync<CancelingReasonTranslation>("/api/cancelingReason/InsertTranslation", cancelingReasonTranslation, new JsonMediaTypeFormatter()))
            {
                if (response.IsSuccessStatusCode)
                {
                    var responseContent = await response.Content.ReadAsAsync<CancelingReason>();
                    return;
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        /// <summary>
        /// The reply is read as a CancelingReasonTranslation and returned in place of the argument.
        /// </summary>
        public async Task<CancelingReasonTranslation> UpdateCancelingReasonTranslation(CancelingReasonTranslation cancelingReasonTranslation)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.PostAsync<CancelingReasonTranslation>("/api/cancelingReason/UpdateTranslation", cancelingReasonTranslation, new JsonMediaTypeFormatter()))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<CancelingReasonTranslation>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        /// <summary>
        /// Same body-carrying DELETE as for reasons, sent to
        /// "api/cancelingReason/DeleteTranslation" under the same rule that the base address ends
        /// in a slash.
        /// </summary>
        public async Task DeleteCancelingReasonTranslation(CancelingReasonTranslation cancelingReasonTranslation)
        {
            // Nelze použít metodu DeleteAsync, ta nemá tělo zprávy tak je nutné použít SendAsync, ale tato metoda ale zase neumá serializovat JsonContent, proto serializace je jako string a pomocí http metody Delete
            var request = new HttpRequestMessage
            {
                Method = HttpMethod.Delete,
                RequestUri = new Uri(_apiCallManager.ApiClient.BaseAddress?.ToString() + "api/cancelingReason/DeleteTranslation"),
                Content = new StringContent(JsonConvert.SerializeObject(cancelingReasonTranslation), Encoding.UTF8, "application/json")
            };
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.SendAsync(request))
            {
                // Success completes with no value; failure throws with the server's body text as
                // the message.
                if (!response.IsSuccessStatusCode)
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }
    }
}

/*
 * Wraps the language routes of a remote HTTP API in async methods that share the injected
 * manager's ApiClient. Integer ids are written into the route with ToString. Insert and update
 * POST the entity as JSON and return the deserialized reply. There are two ways to delete: one
 * sends the whole language as a JSON body on a DELETE, the other puts only the id in the route.
 * Any non-success status throws an Exception holding the response body text, and the response is
 * disposed whether the call succeeds or fails.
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
    public class LanguageEndpoint
    {
        private IApiCallManager _apiCallManager;

        public LanguageEndpoint(IApiCallManager apiCallManager)
        {
            _apiCallManager = apiCallManager;
        }

        public async Task<List<Language>> GetAllLanguages(int IdLanguage)
        {
            // The id sits in the middle of the route, so 3 gives "/api/language/3/List". The reply
            // is deserialized as a list.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/language/" + IdLanguage.ToString() + "/List"))
            {
                if (response.IsSuccessStatusCode)
                {
                    var result = await response.Content.ReadAsAsync<List<Language>>();
                    return result;
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        public async Task<Language> GetLanguageById(int idLanguage)
        {
            // The id goes at the end of the route, so 3 gives "/api/language/GetById/3".
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/language/GetById/" + idLanguage.ToString()))

            {
                if (response.IsSuccessStatusCode)
                {
                    var result = await response.Content.ReadAsAsync<Language>();
                    return result;
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        public async Task<Language> InsertLanguage(Language language)
        {
            // The returned Language is read from the response body, not taken from the argument,
            // so values set by the server appear only in the result.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.PostAsync("/api/language/Insert", language, new JsonMediaTypeFormatter()))
            {
                if (response.IsSuccessStatusCode)
                {
                    var result = await response.Content.ReadAsAsync<Language>();
                    return result;
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        public async Task<Language> UpdateLanguage(Language language)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.PostAsync("/api/language/Update", language, new JsonMediaTypeFormatter()))
            {
                if (response.IsSuccessStatusCode)
                {
                    var result = await response.Content.ReadAsAsync<Language>();
                    return result;
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        public async Task DeleteLanguage(Language language)
        {

            // DeleteAsync has no overload that takes a body, so a DELETE request is built by hand
            // with the language as UTF-8 JSON. The BaseAddress text is joined directly to
            // "api/language/Delete" with no slash added.
            HttpRequestMessage request = new HttpRequestMessage
            {
                Method = HttpMethod.Delete,
                RequestUri = new Uri(_apiCallManager.ApiClient.BaseAddress + "api/language/Delete"),
                Content = new StringContent(JsonConvert.SerializeObject(language), Encoding.UTF8, "application/json")
            };
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.SendAsync(request))
            {
                if (!response.IsSuccessStatusCode)
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }


        }

        public async Task DeleteLanguageById(int idLanguage)
        {
            // Only the id is sent, in the route, so 7 gives "/api/language/Delete/7" with no body.
            // DeleteLanguage instead reaches "api/language/Delete" with the entity as JSON.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.DeleteAsync("/api/language/Delete/" + idLanguage.ToString()))
            {
                // The body is read only to build the exception message; on success the method
                // returns nothing.
                if (!response.IsSuccessStatusCode)
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }
    }
}

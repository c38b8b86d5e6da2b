/*
 * Sends insert, update and delete calls for language translations to a remote HTTP API through the
 * injected manager's ApiClient. Insert and update POST the entity as JSON and return the object
 * deserialized from the reply. The two deletes either send the entity as a JSON body or put two
 * ids in the route. In every method a non-success status throws an Exception carrying the response
 * body text, and the response is disposed whether the call succeeds or fails.
 */
using PelleZo.ApiResponse;
using Newtonsoft.Json;
using System;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Text;
using System.Threading.Tasks;

namespace SELRELIA.Library.Api
{
    public class LanguageTranslationEndpoint
    {
        private IApiCallManager _apiCallManager;

        public LanguageTranslationEndpoint(IApiCallManager apiCallManager)
        {
            _apiCallManager = apiCallManager;
        }

        public async Task<LanguageTranslation> InsertLanguageTranslation(LanguageTranslation languageTranslation)
        {
            // The formatter writes the translation as JSON. The result is a new object read from
            // the reply, so values set by the server are seen only there.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.PostAsync("/api/languagetranslation/Insert", languageTranslation, new JsonMediaTypeFormatter()))
            {
                if (response.IsSuccessStatusCode)
                {
                    var result = await response.Content.ReadAsAsync<LanguageTranslation>();
                    return result;
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        public async Task<LanguageTranslation> UpdateLanguageTranslation(LanguageTranslation languageTranslation)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.PostAsync("/api/languagetranslation/Update", languageTranslation, new JsonMediaTypeFormatter()))
            {
                if (response.IsSuccessStatusCode)
                {
                    var result = await response.Content.ReadAsAsync<LanguageTranslation>();
                    return result;
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        public async Task DeleteLanguageTranslation(LanguageTranslation languageTranslation)
        {

            // A DELETE with a JSON body needs a hand-built request because DeleteAsync takes no
            // content. The address is the BaseAddress text joined directly to
            // "api/languagetranslation/Delete".
            HttpRequestMessage request = new HttpRequestMessage
            {
                Method = HttpMethod.Delete,
                RequestUri = new Uri(_apiCallManager.ApiClient.BaseAddress + "api/languagetranslation/Delete"),
                Content = new StringContent(JsonConvert.SerializeObject(languageTranslation), Encoding.UTF8, "application/json")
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
        /// Both ids go into the route and no body is sent, e.g. 2 and 5 give
        /// "/api/languagetranslation/2/Delete/5".
        /// </summary>
        public async Task DeleteLanguageTranslationById(int IdLanguageOrig, int IdLanguageTranslation)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.DeleteAsync("/api/languagetranslation/" + IdLanguageOrig.ToString() + "/Delete/" + IdLanguageTranslation.ToString()))
            {
                // Success completes with nothing; only a failure reads the body, which becomes the
                // exception message.
                if (!response.IsSuccessStatusCode)
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }
    }
}

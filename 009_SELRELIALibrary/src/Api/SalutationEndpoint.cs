/*
 * Calls the salutation routes, with plain and translated reads. The list comes with or without a
 * language id in the path, and a single salutation can be read by int id in plain or translated
 * form. Insert and update each POST to their own route and return the server's copy. Delete either
 * sends the full object as a JSON DELETE body or puts the id in the path. Any non-success status
 * throws an Exception whose message is the response body text.
 */
using PelleZo.ApiResponse;
using System.Collections.Generic;
using System.Net.Http.Headers;
using System.Net.Http;
using System;
using System.Threading.Tasks;
using System.Net.Http.Formatting;

namespace SELRELIA.Library.Api
{
    public class SalutationEndpoint
    {
        private IApiCallManager _apiCallManager;

        public SalutationEndpoint(IApiCallManager apiCallManager)
        {
            _apiCallManager = apiCallManager;
        }

        // GET api/salutation/List
        public async Task<List<Salutation>> GetAllSalutations()
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/salutation/List"))
            {
                if (response.IsSuccessStatusCode)
                {
                    // The whole list arrives as one JSON array, which ReadAsAsync turns into the
                    // list; an empty array gives an empty list.
                    return await response.Content.ReadAsAsync<List<Salutation>>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }
        // GET api/salutation/List/{idLanguage}
        public async Task<List<Salutation>> GetAllSalutationsTranslated(int idLanguage)
        {
            // The int is appended by string concatenation; for 3 the path becomes
            // /api/salutation/List/3.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/salutation/List/" + idLanguage))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<List<Salutation>>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        // GET api/salutation/GetById/{id}/
        public async Task<Salutation> GetSalutationById(int idSalutation)
        {
            // The int id is appended to the path. A missing salutation shows up as whatever status
            // the server returns, and a non-success status throws below.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/salutation/GetById/" + idSalutation))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<Salutation>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        // GET api/salutation/GetByIdTranslated/{id}/
        public async Task<Salutation> GetSalutationByIdTranslated(int idSalutation)
        {
            // The call sends only the salutation id and no language id, so this client does not
            // choose which language the server translates into.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/salutation/GetByIdTranslated/" + idSalutation))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<Salutation>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }
       
        // POST api/salutation/Insert
        public async Task<Salutation> InsertSalutation(Salutation salutation)
        {
            // Insert and update differ only by route and both POST. Each returns the deserialized
            // response rather than the argument.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.PostAsync("/api/salutation/Insert", salutation, new JsonMediaTypeFormatter()))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<Salutation>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        // POST api/salutation/Update
        public async Task<Salutation> UpdateSalutation(Salutation salutation)
        {
            // Updates use POST to a separate Update route rather than PUT.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.PostAsync("/api/salutation/Update", salutation, new JsonMediaTypeFormatter()))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<Salutation>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        // DELETE api/salutation/Delete
        public async Task DeleteSalutation(Salutation salutation)
        {
            // HttpClient.DeleteAsync cannot carry content, so this request is built by hand. Its
            // address is BaseAddress plus "api/salutation/Delete" by string concatenation, so the
            // base has to end in "/".
            HttpRequestMessage request = new HttpRequestMessage
            {
                Method = HttpMethod.Delete,
                RequestUri = new Uri(_apiCallManager.ApiClient.BaseAddress + "api/salutation/Delete"),
                Content = new StringContent(Newtonsoft.Json.JsonConvert.SerializeObject(salutation), System.Text.Encoding.UTF8, "application/json")
            };
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.SendAsync(request))
            {
                if (!response.IsSuccessStatusCode)
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        // DELETE api/salutation/Delete/{id}/
        public async Task DeleteSalutationById(int idSalutation)
        {
            // This delete sends no body, only the id in the path; for 5 the path is
            // /api/salutation/Delete/5.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.DeleteAsync("/api/salutation/Delete/" + idSalutation))
            {
                if (!response.IsSuccessStatusCode)
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }
    }
}

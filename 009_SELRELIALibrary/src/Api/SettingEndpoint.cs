/*
 * Calls the per-clinic setting routes. A GET lists a clinic's settings, and POSTs insert and
 * update one setting and return the server's copy. A hand-built DELETE sends the setting as a JSON
 * body. A non-success status throws an Exception whose message is the response body.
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
    public class SettingEndpoint
    {
        private IApiCallManager _apiCallManager;

        public SettingEndpoint(IApiCallManager apiCallManager)
        {
            _apiCallManager = apiCallManager;
        }

        // GET: api/Setting/{idClinic}/List
        public async Task<List<Setting>> GetAll(string idClinic)
        {
            // The clinic id sits in the middle of the path, unescaped; for clinic 7 the request is
            // /api/Setting/7/List.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/Setting/" + idClinic + "/List"))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<List<Setting>>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        // POST api/Setting/Insert
        public async Task<Setting> InsertSetting(Setting Setting)
        {
            // The setting is serialized with JsonMediaTypeFormatter. The caller gets the
            // deserialized response, not its own argument.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.PostAsync("/api/Setting/Insert", Setting, new JsonMediaTypeFormatter()))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<Setting>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        // POST api/Setting/Update
        public async Task<Setting> UpdateSetting(Setting Setting)
        {
            // Updates go as POST to their own route rather than as PUT.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.PostAsync("/api/Setting/Update", Setting, new JsonMediaTypeFormatter()))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<Setting>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        // DELETE api/Setting/Delete
        public async Task DeleteSetting(Setting Setting)
        {
            // A DELETE with a body needs HttpRequestMessage. The address is BaseAddress plus
            // relative text, so the base must end in "/" and its path is kept, unlike the
            // leading-slash paths above, which start from the host root.
            HttpRequestMessage request = new HttpRequestMessage
            {
                Method = HttpMethod.Delete,
                RequestUri = new Uri(_apiCallManager.ApiClient.BaseAddress + "api/Setting/Delete"),
                Content = new StringContent(Newtonsoft.Json.JsonConvert.SerializeObject(Setting), System.Text.Encoding.UTF8, "application/json")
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

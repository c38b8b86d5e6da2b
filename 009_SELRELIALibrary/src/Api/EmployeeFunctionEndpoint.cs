/*
 * Client-side wrapper for the employee-function routes of a remote HTTP API. Each public method
 * sends exactly one request through the HttpClient held by the injected IApiCallManager, then
 * either deserializes the JSON reply or throws. Reads and deletes by id put the id in the URL
 * path, while inserts and updates send the whole object as a JSON body. The only state is the
 * shared manager, so the methods can be called in any order.
 */
using PelleZo.ApiResponse;
using System.Text;
using Newtonsoft.Json;
using System.Net.Http.Json;
using System.Net.Http.Formatting;

namespace SELRELIA.Library.Api
{
    public class EmployeeFunctionEndpoint
    {
        /// <summary>
        /// Every request goes through this manager's ApiClient, so whatever base address and
        /// settings that client has apply to all calls here.
        /// </summary>
        private IApiCallManager _apiCallManager;

        /// <summary>
        /// The manager isn't checked here; a null one only shows up as a NullReferenceException at
        /// the first call.
        /// </summary>
        public EmployeeFunctionEndpoint(IApiCallManager apiCallManager)
        {
            _apiCallManager = apiCallManager;
        }

        public async Task<List<EmployeeFunction>> GetEmployeeFunctionsTranslated(int IdLanguage)
        {
            // The int is turned into text and appended, e.g. IdLanguage 3 gives
            // /api/EmployeeFunctions/Transalated/3. The leading slash makes the path resolve from
            // the root of the client's base address.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/EmployeeFunctions/Transalated/" + IdLanguage))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<List<EmployeeFunction>>();
                }
                else
                {
                    // Any non-success status becomes a plain Exception whose message is the
                    // response body text, so callers can't tell status codes apart by exception
                    // type.
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        public async Task<EmployeeFunction> GetEmployeeFunctionById(string IdEmployeeFunction)
        {
            // The id is appended without escaping, so it must already be valid path text.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/EmployeeFunctions/" + IdEmployeeFunction))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<EmployeeFunction>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        public async Task<EmployeeFunction> InsertEmployeeFunction(EmployeeFunction EmployeeFunction)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.PostAsync("/api/EmployeeFunctions", EmployeeFunction, new JsonMediaTypeFormatter()))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<EmployeeFunction>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        public async Task<EmployeeFunction> UpdateEmployeeFunction(EmployeeFunction EmployeeFunction)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.PutAsync("/api/EmployeeFunctions", EmployeeFunction, new JsonMediaTypeFormatter()))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<EmployeeFunction>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        public async Task DeleteEmployeeFunction(EmployeeFunction EmployeeFunction)
        {
            // HttpClient.DeleteAsync has no overload that takes a body, so this DELETE is built by
            // hand to carry the serialized object. Its absolute URI is made by joining
            // BaseAddress's text with a path that has no leading slash, so it hits the expected
            // route only when the base address ends in a slash.
            var msg = new HttpRequestMessage
            {
                Method = HttpMethod.Delete,
                RequestUri = new Uri(_apiCallManager.ApiClient.BaseAddress + "api/EmployeeFunctions"),
                Content = new StringContent(JsonConvert.SerializeObject(EmployeeFunction), Encoding.UTF8, "application/json")
            };
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.SendAsync(msg))
            {
                if (!response.IsSuccessStatusCode)
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        public async Task DeleteEmployeeFunctionById(string IdEmployeeFunction)
        {
            // Deleting by id needs no body, so the stock DeleteAsync is enough; success returns
            // nothing.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.DeleteAsync("/api/EmployeeFunctions/" + IdEmployeeFunction))
            {
                if (!response.IsSuccessStatusCode)
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

    }
}

/*
 * Wraps the server's employee privilege routes in async calls over the shared HttpClient from an
 * IApiCallManager. The queries deserialize a successful JSON body into EmployeePrivilege or
 * Privilege objects. The commands check only the status code and ignore any success body. Every
 * non-success response becomes a plain Exception carrying the response body text, and the using
 * block then disposes the response.
 */
using PelleZo.ApiResponse;
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using System.Net.Http;
using System.Net.Http.Headers;
using Newtonsoft.Json;
using System.Net.Http.Formatting;

namespace SELRELIA.Library.Api
{
    public class EmployeePrivilegeEndpoint
    {
        private IApiCallManager _apiCallManager;

        public EmployeePrivilegeEndpoint(IApiCallManager apiCallManager)
        {
            _apiCallManager = apiCallManager;
        }

        public async Task<List<EmployeePrivilege>> GetByClinic(string idClinic)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/EmployeePrivilege/GetByClinic/" + idClinic))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<List<EmployeePrivilege>>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        /// <summary>
        /// The arguments come clinic first, but the route puts the employee id first: idClinic "3"
        /// and IdEmployee "7" request "/api/EmployeePrivilege/7/GetByClinicAndPractitioner/3".
        /// </summary>
        public async Task<List<EmployeePrivilege>> GetByClinicAndPractitioner(string idClinic, string IdEmployee)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/EmployeePrivilege/" + IdEmployee + "/GetByClinicAndPractitioner/" + idClinic))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<List<EmployeePrivilege>>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }

        }
        public async Task CopyFromDefault(string idClinic, string IdEmployee)
        {
            // This is issued as a GET with no body, using the same employee-then-clinic route
            // order. Success is judged only by the status code, and the response body is
            // discarded.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/EmployeePrivilege/" + IdEmployee + "/CopyFromDefault/" + idClinic))
            {
                if (!response.IsSuccessStatusCode)
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        public async Task InsertEmployeePrivilege(EmployeePrivilege EmployeePrivilege)
        {
            // The privilege is serialized by JsonMediaTypeFormatter as the request body, and
            // nothing is read back on success.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.PostAsync("/api/EmployeePrivilege/Insert", EmployeePrivilege, new JsonMediaTypeFormatter()))
            {
                if (!response.IsSuccessStatusCode)
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        public async Task DeleteEmployeePrivilege(EmployeePrivilege EmployeePrivilege)
        {
            // HttpClient has no DeleteAsync overload that carries content, so the request is built
            // by hand to send the privilege as a UTF-8 JSON body serialized with Newtonsoft.Json.
            // The URI is appended to BaseAddress, which therefore must be non-null and end in "/".
            HttpRequestMessage request = new HttpRequestMessage { Method = HttpMethod.Delete, RequestUri = new Uri(_apiCallManager.ApiClient.BaseAddress + "api/EmployeePrivilege/Delete"), Content = new StringContent(JsonConvert.SerializeObject(EmployeePrivilege), Encoding.UTF8, "application/json") };
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.SendAsync(request))
            {
                if (!response.IsSuccessStatusCode)
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }


        public async Task<Privilege> GetPrivilegeById(int idPrivilege)
        {
            // The integer id is converted with ToString and appended to the route; for example, 12
            // requests "/api/EmployeePrivilege/GetPrivilegeById/12".
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/EmployeePrivilege/GetPrivilegeById/" + idPrivilege.ToString()))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<Privilege>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        public async Task<List<Privilege>> GetListOfPrivilegeTranslated(int idLanguage)
        {
            // The language id becomes the last route segment; for example, 2 requests
            // ".../GetListOfPrivilegeTranslated/2". A success body is read as a list of Privilege.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/EmployeePrivilege/GetListOfPrivilegeTranslated/" + idLanguage.ToString()))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<List<Privilege>>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }


        }
    }
}

/*
 * Wraps the laboratory routes of a remote HTTP API in typed async methods that all send through
 * the client held by the injected IApiCallManager. Reads issue GET requests with the id added to
 * the end of the route. Insert and update POST the entity as JSON, and delete sends a DELETE with
 * the entity as a JSON body. Each method awaits the response and disposes it when done. On a
 * success status it deserializes the body; otherwise it throws an Exception whose message is the
 * response body text. Only the manager reference is kept, so the methods can be called in any
 * order.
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
    public class LaboratoryEndpoint
    {
        /// <summary>
        /// This is the only route to the HttpClient, and each method reads ApiClient from it at
        /// call time.
        /// </summary>
        private IApiCallManager _apiCallManager;

        public LaboratoryEndpoint(IApiCallManager apiCallManager)
        {
            _apiCallManager = apiCallManager;
        }

        public async Task<List<Laboratory>> GetByIdCompany(string idCompany)
        {
            // The id is added as raw text with no escaping, so a null idCompany becomes an empty
            // string and the route ends in "GetByIdCompany/". The leading slash makes the path
            // resolve from the host root of BaseAddress.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/Laboratory/GetByIdCompany/" + idCompany))
            {
                if (response.IsSuccessStatusCode)
                {
                    var result = await response.Content.ReadAsAsync<List<Laboratory>>();
                    return result;
                }
                else
                {
                    // Every non-success status becomes a plain Exception holding the server's body
                    // text, so callers can tell failures apart only by message, not by status
                    // code.
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        public async Task<List<Laboratory>> GetActiveByIdCompany(string idCompany)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/Laboratory/GetActiveByIdCompany/" + idCompany))
            {
                if (response.IsSuccessStatusCode)
                {
                    var result = await response.Content.ReadAsAsync<List<Laboratory>>();
                    return result;
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }


        public async Task<bool> CanDelete(string idLaboratory)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/Laboratory/CanDelete/" + idLaboratory))
            {
                if (response.IsSuccessStatusCode)
                {
                    // The body must be a JSON boolean, and it is returned as is.
                    var result = await response.Content.ReadAsAsync<bool>();
                    return result;
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        public async Task<Laboratory> GetLaboratoryById(string idLaboratory)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/Laboratory/GetLaboratoryById/" + idLaboratory))
            {
                if (response.IsSuccessStatusCode)
                {
                    var result = await response.Content.ReadAsAsync<Laboratory>();
                    return result;
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        public async Task<Laboratory> InsertLaboratory(Laboratory Laboratory)
        {
            // JsonMediaTypeFormatter writes the entity as the JSON body. The returned Laboratory
            // is deserialized from the response, so any values the server sets appear only in the
            // result, not in the argument.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.PostAsync("/api/Laboratory/Insert", Laboratory, new JsonMediaTypeFormatter()))
            {
                if (response.IsSuccessStatusCode)
                {
                    var result = await response.Content.ReadAsAsync<Laboratory>();
                    return result;
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        public async Task<Laboratory> UpdateLaboratory(Laboratory Laboratory)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.PostAsync("/api/Laboratory/Update", Laboratory, new JsonMediaTypeFormatter()))
            {
                if (response.IsSuccessStatusCode)
                {
                    var result = await response.Content.ReadAsAsync<Laboratory>();
                    return result;
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        public async Task DeleteLaboratory(Laboratory Laboratory)
        {

            // HttpClient.DeleteAsync cannot carry a body, so the request is built by hand to send
            // the entity as UTF-8 JSON. Here the address is the BaseAddress text followed directly
            // by "api/Laboratory/Delete", with no slash added between them.
            HttpRequestMessage request = new HttpRequestMessage
            {
                Method = HttpMethod.Delete,
                RequestUri = new Uri(_apiCallManager.ApiClient.BaseAddress + "api/Laboratory/Delete"),
                Content = new StringContent(JsonConvert.SerializeObject(Laboratory), Encoding.UTF8, "application/json")
            };
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.SendAsync(request))
            {
                // On success nothing is returned and the body is not read.
                if (!(response.IsSuccessStatusCode))
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }


        }





    }
}

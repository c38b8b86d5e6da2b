/*
 * Client calls for a company's canceling reasons on the remote API: copying defaults for a
 * language into a company, listing, checking whether one can be deleted, reading, inserting,
 * updating and deleting. Every method sends one request through the HttpClient of the injected
 * IApiCallManager. On success it returns nothing or the JSON reply deserialized, and on a
 * non-success status it throws an Exception whose message is the reply body. There are two delete
 * forms: one sends the whole object as a JSON body, the other puts only the id in the URL.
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
    public class CompanyCancelingReasonEndpoint
    {

        /// <summary>
        /// Set only by the constructor. Its ApiClient is read at each call, so a null argument
        /// shows up as a NullReferenceException on first use.
        /// </summary>
        private IApiCallManager _apiCallManager;
        public CompanyCancelingReasonEndpoint(IApiCallManager apiCall)
        {
            _apiCallManager = apiCall;
        }

        public async Task CopyFromDefaultToCCReason(string idCompany, int idLanguage)
        {
            // The copy is triggered by a GET whose reply body is discarded on success. idCompany
            // "k1" and idLanguage 3 call "/api/companyCancelingReason/k1/Copy/3".
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync($"/api/companyCancelingReason/{idCompany}/Copy/{idLanguage}"))
            {
                if (response.IsSuccessStatusCode)
                {
                    return;
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        } 

        public async Task<List<CompanyCancelingReason>> GetListOfCompanyCancelingReason(string idCompany)
        {
            // The company id comes before the "List" segment, as in
            // "/api/companyCancelingReason/k1/List". A JSON array reply becomes the list, and an
            // empty array gives an empty list.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync($"/api/companyCancelingReason/{idCompany}/List"))
            {
                if (response.IsSuccessStatusCode)
                {
                    List<CompanyCancelingReason> allCompanyCancelingReason = await response.Content.ReadAsAsync<List<CompanyCancelingReason>>();
                    return allCompanyCancelingReason;
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }
        public async Task<bool> CanDelete(string idCompanyCancelingReason)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync($"/api/companyCancelingReason/CanDelete/{idCompanyCancelingReason}"))
            {
                if (response.IsSuccessStatusCode)
                {
                    // Returns the boolean the server sends; no local rule decides it.
                    return await response.Content.ReadAsAsync<bool>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }
        public async Task<CompanyCancelingReason> GetCompanyCancelingReasonById(string idCompanyCancelingReason)
        {
            // The id is inserted unencoded as the last segment; a null id produces ".../GetById/"
            // with an empty segment.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync($"/api/companyCancelingReason/GetById/{idCompanyCancelingReason}"))
            {
                if (response.IsSuccessStatusCode)
                {
                    CompanyCancelingReason companyCancelingReason = await response.Content.ReadAsAsync<CompanyCancelingReason>();
                    return companyCancelingReason;
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }
        public async Task<CompanyCancelingReason> InsertCompanyCancelingReason(CompanyCancelingReason companyCancelingReason)
        {
            // JsonMediaTypeFormatter writes the argument as the body. The returned object is the
            // one deserialized from the reply, not the argument.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.PostAsync<CompanyCancelingReason>("/api/companyCancelingReason/Insert", companyCancelingReason, new JsonMediaTypeFormatter()))
            {
                if (response.IsSuccessStatusCode)
                {
                    CompanyCancelingReason newCompanyCancelingReason = await response.Content.ReadAsAsync<CompanyCancelingReason>();
                    return newCompanyCancelingReason;
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }
        public async Task<CompanyCancelingReason> UpdateCompanyCancelingReason(CompanyCancelingReason companyCancelingReason)
        {
            // Same flow as InsertCompanyCancelingReason, sent to the update route.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.PostAsync<CompanyCancelingReason>("/api/companyCancelingReason/Update", companyCancelingReason, new JsonMediaTypeFormatter()))
            {
                if (response.IsSuccessStatusCode)
                {
                    CompanyCancelingReason updatedCompanyCancelingReason = await response.Content.ReadAsAsync<CompanyCancelingReason>();
                    return updatedCompanyCancelingReason;
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }
        public async Task DeleteCompanyCancelingReason(CompanyCancelingReason companyCancelingReason)
        {
            // DeleteAsync cannot carry a body, so this DELETE is built by hand with the object
            // serialized as UTF-8 JSON. Its absolute URI appends a slash-less path to BaseAddress,
            // so BaseAddress must end in '/'.
            HttpRequestMessage requestMessage = new HttpRequestMessage
            {
                Method = HttpMethod.Delete,
                RequestUri = new Uri(_apiCallManager.ApiClient.BaseAddress + "api/companyCancelingReason/Delete"),
                Content = new StringContent(JsonConvert.SerializeObject(companyCancelingReason), Encoding.UTF8, "application/json")
            };

            using (HttpResponseMessage response = await _apiCallManager.ApiClient.SendAsync(requestMessage))
            {
                if (response.IsSuccessStatusCode)
                {
                    return;
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }
        public async Task DeleteCompanyCancelingReasonById(string idCompanyCancelingReason)
        {
            // This delete sends no body, only the id in the path. The leading '/' makes it resolve
            // from the host root, unlike the overload above, which appends to BaseAddress.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.DeleteAsync($"/api/companyCancelingReason/Delete/{idCompanyCancelingReason}"))
            {
                if (response.IsSuccessStatusCode)
                {
                    return;
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }
    }
}

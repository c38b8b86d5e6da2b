/*
 * Wraps the ClinicTreatmentTitle routes of a remote HTTP API in async methods that share one
 * pattern. Each method sends one request through the HttpClient held by the injected
 * IApiCallManager. On a success status it returns nothing or the JSON body deserialized into
 * ClinicTreatmentTitle objects, and on any other status it throws an Exception whose message is
 * the response body text. Reads and the copy action use GET, insert and update POST the object as
 * JSON, and delete sends a DELETE with the object as a JSON body. Each response is read before its
 * using block disposes it.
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
    public class ClinicTreatmentTitleEndpoint
    {
        /// <summary>
        /// The client is read from this manager at each call and not cached, so every request uses
        /// whatever ApiClient the manager holds at that moment. A null manager passed to the
        /// constructor only fails later, at the first call.
        /// </summary>
        private IApiCallManager _apiCallManager;
        public ClinicTreatmentTitleEndpoint(IApiCallManager apiCallManager)
        {
            _apiCallManager = apiCallManager;
        }

        public async Task CopyDefault(string idClinic, int idLanguage)
        {
            // The route starts with '/', so by standard relative-URI resolution it replaces any
            // path part of BaseAddress. Ids go in unencoded: idClinic "c1" and idLanguage 2 give
            // "/api/ClinicTreatmentTitle/c1/CopyDefault/2", and a null idClinic leaves an empty
            // segment.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync($"/api/ClinicTreatmentTitle/{idClinic}/CopyDefault/{idLanguage}"))
            {
                if (response.IsSuccessStatusCode)
                {
                    return;
                }
                else
                {
                    // A failed status is reported only through the body text. An empty body yields
                    // an Exception with an empty message, and the status code itself is not kept.
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        public async Task<List<ClinicTreatmentTitle>> GetAllByIdClinic(string idClinic)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync($"/api/ClinicTreatmentTitle/GetAllByIdClinic/{idClinic}"))
            {
                if (response.IsSuccessStatusCode)
                {
                    // A JSON array in the reply becomes the list, and an empty array gives an
                    // empty list.
                    List<ClinicTreatmentTitle> clinicTreatmentTitles = await response.Content.ReadAsAsync<List<ClinicTreatmentTitle>>();
                    return clinicTreatmentTitles;
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        public async Task<bool> CanDelete(string idClinicTreatmentTitle)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync($"/api/ClinicTreatmentTitle/CanDelete/{idClinicTreatmentTitle}"))
            {
                if (response.IsSuccessStatusCode)
                {
                    // The body is read as a JSON boolean, so the result is exactly the server's
                    // answer, with no local check.
                    return await response.Content.ReadAsAsync<bool>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        public async Task<ClinicTreatmentTitle> GetClinicTreatmentTitleById(string idClinicTreatmentTitle)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync($"/api/ClinicTreatmentTitle/GetClinicTreatmentTitleById/{idClinicTreatmentTitle}"))
            {
                if (response.IsSuccessStatusCode)
                {
                    ClinicTreatmentTitle clinicTreatmentTitle = await response.Content.ReadAsAsync<ClinicTreatmentTitle>();
                    return clinicTreatmentTitle;
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        public async Task<ClinicTreatmentTitle> InsertClinicTreatmentTitle(ClinicTreatmentTitle ClinicTreatmentTitle)
        {
            // JsonMediaTypeFormatter serializes the argument as the request body. The result is a
            // new instance deserialized from the reply, not the argument passed in.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.PostAsync<ClinicTreatmentTitle>("/api/ClinicTreatmentTitle/Insert", ClinicTreatmentTitle, new JsonMediaTypeFormatter()))
            {
                if (response.IsSuccessStatusCode)
                {
                    ClinicTreatmentTitle newClinicTreatmentTitle = await response.Content.ReadAsAsync<ClinicTreatmentTitle>();
                    return newClinicTreatmentTitle;
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        public async Task<ClinicTreatmentTitle> UpdateClinicTreatmentTitle(ClinicTreatmentTitle ClinicTreatmentTitle)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.PostAsync<ClinicTreatmentTitle>("/api/ClinicTreatmentTitle/Update", ClinicTreatmentTitle, new JsonMediaTypeFormatter()))
            {
                if (response.IsSuccessStatusCode)
                {
                    ClinicTreatmentTitle updateClinicTreatmentTitle = await response.Content.ReadAsAsync<ClinicTreatmentTitle>();
                    return updateClinicTreatmentTitle;
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        public async Task DeleteClinicTreatmentTitle(ClinicTreatmentTitle ClinicTreatmentTitle)
        {
            // DeleteAsync takes no body, so this request is built by hand: the object is
            // serialized with Newtonsoft.Json as UTF-8 application/json. The URI is made by
            // concatenating BaseAddress with a path that has no leading slash, which joins
            // correctly only when BaseAddress ends in '/'.
            HttpRequestMessage requestMessage = new HttpRequestMessage
            {
                Method = HttpMethod.Delete,
                RequestUri = new Uri(_apiCallManager.ApiClient.BaseAddress + "api/ClinicTreatmentTitle/Delete"),
                Content = new StringContent(JsonConvert.SerializeObject(ClinicTreatmentTitle), Encoding.UTF8, "application/json")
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
    }
}

/*
 * Wraps the server's ClinicNoteType routes: copying defaults into a clinic for a language, listing
 * a clinic's note types, checking whether one can be deleted, and get, insert, update and delete
 * of single entries. Each call uses the HttpClient from the injected IApiCallManager. A success
 * status leads to deserializing the body where a value is returned, and any other status throws an
 * Exception carrying the response text.
 */
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using System.Collections.Generic;
using PelleZo.ApiRequest;
using PelleZo.ApiResponse;
using Newtonsoft.Json;
using System.Net.Http.Formatting;

namespace SELRELIA.Library.Api
{
    public class ClinicNoteTypeEndpoint
    {
        /// <summary>
        /// Supplies the HttpClient, read anew on each call.
        /// </summary>
        private IApiCallManager _apiCallManager;

        public ClinicNoteTypeEndpoint(IApiCallManager apiCallManager)
        {
            _apiCallManager = apiCallManager;
        }

        /// <summary>
        /// Triggers the copy with a GET; idClinic "3" and idLanguage 2 give
        /// /api/ClinicNoteType/3/CopyDefault/2.
        /// </summary>
        public async Task CopyDefault(string idClinic,int idLanguage)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/ClinicNoteType/" + idClinic + "/CopyDefault/"+ idLanguage.ToString()))
            {
                if (!response.IsSuccessStatusCode)
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        /// <summary>
        /// Lists a clinic's note types from the JSON body.
        /// </summary>
        public async Task<List<ClinicNoteType>> GetAllByIdClinic(string idClinic)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/ClinicNoteType/GetAllByIdClinic/" + idClinic))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<List<ClinicNoteType>>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        /// <summary>
        /// Note type ids are ints here and enter the route through ToString, so 42 gives
        /// /api/ClinicNoteType/CanDelete/42; a failure status throws rather than returning false.
        /// </summary>
        public async Task<Boolean> CanDelete(int idClinicNoteType)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/ClinicNoteType/CanDelete/" + idClinicNoteType.ToString()))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<Boolean>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        /// <summary>
        /// Fetches one note type by its int id.
        /// </summary>
        public async Task<ClinicNoteType> GetClinicNoteTypeById(int idClinicNoteType)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/ClinicNoteType/GetClinicNoteTypeById/" + idClinicNoteType.ToString()))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<ClinicNoteType>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }
        /// <summary>
        /// Insert and Update use the short action names under /api/ClinicNoteType, both by POST,
        /// and return the server's copy.
        /// </summary>
        public async Task<ClinicNoteType> InsertClinicNoteType(ClinicNoteType ClinicNoteType)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.PostAsync("/api/ClinicNoteType/Insert", ClinicNoteType, new JsonMediaTypeFormatter()))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<ClinicNoteType>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        public async Task<ClinicNoteType> UpdateClinicNoteType(ClinicNoteType ClinicNoteType)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.PostAsync("/api/ClinicNoteType/Update", ClinicNoteType, new JsonMediaTypeFormatter()))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<ClinicNoteType>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        /// <summary>
        /// HttpClient.DeleteAsync cannot carry a body, so the DELETE is built by hand with the note
        /// type serialized to JSON.
        /// </summary>
        public async Task DeleteClinicNoteType(ClinicNoteType ClinicNoteType)
        {
            // The absolute URI is built from BaseAddress's string form, so a missing BaseAddress
            // leaves a relative string that the Uri constructor rejects.
            HttpRequestMessage httpRequestMessage = new HttpRequestMessage()
            {
                Method = HttpMethod.Delete,
                RequestUri = new Uri(_apiCallManager.ApiClient.BaseAddress?.ToString() + "api/ClinicNoteType/Delete"),
                Content = new StringContent(JsonConvert.SerializeObject(ClinicNoteType), Encoding.UTF8, "application/json")
            };
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.SendAsync(httpRequestMessage))
            {
                if (!response.IsSuccessStatusCode)
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }
    }
}

/*
 * Client calls for the /api/clinicoas resource keyed by clinic id. GET and DELETE put the id in
 * the path, while insert (POST) and update (PUT) send the ClinicOA as JSON. A non-success status
 * throws an Exception carrying the response body. Insert and update return nothing, so any values
 * set by the server are not read back.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using PelleZo.ApiResponse;
using System.Net.Http.Formatting;

namespace SELRELIA.Library.Api
{
    public class ClinicOAEndpoint
    {
        /// <summary>
        /// Readonly, so the manager set in the constructor stays for the life of the instance.
        /// </summary>
        private readonly IApiCallManager _apiCallManager;

        public ClinicOAEndpoint(IApiCallManager apiCallManager)
        {
            _apiCallManager = apiCallManager;
        }

        /// <summary>
        /// Reads the ClinicOA for one clinic; idClinic "3" gives /api/clinicoas/3.
        /// </summary>
        public async Task<ClinicOA> GetClinicOAById(string idClinic)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/clinicoas/" + idClinic))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<ClinicOA>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        public async Task InsertClinicOA(ClinicOA clinicOA)
        {

            using (HttpResponseMessage response = await _apiCallManager.ApiClient.PostAsync("/api/clinicoas", clinicOA, new JsonMediaTypeFormatter()))
            {
                if (!response.IsSuccessStatusCode)
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        public async Task UpdateClinicOA(ClinicOA clinicOA)
        {
            // Update uses PUT on the collection path, so which record changes depends only on data
            // inside the body.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.PutAsync("/api/clinicoas", clinicOA, new JsonMediaTypeFormatter()))
            {
                if (!response.IsSuccessStatusCode)
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        public async Task DeleteClinicOAById(string idClinic)
        {
            // Deletes by id in the path, with no body.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.DeleteAsync("/api/clinicoas/" + idClinic))
            {
                if (!response.IsSuccessStatusCode)
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }
    }
}

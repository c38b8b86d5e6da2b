/*
 * Wraps the server's waiting-list routes in typed async calls over the IApiCallManager's
 * HttpClient, listing entries by clinic or by company, reading one entry by id, and inserting,
 * updating or deleting entries. Each method sends one request and deserializes the JSON reply
 * where there is one. A non-success status becomes an Exception holding the raw body text, and
 * each response is disposed when its using block ends.
 */
using SELRELIA.Library;
using PelleZo.ApiResponse;
using Newtonsoft.Json;

namespace SELRELIA.Library.Api
{
    public class WaitingListEndpoint
    {
        /// <summary>
        /// The manager is the only state kept; calls share nothing else and can run in any order.
        /// </summary>
        private IApiCallManager _apiCallManager;
        public WaitingListEndpoint(IApiCallManager apiCallManager)
        {
            _apiCallManager = apiCallManager;
        }

        #region GetWaitingListForClinic
        public async Task<List<WaitingList>> GetWaitingListForClinic(string idClinic)
        {
            // The clinic id sits between waitingList and List: idClinic "c9" requests
            // /api/waitingList/c9/List.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/waitingList/" + idClinic + "/List"))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<List<WaitingList>>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }
        #endregion

        #region GetWaitingListForCompany
        public async Task<List<WaitingList>> GetWaitingListForCompany(string idCompany)
        {
            // Here List comes first and the company id last, e.g. /api/waitingList/List/k2; the
            // reversed order keeps this route distinct from the clinic one.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/waitingList/List/" + idCompany))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<List<WaitingList>>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }
        #endregion

        #region GetWaitingListById
        public async Task<WaitingList> GetWaitingListById(string idWaitingList)
        {
            // Returns null if the server answers success with a JSON null body.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/waitingList/GetById/" + idWaitingList))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<WaitingList>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }
        #endregion

        #region InsertWaitingList
        public async Task<WaitingList> InsertWaitingList(WaitingList waitingList)
        {
            // Serializes waitingList as JSON through the given formatter and returns the server's
            // copy rather than updating the argument.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.PostAsync("/api/waitingList/Insert", waitingList, new System.Net.Http.Formatting.JsonMediaTypeFormatter()))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<WaitingList>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }
        #endregion

        #region UpdateWaitingList
        public async Task<WaitingList> UpdateWaitingList(WaitingList waitingList)
        {
            // POST to the Update route; apart from the route, the request is identical to
            // InsertWaitingList.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.PostAsync("/api/waitingList/Update", waitingList, new System.Net.Http.Formatting.JsonMediaTypeFormatter()))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<WaitingList>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }
        #endregion

        #region DeleteWaitingList
        public async Task DeleteWaitingList(WaitingList waitingList)
        {
            // DELETE with the serialized entry as its body, built by hand because DeleteAsync
            // cannot send content; BaseAddress must be set and end with '/'.
            var request = new HttpRequestMessage
            {
                Method = HttpMethod.Delete,
                RequestUri = new Uri(_apiCallManager.ApiClient.BaseAddress + "api/waitingList/Delete"),
                Content = new StringContent(JsonConvert.SerializeObject(waitingList), System.Text.Encoding.UTF8, "application/json")
            };
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.SendAsync(request))
            {
                if (!response.IsSuccessStatusCode)
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }
        #endregion

        #region DeleteWaitingListById
        public async Task DeleteWaitingListById(string idWaitingList)
        {
            // Deletes by id on the same Delete route with the id appended, e.g.
            // /api/waitingList/Delete/42, and sends no body.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.DeleteAsync("/api/waitingList/Delete/" + idWaitingList))
            {
                if (!response.IsSuccessStatusCode)
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }
        #endregion
    }
}

/*
 * Maps the server's user–clinic membership routes onto typed async calls over the
 * IApiCallManager's HttpClient. Reads are GETs under /api/users, where the order of the path
 * segments selects the query. Writes POST a User_Clinic as JSON, and removal is either a DELETE
 * carrying the object or a DELETE addressed by the two ids. A non-success status becomes an
 * Exception holding the raw response body, and each response is disposed after it is read.
 */
using PelleZo.ApiResponse;
using Newtonsoft.Json;
using System.Text.Encodings.Web;

namespace SELRELIA.Library.Api
{
    public class UserEndpoint
    {

        /// <summary>
        /// ApiClient is read through this field on every call, so headers set on the manager later
        /// still apply.
        /// </summary>
        private IApiCallManager _apiCallManager;

        public UserEndpoint(IApiCallManager apiCallManager)
        {
            _apiCallManager = apiCallManager;
        }

        #region CheckIfUserBelongsToClinic
        /// <summary>
        /// Sends only the clinic id and no user id, so the result can depend only on the path and
        /// on whatever headers ApiClient already carries.
        /// </summary>
        public async Task<bool> CheckIfUserBelongsToClinic(string idClinic)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/users/" + idClinic + "/Check"))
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
        #endregion

        #region GetUserForClinic
        public async Task<List<User_Clinic>> GetUserForClinic(string idClinic)
        {
            // The fixed ByClinic segment keeps this route apart from GetClinicForUser, which puts
            // the user id directly after /api/users.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/users/ByClinic/" + idClinic))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<List<User_Clinic>>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }
        #endregion

        #region GetClinicForUser
        /// <summary>
        /// idAspNetUser "u1" requests /api/users/u1; the id is not escaped, so a '/' inside it
        /// would be read as a deeper path.
        /// </summary>
        public async Task<List<User_Clinic>> GetClinicForUser(string idAspNetUser)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/users/" + idAspNetUser))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<List<User_Clinic>>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }
        #endregion

        #region GetUserClinicById
        public async Task<User_Clinic> GetUserClinicById(string idAspNetUser, string idClinic)
        {
            // The parameters are user then clinic, but the path puts the clinic first:
            // idAspNetUser "u1" and idClinic "c9" request /api/users/c9/u1.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/users/" + idClinic + "/" + idAspNetUser))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<User_Clinic>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }
        #endregion

        #region InsertUserClinic
        public async Task<User_Clinic> InsertUserClinic(User_Clinic user_Clinic)
        {
            // PostAsync with a JsonMediaTypeFormatter serializes user_Clinic as JSON, just as
            // PostAsJsonAsync does in the other endpoints.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.PostAsync("/api/users", user_Clinic, new System.Net.Http.Formatting.JsonMediaTypeFormatter()))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<User_Clinic>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }
        #endregion

        #region UpdateUserClinic
        public async Task<User_Clinic> UpdateUserClinic(User_Clinic user_Clinic)
        {
            // Sends exactly the same POST to /api/users as InsertUserClinic; nothing in the
            // request marks it as an update apart from the content of user_Clinic.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.PostAsync("/api/users", user_Clinic, new System.Net.Http.Formatting.JsonMediaTypeFormatter()))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<User_Clinic>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }
        #endregion

        #region DeleteUserClinic
        public async Task DeleteUserClinic(User_Clinic user_Clinic)
        {
            // The body carries the whole User_Clinic because DeleteAsync cannot send content. The
            // URI is concatenated, so BaseAddress must be set and end with '/'.
            var request = new HttpRequestMessage
            {
                Method = HttpMethod.Delete,
                RequestUri = new Uri(_apiCallManager.ApiClient.BaseAddress + "api/users"),
                Content = new StringContent(JsonConvert.SerializeObject(user_Clinic), System.Text.Encoding.UTF8, "application/json")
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

        #region DeleteUserClinicById
        public async Task DeleteUserClinicById(string idAspNetUser, string idClinic)
        {
            // Targets the same clinic-then-user path as GetUserClinicById, with DELETE and no
            // body.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.DeleteAsync("/api/users/" + idClinic + "/" + idAspNetUser))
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

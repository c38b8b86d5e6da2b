/*
 * Manages users and roles through the API: roles are read overall or per user, a company's users
 * are listed, a role is added to or removed from a user, and users are created, updated and
 * deleted. Reads deserialize JSON into string lists or AspNetUsers lists. Role changes are GET
 * requests whose path carries the role name and user id. User changes POST the model as JSON to
 * routes under api/token or api/account. Methods without a return value finish quietly on success
 * and otherwise throw an Exception carrying the response body.
 */
using PelleZo;
using PelleZo.ApiResponse;
using System.Collections.Generic;
using System.Net.Http.Formatting;
using System.Net.Http;
using System;
using System.Threading.Tasks;


namespace SELRELIA.Library.Api
{
    public class SecurityEndPoint
    {
        private IApiCallManager _apiCallManager;

        public SecurityEndPoint(IApiCallManager apiCallManager)
        {
            _apiCallManager = apiCallManager;
        }

        // GET api/token/GetRolesForUser/{idUser}/
        public async Task<List<string>> GetRolesForUser(string idUser)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/token/GetRolesForUser/" + idUser))
            {
                if (response.IsSuccessStatusCode)
                {
                    // The body is a JSON array of role names, read into a List<string>; a user
                    // with no roles yields an empty list if the server sends an empty array.
                    return await response.Content.ReadAsAsync<List<string>>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        // GET api/token/GetRoles
        public async Task<List<string>> GetRoles()
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/token/GetRoles"))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<List<string>>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        // GET api/token/GetUserForCompany/{IdCompany}/
        public async Task<List<AspNetUsers>> GetUsersForCompany(string IdCompany)
        {
            // The route is GetUserForCompany, not the method's plural name, and the server matches
            // the route.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/token/GetUserForCompany/" + IdCompany))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<List<AspNetUsers>>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        // GET api/token/{RoleName}/Insert/{idAspNetUser}/
        public async Task InsertUserRole(string idAspNetUser, string RoleName)
        {
            // The role name comes before the action and the user id after it; for role Admin and
            // user 42 the path is /api/token/Admin/Insert/42. Neither value is escaped, so both
            // must be valid single path segments.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/token/" + RoleName + "/Insert/" + idAspNetUser))
            {
                if (!response.IsSuccessStatusCode)
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        // GET api/token/{RoleName}/Delete/{idAspNetUser}/
        public async Task DeleteUserRole(string idAspNetUser, string RoleName)
        {
            // The path layout is the same as InsertUserRole, with Delete in the middle. The
            // parameter order (idAspNetUser, RoleName) is the reverse of the order in the path, so
            // callers must not swap the arguments.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/token/" + RoleName + "/Delete/" + idAspNetUser))
            {
                if (!response.IsSuccessStatusCode)
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        // POST api/account/InsertUser
        public async Task InsertUser(UserRegistration userModel)   // userModel container to send to 
        {                                                          // dentalbusinesslayer's ApiController
            // The registration model goes into the POST body as JSON. A success status is the only
            // result, so no created user comes back to the caller.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.PostAsync("/api/account/InsertUser", userModel, new JsonMediaTypeFormatter()))
            {
                if (!response.IsSuccessStatusCode)
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        // POST api/token/UpdateUser
        public async Task UpdateUser(AspNetUsers model)   // userModel container to send to 
        {                                                          // dentalbusinesslayer's ApiController
            // This route sits under api/token, while InsertUser and DeleteUser post under
            // api/account, so the prefixes are not interchangeable.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.PostAsync("/api/token/UpdateUser", model, new JsonMediaTypeFormatter()))
            {
                if (!response.IsSuccessStatusCode)
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        // POST api/account/DeleteUser
        public async Task DeleteUser(AspNetUsers model)
        {
            // Deletion is a POST carrying the whole AspNetUsers model rather than a DELETE
            // request.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.PostAsync("/api/account/DeleteUser", model, new JsonMediaTypeFormatter()))
            {
                if (!response.IsSuccessStatusCode)
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }
    }
}

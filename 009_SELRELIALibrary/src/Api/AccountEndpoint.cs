/*
 * Wraps the server's account routes in typed async calls. Each method builds a path under
 * "/api/Account" and sends it through the shared HttpClient held by the injected call manager. On
 * success the body becomes account, account code, translation, type or default-account objects,
 * and otherwise the method throws. Nothing but the manager reference is kept between calls, so the
 * methods can be used in any order. Reads use GET with ids in the path, inserts and updates POST
 * the object as JSON, and the delete sends its JSON body with an explicit DELETE request.
 */
using PelleZo.ApiRequest;
using PelleZo.ApiResponse;
using System.Net.Http.Formatting;
using System.Net.Http.Json;

namespace SELRELIA.Library.Api
{
    public class AccountEndpoint
    {
        /// <summary>
        /// Sole source of the HttpClient: every method reads ApiClient from it at call time, so the
        /// base address and default headers set on that client apply to each request.
        /// </summary>
        private IApiCallManager _apiCallManager;

        /// <summary>
        /// Keeps the manager as given with no null check, so a null manager only shows up as a
        /// NullReferenceException on the first request.
        /// </summary>
        public AccountEndpoint(IApiCallManager apiCallManager)
        {
            _apiCallManager = apiCallManager;
        }

        /// <summary>
        /// GetAccountsByIdCompany
        /// </summary>
        public async Task<List<Account>?> GetAccountsByIdCompany(string idCompany)
        {

            // The path starts with a slash, so HttpClient resolves it from the root of BaseAddress
            // and replaces any path the base already has. idCompany is concatenated as-is, so it
            // must be a single path segment, and a null id leaves the path ending in a slash.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/Account/GetAccountsByIdCompany/" + idCompany))
            {
                // Any status outside 200–299 goes to the else branch. The body is read inside the
                // using block because disposing the response also disposes its content.
                if (response.IsSuccessStatusCode)
                {
                    // ReadAsAsync chooses a formatter from the response's content type and
                    // deserializes the whole body into the list.
                    return await response.Content.ReadAsAsync<List<Account>>();
                }
                else
                {
                    // The response body text becomes the exception message; the numeric status
                    // code is not carried, so callers see only the server's text.
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        /// <summary>
        /// GetAccountById
        /// </summary>
        public async Task<Account?> GetAccountById(int idAccount)
        {

            // The int is appended via ToString, so id 42 requests
            // "/api/Account/GetAccountById/42".
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/Account/GetAccountById/" + idAccount.ToString()))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<Account>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        /// <summary>
        /// InsertAccount
        /// </summary>
        public async Task<Account?> InsertAccount(Account Account)
        {

            // Posts the account serialized by a new JsonMediaTypeFormatter. The Account that is
            // returned is the one deserialized from the server's reply, not the argument passed
            // in.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.PostAsync("/api/Account/InsertAccount", Account, new JsonMediaTypeFormatter()))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<Account>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        /// <summary>
        /// UpdateAccount
        /// </summary>
        public async Task<Account?> UpdateAccount(Account Account)
        {

            // Updates go out as POST to their own action rather than PUT; success and failure are
            // handled exactly as in InsertAccount.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.PostAsync("/api/Account/UpdateAccount", Account, new JsonMediaTypeFormatter()))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<Account>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        /// <summary>
        /// DeleteAccount
        /// </summary>
        public async Task DeleteAccount(Account Account)
        {
            // HttpClient.DeleteAsync takes no body, so this message is built by hand to send the
            // account as JSON under a DELETE verb. The URI joins BaseAddress text with a path that
            // has no leading slash, so the base must end in "/". If BaseAddress is null, only the
            // relative path remains and the Uri constructor throws UriFormatException.
            var httpRequestMessage = new HttpRequestMessage
            {
                Method = HttpMethod.Delete,
                RequestUri = new Uri(_apiCallManager.ApiClient.BaseAddress?.ToString() + "api/Account/DeleteAccount"),
                Content = new StringContent(Newtonsoft.Json.JsonConvert.SerializeObject(Account), System.Text.Encoding.UTF8, "application/json")
            };

            // SendAsync sends the prepared message. The call returns nothing, so only a failure
            // status is acted on and a success body is ignored.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.SendAsync(httpRequestMessage))
            {
                if (!response.IsSuccessStatusCode)
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        /// <summary>
        /// GetAccountCodeTranslated
        /// </summary>
        public async Task<List<AccountCode>?> GetAccountCodeTranslated(int idLanguage)
        {

            // The language id is the last path segment, so 3 requests
            // "/api/Account/GetAccountCodeTranslated/3"; the list is returned as the server sends
            // it.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/Account/GetAccountCodeTranslated/" + idLanguage.ToString()))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<List<AccountCode>>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        /// <summary>
        /// GetAccountCodeById
        /// </summary>
        public async Task<AccountCode?> GetAccountCodeById(int idAccountCode)
        {

            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/Account/GetAccountCodeById/" + idAccountCode.ToString()))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<AccountCode>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        /// <summary>
        /// GetAccountCodeByIdAccountType
        /// </summary>
        public async Task<List<AccountCode>?> GetAccountCodeByIdAccountType(int idAccountType)
        {

            // Filtering by account type happens on the server. The whole list is deserialized at
            // once, with no paging on this side.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/Account/GetAccountCodeByIdAccountType/" + idAccountType.ToString()))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<List<AccountCode>>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        /// <summary>
        /// GetAccountCodeTranslationById
        /// </summary>
        public async Task<AccountCodeTranslation?> GetAccountCodeTranslationById(int idAccountCode, int idLanguage)
        {

            // Unlike the other routes, the language id comes before the action name. idAccountCode
            // 7 with idLanguage 2 requests "/api/Account/2/GetAccountCodeTranslationById/7", so
            // swapping the two arguments asks for a different record.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/Account/" + idLanguage.ToString() + "/GetAccountCodeTranslationById/" + idAccountCode.ToString()))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<AccountCodeTranslation>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        /// <summary>
        /// GetAllAccountType
        /// </summary>
        public async Task<List<AccountType>?> GetAllAccountType()
        {

            // Takes no argument and returns every account type the server sends back.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/Account/GetAllAccountType"))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<List<AccountType>>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        /// <summary>
        /// GetAccountTypeById
        /// </summary>
        public async Task<AccountType?> GetAccountTypeById(int idAccountType)
        {

            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/Account/GetAccountTypeById/" + idAccountType.ToString()))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<AccountType>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        /// <summary>
        /// GetAllDefaultAccount
        /// </summary>
        public async Task<List<DefaultAccount>?> GetAllDefaultAccount()
        {

            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/Account/GetAllDefaultAccount"))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<List<DefaultAccount>>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        /// <summary>
        /// GetDefaultAccountById
        /// </summary>
        public async Task<DefaultAccount?> GetDefaultAccountById(int idDefaultAccount)
        {

            // Same request-and-throw pattern as GetAccountTypeById, keyed by the default account
            // id.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/Account/GetDefaultAccountById/" + idDefaultAccount.ToString()))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<DefaultAccount>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }
    }
}

/*
 * Wraps one HttpClient for calls to a JSON web API. The constructor stores the optional client
 * application, scopes and starting token, then builds a client whose requests pass through a
 * TokenHandler in front of a plain HttpClientHandler. The helpers send GET, POST, PUT and DELETE
 * requests to urls relative to the base address. On a success status they read the JSON reply into
 * the caller's type; otherwise they throw an Exception whose message is the response body.
 * SetRequestHeaderWithToken replaces the default headers so that later calls on the same client
 * carry a bearer token.
 */
using System;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using SELRELIA.Library.Classes;
using PelleZo;
using PelleZo.ApiResponse;
using Microsoft.Identity.Client;
using Newtonsoft.Json;

namespace SELRELIA.Library
{
    public class ApiCallManager : IApiCallManager
    {
        /// <summary>
        /// Each InitialiseClient call replaces this instance, and ApiClient returns whichever one
        /// is current.
        /// </summary>
        private HttpClient _apiClient;
        private readonly IPublicClientApplication _app;
        private readonly string[] _scopes;
        /// <summary>
        /// Handed to the TokenHandler only when InitialiseClient builds it;
        /// SetRequestHeaderWithToken does not change this field.
        /// </summary>
        private string _token;

        public ApiCallManager(string uri, IPublicClientApplication app = null, string[] scopes = null, string initialToken = "")
        {
            _app = app;
            _scopes = scopes;
            _token = initialToken;
            // The fields are set first because InitialiseClient passes them to the TokenHandler.
            // new Uri throws for a null or relative uri.
            InitialiseClient(uri);
        }

        public HttpClient ApiClient => _apiClient;

        public void InitialiseClient(string uri)
        {
            // The TokenHandler gets a plain HttpClientHandler as its inner handler, which does the
            // actual network send.
            var handler = new TokenHandler(_app, _scopes, _token)
            {
                InnerHandler = new HttpClientHandler()
            };

            _apiClient = new HttpClient(handler)
            {
                BaseAddress = new Uri(uri)
            };

            // Accept is reset so every request asks for JSON only.
            _apiClient.DefaultRequestHeaders.Accept.Clear();
            _apiClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
        }

        public async Task<User> Authenticate(AuthenticateModel authenticateModel)
        {
            // The leading slash resolves against the host root, so any path in BaseAddress, such
            // as /v1/, is dropped for this call.
            using (var response = await _apiClient.PostAsJsonAsync("/api/token/authenticate", authenticateModel))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<User>();
                }
                else
                {
                    // The error body becomes the exception message; the status code is not kept.
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        public void SetRequestHeaderWithToken(string token)
        {
            // Clear removes every default header, so Accept has to be added again before the
            // bearer token is set. The token then goes on every later request from this client.
            _apiClient.DefaultRequestHeaders.Clear();
            _apiClient.DefaultRequestHeaders.Accept.Clear();
            _apiClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            _apiClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);
        }

        public async Task<T> GetItemAsync<T>(string url)
        {
            using var response = await _apiClient.GetAsync(url);
            if (response.IsSuccessStatusCode)
            {
                return await response.Content.ReadAsAsync<T>();
            }
            else
            {
                throw new Exception(await response.Content.ReadAsStringAsync());
            }
        }

        public async Task<T> PostItemAsync<T>(string url, T item)
        {
            // The item is written with JsonMediaTypeFormatter, and the reply is read back as the
            // same type T.
            using var response = await ApiClient.PostAsync<T>(url, item, new JsonMediaTypeFormatter());
            if (response.IsSuccessStatusCode)
            {
                return await response.Content.ReadAsAsync<T>();
            }
            else
            {
                throw new Exception(await response.Content.ReadAsStringAsync());
            }
        }

        public async Task<T> PutItemAsync<T>(string url, T item)
        {
            using var response = await ApiClient.PutAsync<T>(url, item, new JsonMediaTypeFormatter());
            if (response.IsSuccessStatusCode)
            {
                return await response.Content.ReadAsAsync<T>();
            }
            else
            {
                throw new Exception(await response.Content.ReadAsStringAsync());
            }
        }

        public async Task DeleteAsync<T>(string url, T item)
        {
            // HttpClient.DeleteAsync cannot carry a body, so the request is built by hand with the
            // item as UTF-8 JSON. The address joins BaseAddress and url as strings rather than
            // resolving them, so url should not begin with a slash when the base ends in one.
            var request = new HttpRequestMessage
            {
                Method = HttpMethod.Delete,
                RequestUri = new Uri(ApiClient.BaseAddress + url),
                Content = new StringContent(Newtonsoft.Json.JsonConvert.SerializeObject(item), System.Text.Encoding.UTF8, "application/json")
            };
            using var response = await ApiClient.SendAsync(request);
            if (!response.IsSuccessStatusCode)
            {
                throw new Exception(await response.Content.ReadAsStringAsync());
            }
        }

        public async Task DeleteByIdAsync(string url)
        {
            // No body is sent, so the id has to be part of url.
            using var response = await ApiClient.DeleteAsync(url);
            if (!response.IsSuccessStatusCode)
            {
                throw new Exception(await response.Content.ReadAsStringAsync());
            }
        }
    }
}

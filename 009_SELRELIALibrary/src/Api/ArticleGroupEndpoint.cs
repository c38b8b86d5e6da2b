/*
 * Wraps the HTTP endpoints under /api/ArticleGroup as async methods that return typed models for
 * article groups, main groups, their translations and clinic-specific custom groups. Every method
 * takes the HttpClient from the injected call manager, so the base address, default headers and
 * any authentication all come from that shared object. Reads use GET with ids appended as path
 * segments, inserts and updates POST a JSON body, and deletes send a DELETE request that carries
 * the object as JSON. Each method follows the same path: send the request, check the status code,
 * then either deserialize the body or throw with the response text. Apart from the call manager
 * reference, no state is kept between calls, so the methods need no particular call order.
 */
using System.Collections.Generic;
using System.Dynamic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using PelleZo.ApiResponse;
using System;
using System.Net.Http.Formatting;

namespace SELRELIA.Library.Api
{
    /// <summary>
    /// Each method's result type matches what the server returns for its route. An empty list and
    /// an error are therefore different outcomes: only a non-success status code makes a method
    /// throw.
    /// </summary>
    public class ArticleGroupEndpoint
    {
        /// <summary>
        /// Assigned only in the constructor. Its ApiClient is read fresh on every call, so changes
        /// made to that client later, such as new headers, apply to the next request. If null is
        /// passed in, the constructor still succeeds and the first call fails with a
        /// NullReferenceException.
        /// </summary>
        private IApiCallManager _apiCallManager;

        /// <summary>
        /// Stores the call manager without validating it, so construction never fails on its own.
        /// </summary>
        public ArticleGroupEndpoint(IApiCallManager apiCallManager)
        {
            _apiCallManager = apiCallManager;
        }

        /// <summary>
        /// Fetches every article group with no filter. Network failures surface as exceptions from
        /// GetAsync, before any status check runs.
        /// </summary>
        public async Task<List<ArticleGroup>> GetAllArticleGroups()
        {
            // The path starts with a slash, so HttpClient resolves it against the root of
            // BaseAddress. Any path segment already in the base address is replaced, not extended.
            // The using block disposes the response once the body has been read or the exception
            // has been built.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/ArticleGroup/GetAllArticleGroups"))
            {
                // IsSuccessStatusCode covers only codes 200 through 299. A 404 or 500 takes the
                // throw branch, even when the body holds JSON.
                if (response.IsSuccessStatusCode)
                {
                    // ReadAsAsync deserializes the body with the default media type formatters of
                    // System.Net.Http.Formatting, which handle JSON. A body that does not fit the
                    // target type throws during this call, not during the status check.
                    var result = await response.Content.ReadAsAsync<List<ArticleGroup>>();
                    return result;
                }
                else
                {
                    // The server's raw response text becomes the exception message. Callers can
                    // only tell failures apart by that text, since the exception type is always
                    // plain Exception.
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        /// <summary>
        /// The int is appended with string concatenation, so idArticleCatalog 12 produces the route
        /// GetArticleGroupByIdArticleCatalog/12. A negative value such as -3 is sent as /-3 without
        /// any check.
        /// </summary>
        public async Task<List<ArticleGroup>> GetArticleGroupByIdArticleCatalog(int idArticleCatalog)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/ArticleGroup/GetArticleGroupByIdArticleCatalog/" + idArticleCatalog))
            {
                if (response.IsSuccessStatusCode)
                {
                    var result = await response.Content.ReadAsAsync<List<ArticleGroup>>();
                    return result;
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        /// <summary>
        /// Looks up article groups by the legacy id value. The route allows several matches, so it
        /// returns a list rather than a single object.
        /// </summary>
        public async Task<List<ArticleGroup>> GetArticleGroupByOldId(int oldId)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/ArticleGroup/GetArticleGroupByOldId/" + oldId))
            {
                if (response.IsSuccessStatusCode)
                {
                    var result = await response.Content.ReadAsAsync<List<ArticleGroup>>();
                    return result;
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        /// <summary>
        /// Lists the article groups under one main group. The main group id is placed in the path
        /// exactly as it is given.
        /// </summary>
        public async Task<List<ArticleGroup>> GetArticleGroupByIdArticleMainGroup(int idArticleMainGroup)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/ArticleGroup/GetArticleGroupByIdArticleMainGroup/" + idArticleMainGroup))
            {
                if (response.IsSuccessStatusCode)
                {
                    var result = await response.Content.ReadAsAsync<List<ArticleGroup>>();
                    return result;
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        /// <summary>
        /// Requests all article groups with idLanguage as the final path segment. The language is
        /// chosen on the server from that number; this method does no translation itself.
        /// </summary>
        public async Task<List<ArticleGroup>> GetAllArticleGroupTranslated(int idLanguage)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/ArticleGroup/GetAllArticleGroupTranslated/" + idLanguage))
            {
                if (response.IsSuccessStatusCode)
                {
                    var result = await response.Content.ReadAsAsync<List<ArticleGroup>>();
                    return result;
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        /// <summary>
        /// Returns a single ArticleGroup rather than a list. A missing id is reported only through
        /// the server's status code and body.
        /// </summary>
        public async Task<ArticleGroup> GetArticleGroupById(int idArticleGroup)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/ArticleGroup/GetArticleGroupById/" + idArticleGroup))
            {
                if (response.IsSuccessStatusCode)
                {
                    // The whole body is deserialized into one object. If the server sends an array
                    // instead, deserialization throws here.
                    var result = await response.Content.ReadAsAsync<ArticleGroup>();
                    return result;
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        /// <summary>
        /// Same flow as GetArticleGroupById, but it calls the route ending in WithTranslations. The
        /// callers' method name must keep the spelling used in the path, because the route string
        /// is sent exactly as written.
        /// </summary>
        public async Task<ArticleGroup> GetArticleGroupByIdtWithTranslations(int idArticleGroup)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/ArticleGroup/GetArticleGroupByIdtWithTranslations/" + idArticleGroup))
            {
                if (response.IsSuccessStatusCode)
                {
                    var result = await response.Content.ReadAsAsync<ArticleGroup>();
                    return result;
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        /// <summary>
        /// The main-group methods from here on share the /api/ArticleGroup prefix. They differ from
        /// the group methods only in the route name and the model they deserialize into.
        /// </summary>
        public async Task<List<ArticleMainGroup>> GetAllArticleMainGroups()
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/ArticleGroup/GetAllArticleMainGroups"))
            {
                if (response.IsSuccessStatusCode)
                {
                    var result = await response.Content.ReadAsAsync<List<ArticleMainGroup>>();
                    return result;
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        /// <summary>
        /// Returns the main groups that belong to a catalog. The catalog id is appended to the path
        /// in the same way as the group variant.
        /// </summary>
        public async Task<List<ArticleMainGroup>> GetArticleMainGroupByIdArticleCatalog(int idArticleCatalog)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/ArticleGroup/GetArticleMainGroupByIdArticleCatalog/" + idArticleCatalog))
            {
                if (response.IsSuccessStatusCode)
                {
                    var result = await response.Content.ReadAsAsync<List<ArticleMainGroup>>();
                    return result;
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        /// <summary>
        /// Fetches main groups by the legacy id value. Like the group version, it returns a list.
        /// </summary>
        public async Task<List<ArticleMainGroup>> GetArticleMainGroupByOldId(int oldId)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/ArticleGroup/GetArticleMainGroupByOldId/" + oldId))
            {
                if (response.IsSuccessStatusCode)
                {
                    var result = await response.Content.ReadAsAsync<List<ArticleMainGroup>>();
                    return result;
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        /// <summary>
        /// Returns all main groups for the language whose id is appended to the path.
        /// </summary>
        public async Task<List<ArticleMainGroup>> GetAllArticleMainGroupTranslated(int idLanguage)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/ArticleGroup/GetAllArticleMainGroupTranslated/" + idLanguage))
            {
                if (response.IsSuccessStatusCode)
                {
                    var result = await response.Content.ReadAsAsync<List<ArticleMainGroup>>();
                    return result;
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        /// <summary>
        /// Returns a single main group. The body must be a JSON object, not an array.
        /// </summary>
        public async Task<ArticleMainGroup> GetArticleMainGroupById(int idArticleMainGroup)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/ArticleGroup/GetArticleMainGroupById/" + idArticleMainGroup))
            {
                if (response.IsSuccessStatusCode)
                {
                    var result = await response.Content.ReadAsAsync<ArticleMainGroup>();
                    return result;
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        /// <summary>
        /// Fetches one main group together with its translations. The route name keeps the same
        /// spelling as the matching group method.
        /// </summary>
        public async Task<ArticleMainGroup> GetArticleMainGroupByIdtWithTranslations(int idArticleMainGroup)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/ArticleGroup/GetArticleMainGroupByIdtWithTranslations/" + idArticleMainGroup))
            {
                if (response.IsSuccessStatusCode)
                {
                    var result = await response.Content.ReadAsAsync<ArticleMainGroup>();
                    return result;
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        /// <summary>
        /// Returns every main-group translation row, with no parameters and no filtering on the
        /// client.
        /// </summary>
        public async Task<List<ArticleMainGroupTranslation>> GetAllArticleMainGroupTranslations()
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/ArticleGroup/GetAllArticleMainGroupTranslations"))
            {
                if (response.IsSuccessStatusCode)
                {
                    var result = await response.Content.ReadAsAsync<List<ArticleMainGroupTranslation>>();
                    return result;
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        /// <summary>
        /// Returns every article-group translation row. It uses the same no-parameter GET pattern
        /// as the method above.
        /// </summary>
        public async Task<List<ArticleGroupTranslation>> GetAllArticleGroupTranslations()
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/ArticleGroup/GetAllArticleGroupTranslations"))
            {
                if (response.IsSuccessStatusCode)
                {
                    var result = await response.Content.ReadAsAsync<List<ArticleGroupTranslation>>();
                    return result;
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        /// <summary>
        /// The clinic id is a string and sits in the middle of the route, not at the end. It is
        /// concatenated as given, so characters with meaning in a path, such as a slash, change the
        /// route that is requested.
        /// </summary>
        public async Task<List<CustomArticleGroup>> GetCustomArticleGroup(string idClinic)
        {
            // Concatenating a null string yields an empty string, so a null idClinic produces the
            // path /api/ArticleGroup//GetCustomArticleGroup.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/ArticleGroup/" + idClinic + "/GetCustomArticleGroup"))
            {
                if (response.IsSuccessStatusCode)
                {
                    var result = await response.Content.ReadAsAsync<List<CustomArticleGroup>>();
                    return result;
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        /// <summary>
        /// The parameter order differs from the route order. idClinic goes before the action name
        /// and idArticleCatalog goes last. For example, clinic "c1" and catalog 4 give
        /// /api/ArticleGroup/c1/GetCustomArticleGroupByIdArticleCatalogAndIdClinic/4.
        /// </summary>
        public async Task<List<CustomArticleGroup>> GetCustomArticleGroupByIdArticleCatalogAndIdClinic(int idArticleCatalog, string idClinic)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/ArticleGroup/" + idClinic + "/GetCustomArticleGroupByIdArticleCatalogAndIdClinic/" + idArticleCatalog))
            {
                if (response.IsSuccessStatusCode)
                {
                    var result = await response.Content.ReadAsAsync<List<CustomArticleGroup>>();
                    return result;
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        /// <summary>
        /// Custom main-group ids are strings. They are appended at the end of the path without
        /// being changed.
        /// </summary>
        public async Task<List<CustomArticleGroup>> GetCustomArticleGroupByIdCustomArticleMainGroup(string idCustomArticleMainGroup)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/ArticleGroup/GetCustomArticleGroupByIdCustomArticleMainGroup/" + idCustomArticleMainGroup))
            {
                if (response.IsSuccessStatusCode)
                {
                    var result = await response.Content.ReadAsAsync<List<CustomArticleGroup>>();
                    return result;
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        /// <summary>
        /// Returns one custom group by its string id, deserialized into a single object.
        /// </summary>
        public async Task<CustomArticleGroup> GetCustomArticleGroupById(string idCustomArticleGroup)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/ArticleGroup/GetCustomArticleGroupById/" + idCustomArticleGroup))
            {
                if (response.IsSuccessStatusCode)
                {
                    var result = await response.Content.ReadAsAsync<CustomArticleGroup>();
                    return result;
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        /// <summary>
        /// Posts the object as JSON and returns the server's version of it. Callers should use the
        /// returned instance, because any values the server sets on insert appear only there.
        /// </summary>
        public async Task<CustomArticleGroup> InsertCustomArticleGroup(CustomArticleGroup CustomArticleGroup)
        {
            // PostAsync with JsonMediaTypeFormatter serializes the argument into an
            // application/json body. A null argument is serialized as JSON rather than rejected
            // here.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.PostAsync<CustomArticleGroup>("/api/ArticleGroup/InsertCustomArticleGroup", CustomArticleGroup, new JsonMediaTypeFormatter()))
            {
                if (response.IsSuccessStatusCode)
                {
                    // The inserted record is read from the response body, not from the argument
                    // that was passed in.
                    var result = await response.Content.ReadAsAsync<CustomArticleGroup>();
                    return result;
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        /// <summary>
        /// Uses POST, not PUT, for updates, to a separate route. The return value is whatever the
        /// server sends back after saving.
        /// </summary>
        public async Task<CustomArticleGroup> UpdateCustomArticleGroup(CustomArticleGroup CustomArticleGroup)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.PostAsync<CustomArticleGroup>("/api/ArticleGroup/UpdateCustomArticleGroup", CustomArticleGroup, new JsonMediaTypeFormatter()))
            {
                if (response.IsSuccessStatusCode)
                {
                    var result = await response.Content.ReadAsAsync<CustomArticleGroup>();
                    return result;
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }
        
        /// <summary>
        /// Sends DELETE with a JSON body. HttpClient's DeleteAsync has no overload that takes
        /// content, so the request is built by hand and passed to SendAsync. On success nothing is
        /// read or returned.
        /// </summary>
        public async Task DeleteCustomArticleGroup(CustomArticleGroup CustomArticleGroup)
        {
            // The URI is built by string concatenation with a relative path that has no leading
            // slash. With a base address ending in a slash this gives the same route as the GET
            // methods; without that trailing slash, the two parts join with no separator.
            var request = new HttpRequestMessage
            {
                Method = HttpMethod.Delete,
                RequestUri = new Uri(_apiCallManager.ApiClient.BaseAddress + "api/ArticleGroup/DeleteCustomArticleGroup"),
                Content = new StringContent(JsonConvert.SerializeObject(CustomArticleGroup), Encoding.UTF8, "application/json")
            };
            // SendAsync uses the client's default headers, just as GetAsync and PostAsync do.
            using (var response = await _apiCallManager.ApiClient.SendAsync(request))
            {
                // Only failure is checked. A successful response body is ignored and the task
                // completes with no value.
                if (!response.IsSuccessStatusCode)
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        /// <summary>
        /// Lists the custom main groups for one clinic. As in GetCustomArticleGroup, the clinic id
        /// is placed before the action name in the route.
        /// </summary>
        public async Task<List<CustomArticleMainGroup>> GetCustomArticleMainGroupByIdClinic(string idClinic)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/ArticleGroup/" + idClinic + "/GetCustomArticleMainGroupByIdClinic"))
            {
                if (response.IsSuccessStatusCode)
                {
                    var result = await response.Content.ReadAsAsync<List<CustomArticleMainGroup>>();
                    return result;
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        /// <summary>
        /// Combines clinic and catalog filters. The clinic id goes in the middle of the route and
        /// the catalog id goes at the end.
        /// </summary>
        public async Task<List<CustomArticleMainGroup>> GetCustomArticleMainGroupByIdArticleCatalogAndIdClinic(int idArticleCatalog, string idClinic)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/ArticleGroup/" + idClinic + "/GetCustomArticleMainGroupByIdArticleCatalogAndIdClinic/" + idArticleCatalog))
            {
                if (response.IsSuccessStatusCode)
                {
                    var result = await response.Content.ReadAsAsync<List<CustomArticleMainGroup>>();
                    return result;
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        /// <summary>
        /// Returns one custom main group by its string id.
        /// </summary>
        public async Task<CustomArticleMainGroup> GetCustomArticleMainGroupById(string idCustomArticleMainGroup)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/ArticleGroup/GetCustomArticleMainGroupById/" + idCustomArticleMainGroup))
            {
                if (response.IsSuccessStatusCode)
                {
                    var result = await response.Content.ReadAsAsync<CustomArticleMainGroup>();
                    return result;
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        /// <summary>
        /// Inserts a custom main group via POST and returns the server's copy, which the caller
        /// should keep instead of the argument.
        /// </summary>
        public async Task<CustomArticleMainGroup> InsertCustomArticleMainGroup(CustomArticleMainGroup CustomArticleMainGroup)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.PostAsync<CustomArticleMainGroup>("/api/ArticleGroup/InsertCustomArticleMainGroup", CustomArticleMainGroup, new JsonMediaTypeFormatter()))
            {
                if (response.IsSuccessStatusCode)
                {
                    var result = await response.Content.ReadAsAsync<CustomArticleMainGroup>();
                    return result;
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        /// <summary>
        /// Updates via POST to its own route and returns the saved object as the server sends it
        /// back.
        /// </summary>
        public async Task<CustomArticleMainGroup> UpdateCustomArticleMainGroup(CustomArticleMainGroup CustomArticleMainGroup)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.PostAsync<CustomArticleMainGroup>("/api/ArticleGroup/UpdateCustomArticleMainGroup", CustomArticleMainGroup, new JsonMediaTypeFormatter()))
            {
                if (response.IsSuccessStatusCode)
                {
                    var result = await response.Content.ReadAsAsync<CustomArticleMainGroup>();
                    return result;
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }
        
        /// <summary>
        /// Deletes a custom main group with a DELETE request carrying a JSON body. The URI is built
        /// the same way as in DeleteCustomArticleGroup, so the same rule about the base address's
        /// trailing slash applies.
        /// </summary>
        public async Task DeleteCustomArticleMainGroup(CustomArticleMainGroup CustomArticleMainGroup)
        {
            var request = new HttpRequestMessage
            {
                Method = HttpMethod.Delete,
                RequestUri = new Uri(_apiCallManager.ApiClient.BaseAddress + "api/ArticleGroup/DeleteCustomArticleMainGroup"),
                Content = new StringContent(JsonConvert.SerializeObject(CustomArticleMainGroup), Encoding.UTF8, "application/json")
            };
            // The response is disposed once the status check is done. A failure throws with the
            // response body as the message, the same as every other method.
            using (var response = await _apiCallManager.ApiClient.SendAsync(request))
            {
                if (!response.IsSuccessStatusCode)
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }
    }
}

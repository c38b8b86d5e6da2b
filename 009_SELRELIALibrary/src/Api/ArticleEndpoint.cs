/*
 * Wraps the server's api/Article routes as typed async calls covering articles, catalogs, prices,
 * sources, translations, official and custom articles, and price types. Every call except
 * GetNextNo goes through the HttpClient exposed as ApiClient by the injected call manager.
 * GetNextNo passes its route to that manager's GetItemAsync instead. Reads send GET and decode the
 * body with ReadAsAsync, inserts and updates POST the entity as JSON and decode the entity sent
 * back, and deletes send DELETE with the entity as a JSON body. Any non-success status becomes a
 * plain Exception whose message is the raw response body, so callers never see the status code.
 */
using PelleZo.ApiResponse;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Net.Http.Json;
using System.Text;
using System.Threading.Tasks;

namespace SELRELIA.Library.Api
{
    /// <summary>
    /// No method depends on an earlier call or on anything cached, so methods can be called in any
    /// order; the only shared piece is the call manager.
    /// </summary>
    public class ArticleEndpoint

    {
        /// <summary>
        /// Set once in the constructor and read on every call, so whatever base address and default
        /// headers its ApiClient carries apply to every request made here.
        /// </summary>
        private IApiCallManager _apiCallManager;

        /// <summary>
        /// The argument is stored without a null check, so a null manager only shows up as a
        /// NullReferenceException on the first request.
        /// </summary>
        public ArticleEndpoint(IApiCallManager apiCallManager)
        {
            _apiCallManager = apiCallManager;
        }

        public async Task<List<Article>> GetArticles(int IdLanguage, string IdClinic)
        {
            // The clinic id goes before the action name and the language id after it, so
            // GetArticles(2, "C1") requests "/api/Article/C1/GetAllArticles/2". The leading slash
            // makes the path resolve from the root of ApiClient.BaseAddress and drops any path
            // part the base address has. idClinic is inserted unescaped, so it must be a single
            // path segment; a null clinic leaves an empty segment
            // ("/api/Article//GetAllArticles/2").
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/Article/" + IdClinic + "/GetAllArticles/" + IdLanguage))
            {
                // Only statuses 200 through 299 count as success; every other status, 3xx
                // included, takes the throwing branch.
                if (response.IsSuccessStatusCode)
                {
                    // ReadAsAsync picks a formatter (JSON or XML by default) from the response
                    // Content-Type. It is awaited inside the using block because the content is
                    // disposed together with the response.
                    return await response.Content.ReadAsAsync<List<Article>>();
                }
                else
                {
                    // The body text, which may be empty, becomes the message and the status code
                    // is lost, so a caller can tell a 404 from a 500 only by that text.
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }


        public async Task<List<Article>> GetListExtendedByArticleMainGroup(int idLanguage, string idClinic, int idArticleMainGroup)
        {
            // The main group id is appended after the language, so (2, "C1", 7) requests
            // "/api/Article/C1/GetListExtendedByArticleMainGroup/2/7".
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/Article/" + idClinic + "/GetListExtendedByArticleMainGroup/" + idLanguage + "/" + idArticleMainGroup))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<List<Article>>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        public async Task<List<Article>> GetListExtendedByArticleGroup(int idLanguage, string idClinic, int idArticleGroup)
        {
            // Same shape as the main-group query but keyed by article group, so (1, "C2", 15)
            // yields "/api/Article/C2/GetListExtendedByArticleGroup/1/15".
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/Article/"+idClinic+ "/GetListExtendedByArticleGroup/" + idLanguage + "/" + idArticleGroup))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<List<Article>>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        public async Task<List<Article>> GetListExtendedByOfficialArticle(int idLanguage)
        {
            // Takes no clinic and carries the language as the only parameter; idLanguage 3 yields
            // "/api/Article/GetListExtendedByOfficialArticle/3".
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/Article/GetListExtendedByOfficialArticle/" + idLanguage))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<List<Article>>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        public async Task<List<Article>> GetListExtendedByCustomArticle(string idClinic)
        {
            // The counterpart of the official-article query, keyed by clinic alone with no
            // language segment, so the language of any returned text is decided by the server.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/Article/GetListExtendedByCustomArticle/" + idClinic))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<List<Article>>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        public async Task<List<Article>> GetArticlesByOldId(int idLanguage, string idClinic, int oldId)
        {
            // Built with interpolation but the result has the same form as the concatenated
            // routes: (2, "C1", 500) yields "/api/Article/C1/GetArticlesByOldId/2/500". The result
            // is a list, so callers must handle zero or several matches for one old id.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync($"/api/Article/{idClinic}/GetArticlesByOldId/{idLanguage}/{oldId}"))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<List<Article>>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        /// <summary>
        /// The parameter order differs from the route order. GetExtendedById(42, "C1", 2) requests
        /// "/api/Article/C1/GetExtendedById/2/42", so swapping the two int arguments still compiles
        /// but asks for a different record.
        /// </summary>
        public async Task<Article> GetExtendedById(int idArticle,string idClinic, int idLanguage)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync($"/api/Article/{idClinic}/GetExtendedById/{idLanguage}/{idArticle}"))
            {
                if (response.IsSuccessStatusCode)
                {
                    // Decodes a single Article; a JSON null body gives a null result rather than
                    // an exception, so callers should check for it.
                    return await response.Content.ReadAsAsync<Article>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        public async Task<Article> InsertArticle(Article Article)
        {
            // PostAsync with a JsonMediaTypeFormatter serializes the argument to JSON through
            // Json.NET. A fresh formatter is made per call, so serializer settings would have to
            // be applied here and in each sibling insert and update.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.PostAsync("/api/Article/InsertArticle", Article, new JsonMediaTypeFormatter()))
            {
                if (response.IsSuccessStatusCode)
                {
                    // The returned entity is a new instance decoded from the response, and the
                    // argument is left unchanged, so any value the server sets is visible only on
                    // the return value.
                    return await response.Content.ReadAsAsync<Article>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        public async Task<Article> UpdateArticle(Article Article)
        {
            // Updates go as POST to a separate UpdateArticle route rather than PUT, with the whole
            // entity as the body and the server's copy read back.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.PostAsync("/api/Article/UpdateArticle", Article, new JsonMediaTypeFormatter()))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<Article>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        public async Task DeleteArticle(Article Article)
        {
            // Unlike the GET and POST calls, the URI here is built by concatenating a string onto
            // BaseAddress with no leading slash. That keeps any path in the base address, relies
            // on BaseAddress ending in a slash, and with a null BaseAddress leaves a relative
            // string that the Uri constructor rejects.
            HttpRequestMessage request = new HttpRequestMessage
            {
                Method = HttpMethod.Delete,
                RequestUri = new Uri(_apiCallManager.ApiClient.BaseAddress + "api/Article/DeleteArticle"),
                Content = new StringContent(Newtonsoft.Json.JsonConvert.SerializeObject(Article), Encoding.UTF8, "application/json")
            };
            // SendAsync with a hand-built request is used because HttpClient.DeleteAsync takes no
            // body. The entity goes as UTF-8 JSON produced by JsonConvert, which is separate from
            // the formatter used for POST, so the two may not share serializer settings.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.SendAsync(request))
            {
                // A successful delete has no payload to read, so only the failure branch touches
                // the body.
                if (!response.IsSuccessStatusCode)
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }



        public async Task<List<ArticleCatalog>> GetArticlesCatalogs()
        {
            // Takes no filter. GetActiveArticlesCatalogs below differs only in its route, so any
            // "active" filtering happens on the server.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/Article/GetArticlesCatalogs"))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<List<ArticleCatalog>>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        public async Task<List<ArticleCatalog>> GetActiveArticlesCatalogs()
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/Article/GetActiveArticlesCatalogs"))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<List<ArticleCatalog>>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        public async Task<ArticleCatalog> GetArticleCatalogById(int idArticleCatalog)
        {
            // The catalog id is the only segment after the action, so id 4 yields
            // "/api/Article/GetArticleCatalogById/4".
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/Article/GetArticleCatalogById/" + idArticleCatalog))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<ArticleCatalog>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        public async Task<ArticleCatalog> InsertArticleCatalog(ArticleCatalog ArticleCatalog)
        {
            // Catalog writes follow the article pattern. Json.NET ignores unmatched members by
            // default, so a response of a different shape gives a catalog with default fields
            // rather than an error.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.PostAsync("/api/Article/InsertArticleCatalog", ArticleCatalog, new JsonMediaTypeFormatter()))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<ArticleCatalog>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        public async Task<ArticleCatalog> UpdateArticleCatalog(ArticleCatalog ArticleCatalog)
        {
            // Also POST rather than PUT, with the catalog the server returns handed back to the
            // caller.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.PostAsync("/api/Article/UpdateArticleCatalog", ArticleCatalog, new JsonMediaTypeFormatter()))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<ArticleCatalog>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        public async Task DeleteArticleCatalog(ArticleCatalog ArticleCatalog)
        {
            // The full catalog is serialized into the DELETE body, so the server receives every
            // property and not only its key.
            HttpRequestMessage request = new HttpRequestMessage
            {
                Method = HttpMethod.Delete,
                RequestUri = new Uri(_apiCallManager.ApiClient.BaseAddress + "api/Article/DeleteArticleCatalog"),
                Content = new StringContent(Newtonsoft.Json.JsonConvert.SerializeObject(ArticleCatalog), Encoding.UTF8, "application/json")
            };
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.SendAsync(request))
            {
                if (!response.IsSuccessStatusCode)
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }



        public async Task<List<ArticlePrice>> GetArticlesPrices()
        {
            // The unfiltered price list; the two methods below narrow it by tariff mode or by
            // article.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/Article/GetArticlesPrices"))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<List<ArticlePrice>>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        public async Task<List<ArticlePrice>> GetArticlesPriceByIdTarifMode(int idTarifMode)
        {
            // idTarifMode 3 yields "/api/Article/GetArticlesPriceByIdTarifMode/3", and the result
            // is a list of prices for that mode.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/Article/GetArticlesPriceByIdTarifMode/" + idTarifMode))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<List<ArticlePrice>>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        public async Task<List<ArticlePrice>> GetArticlesPriceByIdArticle(string idArticle)
        {
            // The article id is a string here, while GetArticlePriceById takes an int. The text is
            // inserted into the path unescaped, so it must not contain a slash or other reserved
            // characters.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/Article/GetArticlesPriceByIdArticle/" + idArticle))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<List<ArticlePrice>>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        /// <summary>
        /// The article id goes before the action and the tariff mode after it, so (10, 3) yields
        /// "/api/Article/10/GetArticlePriceById/3". A single price is addressed by this pair of
        /// ids.
        /// </summary>
        public async Task<ArticlePrice> GetArticlePriceById(int IdArticle, int IdTarifMode)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/Article/" + IdArticle + "/GetArticlePriceById/" + IdTarifMode))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<ArticlePrice>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        public async Task<ArticlePrice> InsertArticlePrice(ArticlePrice ArticlePrice)
        {
            // The price sent and the price returned are separate objects; callers that keep the
            // argument do not see any server-side changes.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.PostAsync("/api/Article/InsertArticlePrice", ArticlePrice, new JsonMediaTypeFormatter()))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<ArticlePrice>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }
        public async Task<ArticlePrice> UpdateArticlePrice(ArticlePrice ArticlePrice)
        {
            // Uses the same POST-and-decode pattern as the insert, only on the UpdateArticlePrice
            // route.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.PostAsync("/api/Article/UpdateArticlePrice", ArticlePrice, new JsonMediaTypeFormatter()))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<ArticlePrice>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        public async Task DeleteArticlePrice(ArticlePrice ArticlePrice)
        {
            // The price is serialized whole into the DELETE body; both ids that address a price
            // travel inside it rather than in the URI.
            HttpRequestMessage request = new HttpRequestMessage
            {
                Method = HttpMethod.Delete,
                RequestUri = new Uri(_apiCallManager.ApiClient.BaseAddress + "api/Article/DeleteArticlePrice"),
                Content = new StringContent(Newtonsoft.Json.JsonConvert.SerializeObject(ArticlePrice), Encoding.UTF8, "application/json")
            };
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.SendAsync(request))
            {
                if (!response.IsSuccessStatusCode)
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }


        public async Task<List<ArticleSource>> GetArticleSources()
        {
            // Lists every article source with no filter or paging parameter, so the whole set
            // comes back in one response.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/Article/GetArticleSources"))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<List<ArticleSource>>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        public async Task<ArticleSource> GetArticleSourceById(int idArticleSource)
        {
            // The source id is the last path segment, so id 6 yields
            // "/api/Article/GetArticleSourceById/6".
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/Article/GetArticleSourceById/" + idArticleSource))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<ArticleSource>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        public async Task<ArticleSource> InsertArticleSource(ArticleSource ArticleSource)
        {
            // Serializes the source to JSON through a per-call formatter and returns the source
            // the server sends back.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.PostAsync("/api/Article/InsertArticleSource", ArticleSource, new JsonMediaTypeFormatter()))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<ArticleSource>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        public async Task<ArticleSource> UpdateArticleSource(ArticleSource ArticleSource)
        {
            // Updates a source through POST on the UpdateArticleSource route, and returns the
            // decoded response rather than the argument.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.PostAsync("/api/Article/UpdateArticleSource", ArticleSource, new JsonMediaTypeFormatter()))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<ArticleSource>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        public async Task DeleteArticleSource(ArticleSource ArticleSource)
        {
            // Sends the source as a JSON body of a DELETE request, and throws with the body text
            // on any non-success status.
            HttpRequestMessage request = new HttpRequestMessage
            {
                Method = HttpMethod.Delete,
                RequestUri = new Uri(_apiCallManager.ApiClient.BaseAddress + "api/Article/DeleteArticleSource"),
                Content = new StringContent(Newtonsoft.Json.JsonConvert.SerializeObject(ArticleSource), Encoding.UTF8, "application/json")
            };
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.SendAsync(request))
            {
                if (!response.IsSuccessStatusCode)
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }


        public async Task<List<ArticleTranslation>> GetArticleTranslationsByIdLanguage(int idLanguage)
        {
            // Returns all translations for one language, addressed only by idLanguage in the last
            // segment.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/Article/GetArticleTranslationsByIdLanguage/" + idLanguage))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<List<ArticleTranslation>>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        public async Task<ArticleTranslation> GetArticleTranslationById(int idOfficialArticle, int idLanguage)
        {
            // The route puts the language first, so (idOfficialArticle 8, idLanguage 2) yields
            // "/api/Article/2/GetArticleTranslationById/8", the reverse of the parameter order.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/Article/" + idLanguage + "/GetArticleTranslationById/" + idOfficialArticle))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<ArticleTranslation>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        public async Task<ArticleTranslation> InsertArticleTranslation(ArticleTranslation ArticleTranslation)
        {
            // Posts the translation as JSON; the returned translation comes from the response and
            // is separate from the argument.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.PostAsync("/api/Article/InsertArticleTranslation", ArticleTranslation, new JsonMediaTypeFormatter()))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<ArticleTranslation>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        public async Task<ArticleTranslation> UpdateArticleTranslation(ArticleTranslation ArticleTranslation)
        {
            // Updates a translation through POST, following the same pattern as the other update
            // calls.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.PostAsync("/api/Article/UpdateArticleTranslation", ArticleTranslation, new JsonMediaTypeFormatter()))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<ArticleTranslation>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        public async Task DeleteArticleTranslation(ArticleTranslation ArticleTranslation)
        {
            // Deletes a translation by sending the whole object as the request body, built and
            // sent the same way as the other deletes.
            HttpRequestMessage request = new HttpRequestMessage
            {
                Method = HttpMethod.Delete,
                RequestUri = new Uri(_apiCallManager.ApiClient.BaseAddress + "api/Article/DeleteArticleTranslation"),
                Content = new StringContent(Newtonsoft.Json.JsonConvert.SerializeObject(ArticleTranslation), Encoding.UTF8, "application/json")
            };
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.SendAsync(request))
            {
                if (!response.IsSuccessStatusCode)
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }



        public async Task<List<OfficialArticle>> GetAllOfficialArticlesTranslated(int idLanguage)
        {
            // Language is the only parameter and the only path segment after the action, so
            // idLanguage 2 yields "/api/Article/GetAllOfficialArticlesTranslated/2".
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/Article/GetAllOfficialArticlesTranslated/" + idLanguage))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<List<OfficialArticle>>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        public async Task<OfficialArticle> GetOfficialArticleWithTranslations(int idArticle)
        {
            // The method name mentions translations, but the route is GetOfficialArticleById, and
            // the result is whatever OfficialArticle that route returns.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/Article/GetOfficialArticleById/" + idArticle))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<OfficialArticle>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }


        public async Task<OfficialArticle> InsertOfficialArticle(OfficialArticle OfficialArticle)
        {
            // Posts an official article as JSON and returns the server's copy decoded from the
            // response body.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.PostAsync("/api/Article/InsertOfficialArticle", OfficialArticle, new JsonMediaTypeFormatter()))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<OfficialArticle>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        public async Task<OfficialArticle> UpdateOfficialArticle(OfficialArticle OfficialArticle)
        {
            // Updates an official article through POST on its own route, not through PUT.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.PostAsync("/api/Article/UpdateOfficialArticle", OfficialArticle, new JsonMediaTypeFormatter()))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<OfficialArticle>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        public async Task DeleteOfficialArticle(OfficialArticle OfficialArticle)
        {
            // The official article travels whole in the DELETE body, serialized by JsonConvert
            // rather than the POST formatter.
            HttpRequestMessage request = new HttpRequestMessage
            {
                Method = HttpMethod.Delete,
                RequestUri = new Uri(_apiCallManager.ApiClient.BaseAddress + "api/Article/DeleteOfficialArticle"),
                Content = new StringContent(Newtonsoft.Json.JsonConvert.SerializeObject(OfficialArticle), Encoding.UTF8, "application/json")
            };
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.SendAsync(request))
            {
                if (!response.IsSuccessStatusCode)
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        public async Task<List<CustomArticle>> GetAllCustomArticles()
        {
            // Takes no clinic or filter, in contrast to the clinic-scoped query below.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/Article/GetAllCustomArticles"))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<List<CustomArticle>>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }


        public async Task<List<CustomArticle>> GetActivCustomArticlesByIdClinic(string idClinic)
        {
            // The clinic id is appended unescaped as the last segment; which articles count as
            // active is decided by the server.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/Article/GetActivCustomArticlesByIdClinic/"+ idClinic))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<List<CustomArticle>>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        public async Task<List<CustomArticle>> GetCustomArticlesByIdArticleMainGroup(int idArticleMainGroup)
        {
            // Filters custom articles by an int main group id in the last path segment.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/Article/GetCustomArticlesByIdArticleMainGroup/" + idArticleMainGroup))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<List<CustomArticle>>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        public async Task<List<CustomArticle>> GetCustomArticlesByIdPriceType(int idPriceType)
        {
            // Filters by price type id, the same id that GetPriceTypeById takes.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/Article/GetCustomArticlesByIdPriceType/" + idPriceType))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<List<CustomArticle>>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        public async Task<List<CustomArticle>> GetCustomArticlesByIdCustomArticleGroup(string idCustomArticleGroup)
        {
            // The custom article group id is a string and goes into the path unescaped, unlike the
            // int article group id used by the next method.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/Article/GetCustomArticlesByIdCustomArticleGroup/" + idCustomArticleGroup))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<List<CustomArticle>>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        public async Task<List<CustomArticle>> GetCustomArticlesByIdArticleGroup(int idArticleGroup)
        {
            // Filters by the int article group id, in contrast to the string custom-group id
            // above.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/Article/GetCustomArticlesByIdArticleGroup/" + idArticleGroup))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<List<CustomArticle>>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }



        /// <summary>
        /// Returns the server's boolean answer for an article id passed as text. A failed request
        /// throws rather than returning false, so callers must handle both outcomes. Nothing here
        /// links this check to a later DeleteArticle or DeleteCustomArticle call.
        /// </summary>
        public async Task<bool> CanDelete(string idArticle)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/Article/CanDelete/"+ idArticle))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<bool>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        /// <summary>
        /// Takes the id as an int, while CanDelete takes the article id as a string; each value is
        /// put into the path by ToString.
        /// </summary>
        public async Task<CustomArticle> GetCustomArticleById(int idArticle)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/Article/GetCustomArticleById/" + idArticle))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<CustomArticle>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }


        public async Task<CustomArticle> InsertCustomArticle(CustomArticle CustomArticle)
        {
            // Posts the custom article as JSON and returns the instance decoded from the response.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.PostAsync("/api/Article/InsertCustomArticle", CustomArticle, new JsonMediaTypeFormatter()))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<CustomArticle>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        public async Task<CustomArticle> UpdateCustomArticle(CustomArticle CustomArticle)
        {
            // Updates a custom article through POST on its own route and returns the server's
            // copy.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.PostAsync("/api/Article/UpdateCustomArticle", CustomArticle, new JsonMediaTypeFormatter()))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<CustomArticle>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        public async Task DeleteCustomArticle(CustomArticle CustomArticle)
        {
            // Deletes a custom article by sending the whole serialized entity as the DELETE body.
            HttpRequestMessage request = new HttpRequestMessage
            {
                Method = HttpMethod.Delete,
                RequestUri = new Uri(_apiCallManager.ApiClient.BaseAddress + "api/Article/DeleteCustomArticle"),
                Content = new StringContent(Newtonsoft.Json.JsonConvert.SerializeObject(CustomArticle), Encoding.UTF8, "application/json")
            };
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.SendAsync(request))
            {
                if (!response.IsSuccessStatusCode)
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        public async Task<int> GetNextNo(string idClinic, int idArticleMainGroup)
        {
            // Unlike the other methods, this one hands its route to the call manager's
            // GetItemAsync, so status checks and error reporting are whatever that helper does,
            // not the exception-with-body pattern used elsewhere. ("C1", 7) asks for
            // "/api/Article/C1/nextNoForMainGroup/7".
            return await _apiCallManager.GetItemAsync<int>($"/api/Article/{idClinic}/nextNoForMainGroup/{idArticleMainGroup}");
        }



        public async Task<List<PriceType>> GetPriceTypes()
        {
            // Lists every price type with no filter or paging parameter.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/Article/GetPriceTypes"))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<List<PriceType>>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        public async Task<PriceType> GetPriceTypeById(int idPriceType)
        {
            // The price type id is the last segment, so id 2 yields
            // "/api/Article/GetPriceTypeById/2".
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/Article/GetPriceTypeById/" + idPriceType))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<PriceType>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        public async Task<PriceType> InsertPriceType(PriceType PriceType)
        {
            // Posts a price type as JSON and returns the price type decoded from the response.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.PostAsync("/api/Article/InsertPriceType", PriceType, new JsonMediaTypeFormatter()))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<PriceType>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        public async Task<PriceType> UpdatePriceType(PriceType PriceType)
        {
            // Updates a price type through POST, using a new JsonMediaTypeFormatter for each call.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.PostAsync("/api/Article/UpdatePriceType", PriceType, new JsonMediaTypeFormatter()))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<PriceType>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        public async Task DeletePriceType(PriceType PriceType)
        {
            // Deletes a price type by sending it whole as the DELETE body. Only a non-success
            // status raises, with the body text as the message.
            HttpRequestMessage request = new HttpRequestMessage
            {
                Method = HttpMethod.Delete,
                RequestUri = new Uri(_apiCallManager.ApiClient.BaseAddress + "api/Article/DeletePriceType"),
                Content = new StringContent(Newtonsoft.Json.JsonConvert.SerializeObject(PriceType), Encoding.UTF8, "application/json")
            };
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.SendAsync(request))
            {
                if (!response.IsSuccessStatusCode)
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }
    }
}

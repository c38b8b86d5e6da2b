/*
 * Client-side wrappers for the MedicalHistory REST routes, covering categories, toolbox groups and
 * toolbox items, each with a matching translation record. Every method uses the one HttpClient
 * exposed by the injected call manager. Reads are GET requests with ids in the path, inserts and
 * updates POST the object as JSON, and deletes send a DELETE whose JSON body carries the object. A
 * success status leads to deserializing the body into the expected type. Any other status raises a
 * plain Exception whose message is the raw response body, and the class keeps no state between
 * calls beyond the shared manager.
 */
using PelleZo.ApiResponse;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Text;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Threading.Tasks;

namespace SELRELIA.Library.Api;

public class MedicalHistoryEndpoint
{
    /// <summary>
    /// Sole source of the HttpClient, assigned once in the constructor and read on every call. The
    /// base address, default headers and lifetime of the client therefore belong to whoever
    /// supplies the manager.
    /// </summary>
    private IApiCallManager _apiCallManager;

    /// <summary>
    /// The argument is stored without a null check, so a null manager only fails, with a
    /// NullReferenceException, on the first request.
    /// </summary>
    public MedicalHistoryEndpoint(IApiCallManager apiCallManager)
    {
        _apiCallManager = apiCallManager;
    }

    /// <summary>
    /// Fetches the category list for one language. The id is appended as decimal text, so 3
    /// requests /api/MedicalHistory/GetAllMHCategoryTranslated/3.
    /// </summary>
    public async Task<List<MHCategory>> GetAllMHCategoryTranslated(int idLanguage)
    {
        // The leading slash makes the path resolve from the root of the BaseAddress host. The
        // using block disposes the response once the body has been read or the exception thrown.
        using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/MedicalHistory/GetAllMHCategoryTranslated/" + idLanguage))
        {
            if (response.IsSuccessStatusCode)
            {
                // ReadAsAsync chooses a formatter from the response content type and deserializes
                // the JSON array into a new list.
                var returnValue = await response.Content.ReadAsAsync<List<MHCategory>>();
                return returnValue;
            }
            else
            {
                // Any status outside 200–299 ends here with the server's body text as the message.
                // Callers only get the base Exception type and must inspect Message to tell
                // failures apart. Transport errors from GetAsync are not caught and propagate
                // unchanged.
                throw new Exception(await response.Content.ReadAsStringAsync());
            }
        }
    }

    /// <summary>
    /// Loads one category by id. Unlike the list call, no language id is sent, so whatever
    /// translations the server attaches come back inside the object.
    /// </summary>
    public async Task<MHCategory> GetMHCategoryByIdtWithTranslations(int idMHCategory)
    {
        using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/MedicalHistory/GetMHCategoryByIdtWithTranslations/" + idMHCategory))
        {
            if (response.IsSuccessStatusCode)
            {
                // Runs only on success, so a status such as 404 never reaches deserialization and
                // throws below instead.
                var returnValue = await response.Content.ReadAsAsync<MHCategory>();
                return returnValue;
            }
            else
            {
                throw new Exception(await response.Content.ReadAsStringAsync());
            }
        }
    }

    /// <summary>
    /// Posts the category and returns the object the server sends back, not the argument. Callers
    /// should keep the returned instance when the server fills in or changes fields.
    /// </summary>
    public async Task<MHCategory> InsertMHCategory(MHCategory MHCategory)
    {
        // This PostAsync overload from System.Net.Http.Formatting serializes the value with a JSON
        // formatter created for this call. The argument object itself is only read.
        using (HttpResponseMessage response = await _apiCallManager.ApiClient.PostAsync("/api/MedicalHistory/InsertMHCategory", MHCategory, new JsonMediaTypeFormatter()))
        {
            if (response.IsSuccessStatusCode)
            {
                var returnValue = await response.Content.ReadAsAsync<MHCategory>();
                return returnValue;
            }
            else
            {
                throw new Exception(await response.Content.ReadAsStringAsync());
            }
        }
    }

    /// <summary>
    /// Updates are sent as POST to a dedicated route rather than as PUT, and the server's version
    /// of the category is returned.
    /// </summary>
    public async Task<MHCategory> UpdateMHCategory(MHCategory MHCategory)
    {
        using (HttpResponseMessage response = await _apiCallManager.ApiClient.PostAsync("/api/MedicalHistory/UpdateMHCategory", MHCategory, new JsonMediaTypeFormatter()))
        {
            if (response.IsSuccessStatusCode)
            {
                var returnValue = await response.Content.ReadAsAsync<MHCategory>();
                return returnValue;
            }
            else
            {
                // A rejected update throws before anything is deserialized, leaving the caller's
                // object as it was.
                throw new Exception(await response.Content.ReadAsStringAsync());
            }
        }
    }

    /// <summary>
    /// Removes a category by sending the whole object as the body of a DELETE.
    /// HttpClient.DeleteAsync accepts no content, so the message is built by hand and passed to
    /// SendAsync.
    /// </summary>
    public async Task DeleteMHCategory(MHCategory MHCategory)
    {
        // The URI is plain string concatenation with BaseAddress, so it forms a proper path only
        // when BaseAddress ends with a slash. Because this route has no leading slash, it is
        // appended after any path segment in BaseAddress rather than resolved from the host root
        // as the GET and POST calls are.
        HttpRequestMessage request = new HttpRequestMessage
        {
            Method = HttpMethod.Delete,
            RequestUri = new System.Uri(_apiCallManager.ApiClient.BaseAddress + "api/MedicalHistory/DeleteMHCategory"),
            Content = new StringContent(JsonConvert.SerializeObject(MHCategory), Encoding.UTF8, "application/json")
        };

        // The body is serialized with Newtonsoft defaults rather than the formatter used by the
        // POST calls. SendAsync completes for any status, so only the check below turns a failure
        // into an exception.
        using (HttpResponseMessage response = await _apiCallManager.ApiClient.SendAsync(request))
        {
            // Nothing is returned or read on success; the caller knows the delete succeeded only
            // because no exception was thrown.
            if (!response.IsSuccessStatusCode)
            {
                throw new Exception(await response.Content.ReadAsStringAsync());
            }
        }
    }

    /// <summary>
    /// Returns every category translation for all categories and languages in one list; no filter
    /// is sent.
    /// </summary>
    public async Task<List<MHCategoryTranslation>> GetAllMHCategoryTranslations()
    {
        using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/MedicalHistory/GetAllMHCategoryTranslations"))
        {
            if (response.IsSuccessStatusCode)
            {
                var returnValue = await response.Content.ReadAsAsync<List<MHCategoryTranslation>>();
                return returnValue;
            }
            else
            {
                throw new Exception(await response.Content.ReadAsStringAsync());
            }
        }
    }

    public async Task<MHCategoryTranslation> GetMHCategoryTranslationById(int idMHCategory, int idLanguage)
    {
        // Path order differs from parameter order: the language id precedes the action name and
        // the category id follows it. For example, idMHCategory 5 with idLanguage 2 requests
        // /api/MedicalHistory/2/GetMHCategoryTranslationById/5, so swapping the arguments asks for
        // a different record.
        using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/MedicalHistory/" + idLanguage + "/GetMHCategoryTranslationById/" + idMHCategory))
        {
            if (response.IsSuccessStatusCode)
            {
                var returnValue = await response.Content.ReadAsAsync<MHCategoryTranslation>();
                return returnValue;
            }
            else
            {
                throw new Exception(await response.Content.ReadAsStringAsync());
            }
        }
    }

    /// <summary>
    /// Creates a translation record from the object exactly as serialized. Nothing here adds or
    /// checks the category or language it belongs to.
    /// </summary>
    public async Task<MHCategoryTranslation> InsertMHCategoryTranslation(MHCategoryTranslation MHCategoryTranslation)
    {
        using (HttpResponseMessage response = await _apiCallManager.ApiClient.PostAsync("/api/MedicalHistory/InsertMHCategoryTranslation", MHCategoryTranslation, new JsonMediaTypeFormatter()))
        {
            if (response.IsSuccessStatusCode)
            {
                // The server's copy of the new translation is returned in place of the argument.
                var returnValue = await response.Content.ReadAsAsync<MHCategoryTranslation>();
                return returnValue;
            }
            else
            {
                throw new Exception(await response.Content.ReadAsStringAsync());
            }
        }
    }

    /// <summary>
    /// Same POST-based update as for categories, on the translation route, returning the server's
    /// response object.
    /// </summary>
    public async Task<MHCategoryTranslation> UpdateMHCategoryTranslation(MHCategoryTranslation MHCategoryTranslation)
    {
        using (HttpResponseMessage response = await _apiCallManager.ApiClient.PostAsync("/api/MedicalHistory/UpdateMHCategoryTranslation", MHCategoryTranslation, new JsonMediaTypeFormatter()))
        {
            if (response.IsSuccessStatusCode)
            {
                var returnValue = await response.Content.ReadAsAsync<MHCategoryTranslation>();
                return returnValue;
            }
            else
            {
                throw new Exception(await response.Content.ReadAsStringAsync());
            }
        }
    }

    /// <summary>
    /// As with the other deletes, the record to remove travels in the JSON body rather than the
    /// URI, and BaseAddress needs its trailing slash for the concatenated URI.
    /// </summary>
    public async Task DeleteMHCategoryTranslation(MHCategoryTranslation MHCategoryTranslation)
    {
        HttpRequestMessage request = new HttpRequestMessage
        {
            Method = HttpMethod.Delete,
            RequestUri = new System.Uri(_apiCallManager.ApiClient.BaseAddress + "api/MedicalHistory/DeleteMHCategoryTranslation"),
            Content = new StringContent(JsonConvert.SerializeObject(MHCategoryTranslation), Encoding.UTF8, "application/json")
        };

        using (HttpResponseMessage response = await _apiCallManager.ApiClient.SendAsync(request))
        {
            if (!response.IsSuccessStatusCode)
            {
                // The error body becomes the exception message, just as for the GET and POST
                // calls.
                throw new Exception(await response.Content.ReadAsStringAsync());
            }
        }
    }

    /// <summary>
    /// Toolbox groups repeat the category pattern: a language-filtered list, a by-id fetch, then
    /// insert, update and delete on their own routes. Here 1 requests
    /// /api/MedicalHistory/GetAllMHToolboxGroupTranslated/1.
    /// </summary>
    public async Task<List<MHToolboxGroup>> GetAllMHToolboxGroupTranslated(int idLanguage)
    {
        using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/MedicalHistory/GetAllMHToolboxGroupTranslated/" + idLanguage))
        {
            if (response.IsSuccessStatusCode)
            {
                var returnValue = await response.Content.ReadAsAsync<List<MHToolboxGroup>>();
                return returnValue;
            }
            else
            {
                throw new Exception(await response.Content.ReadAsStringAsync());
            }
        }
    }

    /// <summary>
    /// The group id goes straight into the path. Zero or negative ids are still sent, and any error
    /// status they cause comes back as an exception.
    /// </summary>
    public async Task<MHToolboxGroup> GetMHToolboxGroupByIdtWithTranslations(int idMHToolboxGroup)
    {
        using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/MedicalHistory/GetMHToolboxGroupByIdtWithTranslations/" + idMHToolboxGroup))
        {
            if (response.IsSuccessStatusCode)
            {
                var returnValue = await response.Content.ReadAsAsync<MHToolboxGroup>();
                return returnValue;
            }
            else
            {
                throw new Exception(await response.Content.ReadAsStringAsync());
            }
        }
    }

    /// <summary>
    /// Returns the group deserialized from the response rather than echoing the argument.
    /// </summary>
    public async Task<MHToolboxGroup> InsertMHToolboxGroup(MHToolboxGroup MHToolboxGroup)
    {
        using (HttpResponseMessage response = await _apiCallManager.ApiClient.PostAsync("/api/MedicalHistory/InsertMHToolboxGroup", MHToolboxGroup, new JsonMediaTypeFormatter()))
        {
            if (response.IsSuccessStatusCode)
            {
                var returnValue = await response.Content.ReadAsAsync<MHToolboxGroup>();
                return returnValue;
            }
            else
            {
                throw new Exception(await response.Content.ReadAsStringAsync());
            }
        }
    }

    /// <summary>
    /// A failed update throws before deserialization, so the caller never receives a partially
    /// updated object from this method.
    /// </summary>
    public async Task<MHToolboxGroup> UpdateMHToolboxGroup(MHToolboxGroup MHToolboxGroup)
    {
        using (HttpResponseMessage response = await _apiCallManager.ApiClient.PostAsync("/api/MedicalHistory/UpdateMHToolboxGroup", MHToolboxGroup, new JsonMediaTypeFormatter()))
        {
            if (response.IsSuccessStatusCode)
            {
                var returnValue = await response.Content.ReadAsAsync<MHToolboxGroup>();
                return returnValue;
            }
            else
            {
                throw new Exception(await response.Content.ReadAsStringAsync());
            }
        }
    }

    /// <summary>
    /// Builds the DELETE with the serialized group as its body. A null group is serialized by
    /// Newtonsoft as the literal null and is still sent.
    /// </summary>
    public async Task DeleteMHToolboxGroup(MHToolboxGroup MHToolboxGroup)
    {
        HttpRequestMessage request = new HttpRequestMessage
        {
            Method = HttpMethod.Delete,
            RequestUri = new System.Uri(_apiCallManager.ApiClient.BaseAddress + "api/MedicalHistory/DeleteMHToolboxGroup"),
            Content = new StringContent(JsonConvert.SerializeObject(MHToolboxGroup), Encoding.UTF8, "application/json")
        };

        using (HttpResponseMessage response = await _apiCallManager.ApiClient.SendAsync(request))
        {
            if (!response.IsSuccessStatusCode)
            {
                throw new Exception(await response.Content.ReadAsStringAsync());
            }
        }
    }

    /// <summary>
    /// Unfiltered list of every group translation; the result can grow with both the number of
    /// groups and the number of languages.
    /// </summary>
    public async Task<List<MHToolboxGroupTranslation>> GetAllMHToolboxGroupTranslations()
    {
        using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/MedicalHistory/GetAllMHToolboxGroupTranslations"))
        {
            if (response.IsSuccessStatusCode)
            {
                var returnValue = await response.Content.ReadAsAsync<List<MHToolboxGroupTranslation>>();
                return returnValue;
            }
            else
            {
                throw new Exception(await response.Content.ReadAsStringAsync());
            }
        }
    }

    /// <summary>
    /// Uses the same language-before-action route shape as the category lookup. For example,
    /// idMHToolboxGroup 7 with idLanguage 1 requests
    /// /api/MedicalHistory/1/GetMHToolboxGroupTranslationById/7.
    /// </summary>
    public async Task<MHToolboxGroupTranslation> GetMHToolboxGroupTranslationById(int idMHToolboxGroup, int idLanguage)
    {
        using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/MedicalHistory/" + idLanguage + "/GetMHToolboxGroupTranslationById/" + idMHToolboxGroup))
        {
            if (response.IsSuccessStatusCode)
            {
                var returnValue = await response.Content.ReadAsAsync<MHToolboxGroupTranslation>();
                return returnValue;
            }
            else
            {
                throw new Exception(await response.Content.ReadAsStringAsync());
            }
        }
    }

    /// <summary>
    /// Inserts a group translation as serialized and returns the server's resulting object.
    /// </summary>
    public async Task<MHToolboxGroupTranslation> InsertMHToolboxGroupTranslation(MHToolboxGroupTranslation MHToolboxGroupTranslation)
    {
        using (HttpResponseMessage response = await _apiCallManager.ApiClient.PostAsync("/api/MedicalHistory/InsertMHToolboxGroupTranslation", MHToolboxGroupTranslation, new JsonMediaTypeFormatter()))
        {
            if (response.IsSuccessStatusCode)
            {
                var returnValue = await response.Content.ReadAsAsync<MHToolboxGroupTranslation>();
                return returnValue;
            }
            else
            {
                throw new Exception(await response.Content.ReadAsStringAsync());
            }
        }
    }

    /// <summary>
    /// Posts the changed translation to the update route; the returned object reflects what the
    /// server sends back.
    /// </summary>
    public async Task<MHToolboxGroupTranslation> UpdateMHToolboxGroupTranslation(MHToolboxGroupTranslation MHToolboxGroupTranslation)
    {
        using (HttpResponseMessage response = await _apiCallManager.ApiClient.PostAsync("/api/MedicalHistory/UpdateMHToolboxGroupTranslation", MHToolboxGroupTranslation, new JsonMediaTypeFormatter()))
        {
            if (response.IsSuccessStatusCode)
            {
                var returnValue = await response.Content.ReadAsAsync<MHToolboxGroupTranslation>();
                return returnValue;
            }
            else
            {
                throw new Exception(await response.Content.ReadAsStringAsync());
            }
        }
    }

    /// <summary>
    /// Deletes a group translation through a hand-built DELETE, because the record must travel in
    /// the request body.
    /// </summary>
    public async Task DeleteMHToolboxGroupTranslation(MHToolboxGroupTranslation MHToolboxGroupTranslation)
    {
        HttpRequestMessage request = new HttpRequestMessage
        {
            Method = HttpMethod.Delete,
            RequestUri = new System.Uri(_apiCallManager.ApiClient.BaseAddress + "api/MedicalHistory/DeleteMHToolboxGroupTranslation"),
            Content = new StringContent(JsonConvert.SerializeObject(MHToolboxGroupTranslation), Encoding.UTF8, "application/json")
        };

        using (HttpResponseMessage response = await _apiCallManager.ApiClient.SendAsync(request))
        {
            if (!response.IsSuccessStatusCode)
            {
                throw new Exception(await response.Content.ReadAsStringAsync());
            }
        }
    }

    /// <summary>
    /// Lists toolbox items for one language, following the same path pattern as the category and
    /// group lists.
    /// </summary>
    public async Task<List<MHToolboxItem>> GetAllMHToolboxItemTranslated(int idLanguage)
    {
        using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/MedicalHistory/GetAllMHToolboxItemTranslated/" + idLanguage))
        {
            if (response.IsSuccessStatusCode)
            {
                var returnValue = await response.Content.ReadAsAsync<List<MHToolboxItem>>();
                return returnValue;
            }
            else
            {
                throw new Exception(await response.Content.ReadAsStringAsync());
            }
        }
    }

    /// <summary>
    /// Lists the items of one toolbox group. Only the group id is sent, with no language id, unlike
    /// GetAllMHToolboxItemTranslated.
    /// </summary>
    public async Task<List<MHToolboxItem>> GetAllMHToolboxItemByIdMHToolboxGroup(int idMHToolboxGroup)
    {
        using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/MedicalHistory/GetAllMHToolboxItemByIdMHToolboxGroup/" + idMHToolboxGroup))
        {
            if (response.IsSuccessStatusCode)
            {
                // On success, the JSON array is deserialized into a new list of items for that
                // group.
                var returnValue = await response.Content.ReadAsAsync<List<MHToolboxItem>>();
                return returnValue;
            }
            else
            {
                throw new Exception(await response.Content.ReadAsStringAsync());
            }
        }
    }

    /// <summary>
    /// Fetches one item by id; as with the category and group lookups, no language is part of the
    /// request.
    /// </summary>
    public async Task<MHToolboxItem> GetMHToolboxItemByIdtWithTranslations(int idMHToolboxItem)
    {
        using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/MedicalHistory/GetMHToolboxItemByIdtWithTranslations/" + idMHToolboxItem))
        {
            if (response.IsSuccessStatusCode)
            {
                var returnValue = await response.Content.ReadAsAsync<MHToolboxItem>();
                return returnValue;
            }
            else
            {
                throw new Exception(await response.Content.ReadAsStringAsync());
            }
        }
    }

    /// <summary>
    /// Posts a new item and returns the instance the server sends back.
    /// </summary>
    public async Task<MHToolboxItem> InsertMHToolboxItem(MHToolboxItem MHToolboxItem)
    {
        using (HttpResponseMessage response = await _apiCallManager.ApiClient.PostAsync("/api/MedicalHistory/InsertMHToolboxItem", MHToolboxItem, new JsonMediaTypeFormatter()))
        {
            if (response.IsSuccessStatusCode)
            {
                var returnValue = await response.Content.ReadAsAsync<MHToolboxItem>();
                return returnValue;
            }
            else
            {
                throw new Exception(await response.Content.ReadAsStringAsync());
            }
        }
    }

    /// <summary>
    /// Updates an item through POST and returns the server's version; an error status throws before
    /// any deserialization.
    /// </summary>
    public async Task<MHToolboxItem> UpdateMHToolboxItem(MHToolboxItem MHToolboxItem)
    {
        using (HttpResponseMessage response = await _apiCallManager.ApiClient.PostAsync("/api/MedicalHistory/UpdateMHToolboxItem", MHToolboxItem, new JsonMediaTypeFormatter()))
        {
            if (response.IsSuccessStatusCode)
            {
                var returnValue = await response.Content.ReadAsAsync<MHToolboxItem>();
                return returnValue;
            }
            else
            {
                throw new Exception(await response.Content.ReadAsStringAsync());
            }
        }
    }

    /// <summary>
    /// Removes an item by placing its serialized form in a DELETE body. The URI concatenation again
    /// depends on BaseAddress ending with a slash.
    /// </summary>
    public async Task DeleteMHToolboxItem(MHToolboxItem MHToolboxItem)
    {
        HttpRequestMessage request = new HttpRequestMessage
        {
            Method = HttpMethod.Delete,
            RequestUri = new System.Uri(_apiCallManager.ApiClient.BaseAddress + "api/MedicalHistory/DeleteMHToolboxItem"),
            Content = new StringContent(JsonConvert.SerializeObject(MHToolboxItem), Encoding.UTF8, "application/json")
        };

        using (HttpResponseMessage response = await _apiCallManager.ApiClient.SendAsync(request))
        {
            if (!response.IsSuccessStatusCode)
            {
                throw new Exception(await response.Content.ReadAsStringAsync());
            }
        }
    }

    /// <summary>
    /// Returns all item translations across every item and language without filtering.
    /// </summary>
    public async Task<List<MHToolboxItemTranslation>> GetAllMHToolboxItemTranslations()
    {
        using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/MedicalHistory/GetAllMHToolboxItemTranslations"))
        {
            if (response.IsSuccessStatusCode)
            {
                var returnValue = await response.Content.ReadAsAsync<List<MHToolboxItemTranslation>>();
                return returnValue;
            }
            else
            {
                throw new Exception(await response.Content.ReadAsStringAsync());
            }
        }
    }

    /// <summary>
    /// Language id first, item id last in the path. For example, idMHToolboxItem 4 with idLanguage
    /// 2 requests /api/MedicalHistory/2/GetMHToolboxItemTranslationById/4.
    /// </summary>
    public async Task<MHToolboxItemTranslation> GetMHToolboxItemTranslationById(int idMHToolboxItem, int idLanguage)
    {
        using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/MedicalHistory/" + idLanguage + "/GetMHToolboxItemTranslationById/" + idMHToolboxItem))
        {
            if (response.IsSuccessStatusCode)
            {
                var returnValue = await response.Content.ReadAsAsync<MHToolboxItemTranslation>();
                return returnValue;
            }
            else
            {
                throw new Exception(await response.Content.ReadAsStringAsync());
            }
        }
    }

    /// <summary>
    /// Creates an item translation from the object as given and returns the server's copy.
    /// </summary>
    public async Task<MHToolboxItemTranslation> InsertMHToolboxItemTranslation(MHToolboxItemTranslation MHToolboxItemTranslation)
    {
        using (HttpResponseMessage response = await _apiCallManager.ApiClient.PostAsync("/api/MedicalHistory/InsertMHToolboxItemTranslation", MHToolboxItemTranslation, new JsonMediaTypeFormatter()))
        {
            if (response.IsSuccessStatusCode)
            {
                var returnValue = await response.Content.ReadAsAsync<MHToolboxItemTranslation>();
                return returnValue;
            }
            else
            {
                throw new Exception(await response.Content.ReadAsStringAsync());
            }
        }
    }

    /// <summary>
    /// Sends the item translation to its update route and returns the deserialized response.
    /// </summary>
    public async Task<MHToolboxItemTranslation> UpdateMHToolboxItemTranslation(MHToolboxItemTranslation MHToolboxItemTranslation)
    {
        using (HttpResponseMessage response = await _apiCallManager.ApiClient.PostAsync("/api/MedicalHistory/UpdateMHToolboxItemTranslation", MHToolboxItemTranslation, new JsonMediaTypeFormatter()))
        {
            if (response.IsSuccessStatusCode)
            {
                var returnValue = await response.Content.ReadAsAsync<MHToolboxItemTranslation>();
                return returnValue;
            }
            else
            {
                throw new Exception(await response.Content.ReadAsStringAsync());
            }
        }
    }

    /// <summary>
    /// Last of the DELETE-with-body calls. Success yields no value, and failure throws with the
    /// server's message.
    /// </summary>
    public async Task DeleteMHToolboxItemTranslation(MHToolboxItemTranslation MHToolboxItemTranslation)
    {
        HttpRequestMessage request = new HttpRequestMessage
        {
            Method = HttpMethod.Delete,
            RequestUri = new System.Uri(_apiCallManager.ApiClient.BaseAddress + "api/MedicalHistory/DeleteMHToolboxItemTranslation"),
            Content = new StringContent(JsonConvert.SerializeObject(MHToolboxItemTranslation), Encoding.UTF8, "application/json")
        };

        using (HttpResponseMessage response = await _apiCallManager.ApiClient.SendAsync(request))
        {
            if (!response.IsSuccessStatusCode)
            {
                // The response is disposed by the enclosing using block whether or not this throw
                // runs.
                throw new Exception(await response.Content.ReadAsStringAsync());
            }
        }
    }
}

/*
 * Wraps the remote api/messages HTTP routes in typed async methods, one per server action. They
 * cover clinic credits, email and SMS sending, clinic and standard message texts with their
 * translations, categories, types, logs, SMS and email settings, placeholders and data owners.
 * Every method takes the shared HttpClient from the injected IApiCallManager and sends exactly one
 * request. On a 2xx status it decodes the body into the declared type; on any other status it
 * throws a plain Exception whose message is the raw response body. Reads are GET requests with ids
 * spliced into the path, inserts and updates are POST requests with a JSON body, and deletes are
 * DELETE requests that carry the whole entity as JSON. The class keeps no state besides the
 * manager reference and imposes no order of calls.
 */
using PelleZo.ApiRequest;
using PelleZo.ApiResponse;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace SELRELIA.Library.Api
{
    /// <summary>
    /// Each public method follows the same pattern: send one request, decode a 2xx body into the
    /// return type, otherwise throw Exception with the body text. A caller can therefore catch
    /// Exception around any call, but cannot recover the HTTP status code from it.
    /// </summary>
    public class MessagesEndPoint
    {
        /// <summary>
        /// Set once by the constructor and never reassigned. ApiClient is read from it on every
        /// call, so each request uses whatever HttpClient, and whatever BaseAddress, the manager
        /// exposes at that moment.
        /// </summary>
        private IApiCallManager _apiCallManager;

        /// <summary>
        /// Stores the manager without checking it. A null argument is not rejected here; it
        /// surfaces as a NullReferenceException on the first endpoint call.
        /// </summary>
        public MessagesEndPoint(IApiCallManager apiCallManager)
        {
            _apiCallManager = apiCallManager;
        }

        #region Check Credits
        /// <summary>
        /// Returns the credit information for one clinic as a string. The clinic id is appended as
        /// the last path segment: for idClinic "c7" the request goes to
        /// /api/messages/CheckCredits/c7. A null id concatenates as empty and requests the bare
        /// route.
        /// </summary>
        public async Task<string> CheckCredits(string idClinic)
        {
            // The leading slash makes the relative path resolve from the host root of BaseAddress,
            // so any path segment inside BaseAddress is not kept. The using block disposes the
            // response once the body has been read or the exception built.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/messages/CheckCredits/" + idClinic))
            {
                // IsSuccessStatusCode is true only for statuses 200 to 299. Anything else, such as
                // 404 or 500, takes the else branch.
                if (response.IsSuccessStatusCode)
                {
                    // ReadAsAsync chooses a formatter from the response content type. A JSON body
                    // must hold a quoted string, and a JSON null yields a null result.
                    return await response.Content.ReadAsAsync<string>();
                }
                else
                {
                    // The error body becomes the exception message unchanged, possibly empty. The
                    // status code itself is not carried on the exception.
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }
        #endregion

        #region Send message
        /// <summary>
        /// Posts the email and returns the boolean the server answers. A false result means a 2xx
        /// response whose body said false; a non-2xx status throws instead of returning false.
        /// </summary>
        public async Task<bool> SendEmail(EmailMessage email)
        {
            // This PostAsync overload comes from System.Net.Http.Formatting and serializes the
            // argument through the given JsonMediaTypeFormatter, with a new formatter built per
            // call. Connection failures and timeouts are thrown here by HttpClient itself and
            // never reach the else branch below.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.PostAsync("/api/messages/SendEmail", email, new System.Net.Http.Formatting.JsonMediaTypeFormatter()))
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
        /// Posts an EmailSettings object to the test route and returns the server's boolean
        /// verdict. The argument is only serialized, never modified here, and nothing is stored on
        /// this side.
        /// </summary>
        public async Task<bool> TestEmailSettings(EmailSettings settings)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.PostAsync("/api/messages/TestEmailSettings", settings, new System.Net.Http.Formatting.JsonMediaTypeFormatter()))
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
        /// Unlike the other boolean calls, the success body is text holding a colon-separated
        /// status field, which is parsed locally into the returned bool.
        /// </summary>
        public async Task<bool> SendSms(SmsMessage sms)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.PostAsync("/api/messages/SendSms", sms, new System.Net.Http.Formatting.JsonMediaTypeFormatter()))
            {
                if (response.IsSuccessStatusCode)
                {
                    // The body is decoded as a JSON string value first, so the colon-separated
                    // text sits inside that string. A JSON null here would make the Split call
                    // below throw NullReferenceException.
                    string responseText = await response.Content.ReadAsAsync<string>();
                    // Takes the field between the first and any second colon, parses it as an
                    // integer and returns true only when it equals 1. For "ok:1" the split gives
                    // ["ok","1"] and the result is true, while "ok:0" or "ok:2" give false. Text
                    // with no colon throws IndexOutOfRangeException, and a non-numeric field such
                    // as "ok:yes" throws FormatException.
                    return Convert.ToInt32(responseText.Split(':')[1]) == 1;
                }
                else
                {
                    // Only this failure path reads the body as raw text. A 2xx body that breaks
                    // the parse above throws from the parse, not from here.
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }
        #endregion

        #region ClinicMessageStandardText
        /// <summary>
        /// Calls the CopyFromStandardToClinicMessageStandardText route with GET, so no body is
        /// sent, and returns the server's boolean answer.
        /// </summary>
        public async Task<bool> CopyFromStandardToClinicMessageStandardText(int idLanguage, string idClinic)
        {
            // The clinic id precedes the action name and the language id follows it, which is the
            // reverse of the parameter order. For example, idLanguage 3 with idClinic "c7" gives
            // /api/messages/c7/CopyFromStandardToClinicMessageStandardText/3.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/messages/" + idClinic + "/CopyFromStandardToClinicMessageStandardText/" + idLanguage))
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
        /// Lists the clinic's texts for one message type, with the clinic id before the action name
        /// and the type id after it.
        /// </summary>
        public async Task<List<ClinicMessageStandardText>> GetClinicMessageStandardTextByIdMessageType(string idClinic, int idMessageType)
        {
            // For idClinic "c7" and idMessageType 2 the request path is
            // /api/messages/c7/GetClinicMessageStandardTextByIdMessageType/2.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/messages/" + idClinic + "/GetClinicMessageStandardTextByIdMessageType/" + idMessageType))
            {
                if (response.IsSuccessStatusCode)
                {
                    // The JSON array becomes a new List. A JSON null body yields null rather than
                    // an empty list, so a null check is needed before iterating.
                    return await response.Content.ReadAsAsync<List<ClinicMessageStandardText>>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }
        /// <summary>
        /// Returns every text of one clinic. The route carries only the clinic id, placed before
        /// the action name.
        /// </summary>
        public async Task<List<ClinicMessageStandardText>> GetAllClinicMessageStandardTextsByIdClinic(string idClinic)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/messages/" + idClinic + "/GetAllClinicMessageStandardTextsByIdClinic"))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<List<ClinicMessageStandardText>>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }
        /// <summary>
        /// Filters a clinic's texts by both type and category; the two int ids follow the action
        /// name in argument order.
        /// </summary>
        public async Task<List<ClinicMessageStandardText>> GetClinicMessageStandardTextByTypeAndCategory(string idClinic, int idMessageType, int idMessageCategory)
        {
            // For idClinic "c7", idMessageType 2 and idMessageCategory 4 the path is
            // /api/messages/c7/GetClinicMessageStandardTextByTypeAndCategory/2/4. Swapping the two
            // int arguments compiles and silently queries a different combination.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/messages/" + idClinic + "/GetClinicMessageStandardTextByTypeAndCategory/" + idMessageType + "/" + idMessageCategory))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<List<ClinicMessageStandardText>>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }
        /// <summary>
        /// Looks up one clinic text by its own string id alone; no clinic id appears in this route.
        /// </summary>
        public async Task<ClinicMessageStandardText> GetClinicMessageStandardTextById(string idClinicMessageStandardText)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/messages/GetClinicMessageStandardTextById/" + idClinicMessageStandardText))
            {
                if (response.IsSuccessStatusCode)
                {
                    // A single object is decoded here, so a JSON null body returns null instead of
                    // throwing.
                    return await response.Content.ReadAsAsync<ClinicMessageStandardText>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }
        /// <summary>
        /// Posts the new text as JSON and returns a fresh instance decoded from the response, not
        /// the argument itself. Any values the server fills in appear only on the returned object.
        /// </summary>
        public async Task<ClinicMessageStandardText> InsertClinicMessageStandardText(ClinicMessageStandardText ClinicMessageStandardText)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.PostAsync("/api/messages/InsertClinicMessageStandardText", ClinicMessageStandardText, new System.Net.Http.Formatting.JsonMediaTypeFormatter()))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<ClinicMessageStandardText>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }
        /// <summary>
        /// Updates are sent as POST to their own action route rather than as PUT. As with insert,
        /// the result is a new instance built from the response body.
        /// </summary>
        public async Task<ClinicMessageStandardText> UpdateClinicMessageStandardText(ClinicMessageStandardText ClinicMessageStandardText)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.PostAsync("/api/messages/UpdateClinicMessageStandardText", ClinicMessageStandardText, new System.Net.Http.Formatting.JsonMediaTypeFormatter()))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<ClinicMessageStandardText>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }
        /// <summary>
        /// HttpClient's DeleteAsync takes no content, so an HttpRequestMessage is built by hand to
        /// send the whole entity as the DELETE body. Nothing is returned; success is signalled only
        /// by the absence of an exception.
        /// </summary>
        public async Task DeleteClinicMessageStandardText(ClinicMessageStandardText ClinicMessageStandardText)
        {
            HttpRequestMessage httpRequestMessage = new HttpRequestMessage
            {
                Method = HttpMethod.Delete,
                RequestUri = new Uri(_apiCallManager.ApiClient.BaseAddress + "api/messages/DeleteClinicMessageStandardText"),
                Content = new StringContent(JsonConvert.SerializeObject(ClinicMessageStandardText), Encoding.UTF8, "application/json")
            };

            // SendAsync is used because the message already carries its method, URI and content.
            // The response is disposed by the using block.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.SendAsync(httpRequestMessage))
            {
                // A success response is never read, so whatever the server returns on delete is
                // discarded.
                if (!response.IsSuccessStatusCode)
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }
        #endregion
        #region MessageLog
        /// <summary>
        /// Fetches one log entry by its string id, appended to the path as given. A null id
        /// concatenates as empty and requests the bare route.
        /// </summary>
        public async Task<MessageLog> GetMessageLogById(string idMessageLog)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/messages/GetMessageLogById/" + idMessageLog))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<MessageLog>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }
        /// <summary>
        /// Sends the filter object as a JSON POST body instead of query parameters, so this read
        /// uses POST. The response is decoded as a list of log entries.
        /// </summary>
        public async Task<List<MessageLog>> GetMessageLogs(MessageLogRequest messageLogRequest)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.PostAsync("/api/messages/GetMessageLogs", messageLogRequest, new System.Net.Http.Formatting.JsonMediaTypeFormatter()))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<List<MessageLog>>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }
        /// <summary>
        /// Creates a log entry and returns the entry decoded from the response, a separate instance
        /// from the one passed in.
        /// </summary>
        public async Task<MessageLog> InsertMessageLog(MessageLog MessageLog)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.PostAsync("/api/messages/InsertMessageLog", MessageLog, new System.Net.Http.Formatting.JsonMediaTypeFormatter()))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<MessageLog>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }
        /// <summary>
        /// Same POST-with-JSON pattern as the insert, aimed at the update route. The returned entry
        /// reflects the server's response, not the local object.
        /// </summary>
        public async Task<MessageLog> UpdateMessageLog(MessageLog MessageLog)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.PostAsync("/api/messages/UpdateMessageLog", MessageLog, new System.Net.Http.Formatting.JsonMediaTypeFormatter()))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<MessageLog>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }
        /// <summary>
        /// Deletes by sending the whole log object as the DELETE body, so the server receives the
        /// serialized entity rather than just an id.
        /// </summary>
        public async Task DeleteMessageLog(MessageLog MessageLog)
        {
            // Built like the other delete requests: the path is concatenated onto BaseAddress, and
            // the body is serialized with JsonConvert and sent as UTF-8 application/json.
            HttpRequestMessage httpRequestMessage = new HttpRequestMessage
            {
                Method = HttpMethod.Delete,
                RequestUri = new Uri(_apiCallManager.ApiClient.BaseAddress + "api/messages/DeleteMessageLog"),
                Content = new StringContent(JsonConvert.SerializeObject(MessageLog), Encoding.UTF8, "application/json")
            };

            using (HttpResponseMessage response = await _apiCallManager.ApiClient.SendAsync(httpRequestMessage))
            {
                if (!response.IsSuccessStatusCode)
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        #endregion
        #region MessageCategory
        /// <summary>
        /// Takes no arguments and fetches the full category list from a fixed route.
        /// </summary>
        public async Task<List<MessageCategory>> GetMessageCategories()
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/messages/GetMessageCategories"))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<List<MessageCategory>>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }
        /// <summary>
        /// Fetches categories for one language. The language id follows the action name, so
        /// idLanguage 2 gives a path ending in GetMessageCategoryTranslated/2.
        /// </summary>
        public async Task<List<MessageCategory>> GetMessageCategoryTranslated(int idLanguage)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/messages/GetMessageCategoryTranslated/" + idLanguage))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<List<MessageCategory>>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }
        /// <summary>
        /// Fetches one category by its integer id; the int becomes text through string
        /// concatenation.
        /// </summary>
        public async Task<MessageCategory> GetMessageCategoryById(int idMessageCategory)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/messages/GetMessageCategoryById/" + idMessageCategory))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<MessageCategory>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }
        /// <summary>
        /// Posts a new category and returns the category decoded from the response.
        /// </summary>
        public async Task<MessageCategory> InsertMessageCategory(MessageCategory MessageCategory)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.PostAsync("/api/messages/InsertMessageCategory", MessageCategory, new System.Net.Http.Formatting.JsonMediaTypeFormatter()))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<MessageCategory>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }
        /// <summary>
        /// Posts the changed category to the update route and returns the server's version of it.
        /// </summary>
        public async Task<MessageCategory> UpdateMessageCategory(MessageCategory MessageCategory)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.PostAsync("/api/messages/UpdateMessageCategory", MessageCategory, new System.Net.Http.Formatting.JsonMediaTypeFormatter()))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<MessageCategory>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }
        /// <summary>
        /// Sends the entire category as the DELETE body. A non-2xx status throws with the body
        /// text; otherwise the call completes silently.
        /// </summary>
        public async Task DeleteMessageCategory(MessageCategory MessageCategory)
        {
            HttpRequestMessage httpRequestMessage = new HttpRequestMessage
            {
                Method = HttpMethod.Delete,
                RequestUri = new Uri(_apiCallManager.ApiClient.BaseAddress + "api/messages/DeleteMessageCategory"),
                Content = new StringContent(JsonConvert.SerializeObject(MessageCategory), Encoding.UTF8, "application/json")
            };

            using (HttpResponseMessage response = await _apiCallManager.ApiClient.SendAsync(httpRequestMessage))
            {
                if (!response.IsSuccessStatusCode)
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        #endregion
        #region MessageCategoryTranslation
        /// <summary>
        /// Fetches every category translation, for all categories and languages, with no filter.
        /// </summary>
        public async Task<List<MessageCategoryTranslation>> GetMessageCategoryTranslations()
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/messages/GetMessageCategoryTranslations"))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<List<MessageCategoryTranslation>>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }
        /// <summary>
        /// A translation is keyed by a category id and a language id, with the category before the
        /// action name and the language after it. For example, idMessageCategory 5 with idLanguage
        /// 2 requests /api/messages/5/GetMessageCategoryTranslationById/2.
        /// </summary>
        public async Task<MessageCategoryTranslation> GetMessageCategoryTranslationById(int idMessageCategory, int idLanguage)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/messages/" + idMessageCategory + "/GetMessageCategoryTranslationById/" + idLanguage))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<MessageCategoryTranslation>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }
        /// <summary>
        /// Posts a new category translation and returns the object decoded from the response.
        /// </summary>
        public async Task<MessageCategoryTranslation> InsertMessageCategoryTranslation(MessageCategoryTranslation MessageCategoryTranslation)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.PostAsync("/api/messages/InsertMessageCategoryTranslation", MessageCategoryTranslation, new System.Net.Http.Formatting.JsonMediaTypeFormatter()))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<MessageCategoryTranslation>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }
        /// <summary>
        /// Posts the changed translation to the update route; the result is a new instance from the
        /// response body.
        /// </summary>
        public async Task<MessageCategoryTranslation> UpdateMessageCategoryTranslation(MessageCategoryTranslation MessageCategoryTranslation)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.PostAsync("/api/messages/UpdateMessageCategoryTranslation", MessageCategoryTranslation, new System.Net.Http.Formatting.JsonMediaTypeFormatter()))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<MessageCategoryTranslation>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }
        /// <summary>
        /// The translation travels whole in the DELETE body, so its key values must be set on the
        /// object passed in.
        /// </summary>
        public async Task DeleteMessageCategoryTranslation(MessageCategoryTranslation MessageCategoryTranslation)
        {
            HttpRequestMessage httpRequestMessage = new HttpRequestMessage
            {
                Method = HttpMethod.Delete,
                RequestUri = new Uri(_apiCallManager.ApiClient.BaseAddress + "api/messages/DeleteMessageCategoryTranslation"),
                Content = new StringContent(JsonConvert.SerializeObject(MessageCategoryTranslation), Encoding.UTF8, "application/json")
            };

            using (HttpResponseMessage response = await _apiCallManager.ApiClient.SendAsync(httpRequestMessage))
            {
                if (!response.IsSuccessStatusCode)
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        #endregion
        #region MessageStandardTextTranslation
        /// <summary>
        /// Fetches every standard-text translation with no filter.
        /// </summary>
        public async Task<List<MessageStandardTextTranslation>> GetMessageStandardTextTranslations()
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/messages/GetMessageStandardTextTranslations"))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<List<MessageStandardTextTranslation>>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }
        /// <summary>
        /// Keyed by standard-text id and language id, placed in that order around the action name.
        /// For example, idMessageStandardText 8 with idLanguage 2 requests
        /// /api/messages/8/GetMessageStandardTextTranslationById/2.
        /// </summary>
        public async Task<MessageStandardTextTranslation> GetMessageStandardTextTranslationById(int idMessageStandardText, int idLanguage)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/messages/" + idMessageStandardText + "/GetMessageStandardTextTranslationById/" + idLanguage))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<MessageStandardTextTranslation>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }
        /// <summary>
        /// Posts a new standard-text translation and returns what the response body decodes to.
        /// </summary>
        public async Task<MessageStandardTextTranslation> InsertMessageStandardTextTranslation(MessageStandardTextTranslation MessageStandardTextTranslation)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.PostAsync("/api/messages/InsertMessageStandardTextTranslation", MessageStandardTextTranslation, new System.Net.Http.Formatting.JsonMediaTypeFormatter()))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<MessageStandardTextTranslation>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }
        /// <summary>
        /// Posts the changed standard-text translation to the update route and returns the decoded
        /// response.
        /// </summary>
        public async Task<MessageStandardTextTranslation> UpdateMessageStandardTextTranslation(MessageStandardTextTranslation MessageStandardTextTranslation)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.PostAsync("/api/messages/UpdateMessageStandardTextTranslation", MessageStandardTextTranslation, new System.Net.Http.Formatting.JsonMediaTypeFormatter()))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<MessageStandardTextTranslation>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }
        /// <summary>
        /// Removes a standard-text translation by sending the full object as JSON in the DELETE
        /// body.
        /// </summary>
        public async Task DeleteMessageStandardTextTranslation(MessageStandardTextTranslation MessageStandardTextTranslation)
        {
            HttpRequestMessage httpRequestMessage = new HttpRequestMessage
            {
                Method = HttpMethod.Delete,
                RequestUri = new Uri(_apiCallManager.ApiClient.BaseAddress + "api/messages/DeleteMessageStandardTextTranslation"),
                Content = new StringContent(JsonConvert.SerializeObject(MessageStandardTextTranslation), Encoding.UTF8, "application/json")
            };

            using (HttpResponseMessage response = await _apiCallManager.ApiClient.SendAsync(httpRequestMessage))
            {
                if (!response.IsSuccessStatusCode)
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        #endregion
        #region MessageStandardText
        /// <summary>
        /// Lists standard texts for one language, with the language id after the action name.
        /// </summary>
        public async Task<List<MessageStandardText>> GetMessageStandardTextTranslated(int idLanguage)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/messages/GetMessageStandardTextTranslated/" + idLanguage))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<List<MessageStandardText>>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }
        /// <summary>
        /// The type id goes before the action name and the language id after it, the reverse of the
        /// argument order. For example, idLanguage 2 with idMessageType 5 gives
        /// /api/messages/5/GetMessageStandardTextTranslatedByIdMessageType/2.
        /// </summary>
        public async Task<List<MessageStandardText>> GetMessageStandardTextTranslatedByIdMessageType(int idLanguage, int idMessageType)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/messages/" + idMessageType + "/GetMessageStandardTextTranslatedByIdMessageType/" + idLanguage))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<List<MessageStandardText>>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }
        /// <summary>
        /// Same layout as the by-type call, with the category id in front. For example, idLanguage
        /// 2 with idMessageCategory 7 gives
        /// /api/messages/7/GetMessageStandardTextTranslatedByIdMessageCategory/2.
        /// </summary>
        public async Task<List<MessageStandardText>> GetMessageStandardTextTranslatedByIdMessageCategory(int idLanguage, int idMessageCategory)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/messages/" + idMessageCategory + "/GetMessageStandardTextTranslatedByIdMessageCategory/" + idLanguage))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<List<MessageStandardText>>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }
        /// <summary>
        /// Spreads three ids over the path in an order unlike the argument list: category, then the
        /// action name, then language, then type.
        /// </summary>
        public async Task<List<MessageStandardText>> GetMessageStandardTextTranslatedByTypeAndCategory(int idLanguage, int idMessageType, int idMessageCategory)
        {
            // With idLanguage 2, idMessageType 5 and idMessageCategory 7, the path is
            // /api/messages/7/GetMessageStandardTextTranslatedByTypeAndCategory/2/5. The ints
            // carry no names in the URI, so their positions alone tell the server which is which.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/messages/" + idMessageCategory + "/GetMessageStandardTextTranslatedByTypeAndCategory/" + idLanguage + "/" + idMessageType))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<List<MessageStandardText>>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }
        /// <summary>
        /// Standard texts are fetched by an integer id, whereas clinic texts above use a string id.
        /// </summary>
        public async Task<MessageStandardText> GetMessageStandardTextById(int idMessageStandardText)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/messages/GetMessageStandardTextById/" + idMessageStandardText))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<MessageStandardText>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }
        /// <summary>
        /// Posts a new standard text and returns the instance decoded from the response.
        /// </summary>
        public async Task<MessageStandardText> InsertMessageStandardText(MessageStandardText MessageStandardText)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.PostAsync("/api/messages/InsertMessageStandardText", MessageStandardText, new System.Net.Http.Formatting.JsonMediaTypeFormatter()))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<MessageStandardText>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }
        /// <summary>
        /// Posts the changed standard text to the update route and returns the decoded response.
        /// </summary>
        public async Task<MessageStandardText> UpdateMessageStandardText(MessageStandardText MessageStandardText)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.PostAsync("/api/messages/UpdateMessageStandardText", MessageStandardText, new System.Net.Http.Formatting.JsonMediaTypeFormatter()))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<MessageStandardText>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }
        /// <summary>
        /// Deletes a standard text by sending the whole serialized object as the DELETE body.
        /// </summary>
        public async Task DeleteMessageStandardText(MessageStandardText MessageStandardText)
        {
            HttpRequestMessage httpRequestMessage = new HttpRequestMessage
            {
                Method = HttpMethod.Delete,
                RequestUri = new Uri(_apiCallManager.ApiClient.BaseAddress + "api/messages/DeleteMessageStandardText"),
                Content = new StringContent(JsonConvert.SerializeObject(MessageStandardText), Encoding.UTF8, "application/json")
            };

            using (HttpResponseMessage response = await _apiCallManager.ApiClient.SendAsync(httpRequestMessage))
            {
                if (!response.IsSuccessStatusCode)
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        #endregion
        #region MessageType
        /// <summary>
        /// Fetches the full list of message types from a fixed route with no parameters.
        /// </summary>
        public async Task<List<MessageType>> GetMessageTypes()
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/messages/GetMessageTypes"))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<List<MessageType>>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }
        /// <summary>
        /// Fetches one message type by integer id, appended as the last path segment.
        /// </summary>
        public async Task<MessageType> GetMessageTypeById(int idMessageType)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/messages/GetMessageTypeById/" + idMessageType))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<MessageType>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }
        /// <summary>
        /// Posts a new message type and returns the type decoded from the response.
        /// </summary>
        public async Task<MessageType> InsertMessageType(MessageType MessageType)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.PostAsync("/api/messages/InsertMessageType", MessageType, new System.Net.Http.Formatting.JsonMediaTypeFormatter()))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<MessageType>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }
        /// <summary>
        /// Posts the changed message type to the update route; the returned instance comes from the
        /// response.
        /// </summary>
        public async Task<MessageType> UpdateMessageType(MessageType MessageType)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.PostAsync("/api/messages/UpdateMessageType", MessageType, new System.Net.Http.Formatting.JsonMediaTypeFormatter()))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<MessageType>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }
        /// <summary>
        /// Sends the complete message type as JSON in the DELETE body and returns nothing on
        /// success.
        /// </summary>
        public async Task DeleteMessageType(MessageType MessageType)
        {
            HttpRequestMessage httpRequestMessage = new HttpRequestMessage
            {
                Method = HttpMethod.Delete,
                RequestUri = new Uri(_apiCallManager.ApiClient.BaseAddress + "api/messages/DeleteMessageType"),
                Content = new StringContent(JsonConvert.SerializeObject(MessageType), Encoding.UTF8, "application/json")
            };

            using (HttpResponseMessage response = await _apiCallManager.ApiClient.SendAsync(httpRequestMessage))
            {
                if (!response.IsSuccessStatusCode)
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        #endregion
        #region SMSSettings
        /// <summary>
        /// Fetches the SMS settings of one clinic, identified by its string id in the last path
        /// segment. The result is a single object, or null if the server returns a JSON null.
        /// </summary>
        public async Task<SMSSettings> GetSMSSettingsByClinic(string idClinic)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/messages/GetSMSSettingsByClinic/" + idClinic))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<SMSSettings>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }
        /// <summary>
        /// Posts new SMS settings and returns the settings decoded from the response.
        /// </summary>
        public async Task<SMSSettings> InsertSMSSettings(SMSSettings SMSSettings)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.PostAsync("/api/messages/InsertSMSSettings", SMSSettings, new System.Net.Http.Formatting.JsonMediaTypeFormatter()))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<SMSSettings>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }
        /// <summary>
        /// Posts changed SMS settings to the update route and returns the server's version.
        /// </summary>
        public async Task<SMSSettings> UpdateSMSSettings(SMSSettings SMSSettings)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.PostAsync("/api/messages/UpdateSMSSettings", SMSSettings, new System.Net.Http.Formatting.JsonMediaTypeFormatter()))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<SMSSettings>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }
        /// <summary>
        /// Deletes SMS settings by sending the entire settings object as the DELETE body.
        /// </summary>
        public async Task DeleteSMSSettings(SMSSettings SMSSettings)
        {
            HttpRequestMessage httpRequestMessage = new HttpRequestMessage
            {
                Method = HttpMethod.Delete,
                RequestUri = new Uri(_apiCallManager.ApiClient.BaseAddress + "api/messages/DeleteSMSSettings"),
                Content = new StringContent(JsonConvert.SerializeObject(SMSSettings), Encoding.UTF8, "application/json")
            };

            using (HttpResponseMessage response = await _apiCallManager.ApiClient.SendAsync(httpRequestMessage))
            {
                if (!response.IsSuccessStatusCode)
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        #endregion
        #region EmailSettings
        /// <summary>
        /// Fetches one clinic's email settings by string id. The EmailSettings type it returns is
        /// the same one that TestEmailSettings and the insert, update and delete calls below
        /// accept.
        /// </summary>
        public async Task<EmailSettings> GetEmailSettingsByClinic(string idClinic)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/messages/GetEmailSettingsByClinic/" + idClinic))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<EmailSettings>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }
        /// <summary>
        /// Posts new email settings and returns the settings decoded from the response.
        /// </summary>
        public async Task<EmailSettings> InsertEmailSettings(EmailSettings EmailSettings)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.PostAsync("/api/messages/InsertEmailSettings", EmailSettings, new System.Net.Http.Formatting.JsonMediaTypeFormatter()))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<EmailSettings>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }
        /// <summary>
        /// Posts changed email settings to the update route; the result is a new instance built
        /// from the response.
        /// </summary>
        public async Task<EmailSettings> UpdateEmailSettings(EmailSettings EmailSettings)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.PostAsync("/api/messages/UpdateEmailSettings", EmailSettings, new System.Net.Http.Formatting.JsonMediaTypeFormatter()))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<EmailSettings>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }
        /// <summary>
        /// Deletes email settings by carrying the whole serialized object in the DELETE body.
        /// </summary>
        public async Task DeleteEmailSettings(EmailSettings EmailSettings)
        {
            HttpRequestMessage httpRequestMessage = new HttpRequestMessage
            {
                Method = HttpMethod.Delete,
                RequestUri = new Uri(_apiCallManager.ApiClient.BaseAddress + "api/messages/DeleteEmailSettings"),
                Content = new StringContent(JsonConvert.SerializeObject(EmailSettings), Encoding.UTF8, "application/json")
            };

            using (HttpResponseMessage response = await _apiCallManager.ApiClient.SendAsync(httpRequestMessage))
            {
                if (!response.IsSuccessStatusCode)
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }
        #endregion
        #region TextPlaceHolder
        /// <summary>
        /// Lists placeholders for one language, with the language id after the action name.
        /// </summary>
        public async Task<List<TextPlaceHolder>> GetTextPlaceHoldersTranslated(int idLanguage)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/messages/GetTextPlaceHoldersTranslated/" + idLanguage))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<List<TextPlaceHolder>>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }
        /// <summary>
        /// The language id comes before the action name and the placeholder id after it, the
        /// reverse of the argument order. For example, idTextPlaceHolder 4 with idLanguage 2
        /// requests /api/messages/2/GetTextPlaceHolderByIdTranslated/4.
        /// </summary>
        public async Task<TextPlaceHolder> GetTextPlaceHolderByIdTranslated(int idTextPlaceHolder, int idLanguage)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/messages/" + idLanguage + "/GetTextPlaceHolderByIdTranslated/" + idTextPlaceHolder))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<TextPlaceHolder>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }
        /// <summary>
        /// Posts a new placeholder and returns the placeholder decoded from the response.
        /// </summary>
        public async Task<TextPlaceHolder> InsertTextPlaceHolder(TextPlaceHolder TextPlaceHolder)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.PostAsync("/api/messages/InsertTextPlaceHolder", TextPlaceHolder, new System.Net.Http.Formatting.JsonMediaTypeFormatter()))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<TextPlaceHolder>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }
        /// <summary>
        /// Posts the changed placeholder to the update route and returns the decoded response.
        /// </summary>
        public async Task<TextPlaceHolder> UpdateTextPlaceHolder(TextPlaceHolder TextPlaceHolder)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.PostAsync("/api/messages/UpdateTextPlaceHolder", TextPlaceHolder, new System.Net.Http.Formatting.JsonMediaTypeFormatter()))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<TextPlaceHolder>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }
        /// <summary>
        /// Deletes a placeholder by sending it whole as JSON in the DELETE body.
        /// </summary>
        public async Task DeleteTextPlaceHolder(TextPlaceHolder TextPlaceHolder)
        {
            HttpRequestMessage httpRequestMessage = new HttpRequestMessage
            {
                Method = HttpMethod.Delete,
                RequestUri = new Uri(_apiCallManager.ApiClient.BaseAddress + "api/messages/DeleteTextPlaceHolder"),
                Content = new StringContent(JsonConvert.SerializeObject(TextPlaceHolder), Encoding.UTF8, "application/json")
            };

            using (HttpResponseMessage response = await _apiCallManager.ApiClient.SendAsync(httpRequestMessage))
            {
                if (!response.IsSuccessStatusCode)
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        #endregion
        #region TextPlaceHolderTranslation
        /// <summary>
        /// Fetches every placeholder translation, for all placeholders and languages, with no
        /// filter.
        /// </summary>
        public async Task<List<TextPlaceHolderTranslation>> GetAllTextPlaceHolderTranslations()
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/messages/GetAllTextPlaceHolderTranslations"))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<List<TextPlaceHolderTranslation>>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }
        /// <summary>
        /// Fetches placeholder translations for one language, with the language id as the last path
        /// segment.
        /// </summary>
        public async Task<List<TextPlaceHolderTranslation>> GetAllTextPlaceHolderTranslationByIdLanguage(int idLanguage)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/messages/GetAllTextPlaceHolderTranslationByIdLanguage/" + idLanguage))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<List<TextPlaceHolderTranslation>>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }
        /// <summary>
        /// Uses the same reversed layout as the translated placeholder lookup: idTextPlaceHolder 4
        /// with idLanguage 2 requests /api/messages/2/GetTextPlaceHolderTranslationById/4.
        /// </summary>
        public async Task<TextPlaceHolderTranslation> GetTextPlaceHolderTranslationById(int idTextPlaceHolder, int idLanguage)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/messages/" + idLanguage + "/GetTextPlaceHolderTranslationById/" + idTextPlaceHolder))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<TextPlaceHolderTranslation>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }
        /// <summary>
        /// Posts a new placeholder translation and returns the object decoded from the response.
        /// </summary>
        public async Task<TextPlaceHolderTranslation> InsertTextPlaceHolderTranslation(TextPlaceHolderTranslation TextPlaceHolderTranslation)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.PostAsync("/api/messages/InsertTextPlaceHolderTranslation", TextPlaceHolderTranslation, new System.Net.Http.Formatting.JsonMediaTypeFormatter()))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<TextPlaceHolderTranslation>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }
        /// <summary>
        /// Posts the changed placeholder translation to the update route and returns the decoded
        /// response.
        /// </summary>
        public async Task<TextPlaceHolderTranslation> UpdateTextPlaceHolderTranslation(TextPlaceHolderTranslation TextPlaceHolderTranslation)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.PostAsync("/api/messages/UpdateTextPlaceHolderTranslation", TextPlaceHolderTranslation, new System.Net.Http.Formatting.JsonMediaTypeFormatter()))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<TextPlaceHolderTranslation>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }
        /// <summary>
        /// Deletes a placeholder translation by carrying the whole object in the DELETE body.
        /// </summary>
        public async Task DeleteTextPlaceHolderTranslation(TextPlaceHolderTranslation TextPlaceHolderTranslation)
        {
            HttpRequestMessage httpRequestMessage = new HttpRequestMessage
            {
                Method = HttpMethod.Delete,
                RequestUri = new Uri(_apiCallManager.ApiClient.BaseAddress + "api/messages/DeleteTextPlaceHolderTranslation"),
                Content = new StringContent(JsonConvert.SerializeObject(TextPlaceHolderTranslation), Encoding.UTF8, "application/json")
            };

            using (HttpResponseMessage response = await _apiCallManager.ApiClient.SendAsync(httpRequestMessage))
            {
                if (!response.IsSuccessStatusCode)
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }
        #endregion
        #region DataOwner
        /// <summary>
        /// Fetches every data owner from a fixed route with no parameters.
        /// </summary>
        public async Task<List<DataOwner>> GetAllDataOwner()
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/messages/GetAllDataOwner"))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<List<DataOwner>>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }
        /// <summary>
        /// Fetches one data owner by string id, appended to the path as given.
        /// </summary>
        public async Task<DataOwner> GetDataOwnerById(string idDataOwner)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/messages/GetDataOwnerById/" + idDataOwner))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<DataOwner>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }
        /// <summary>
        /// Posts a new data owner and returns the instance decoded from the response.
        /// </summary>
        public async Task<DataOwner> InsertDataOwner(DataOwner DataOwner)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.PostAsync("/api/messages/InsertDataOwner", DataOwner, new System.Net.Http.Formatting.JsonMediaTypeFormatter()))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<DataOwner>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }
        /// <summary>
        /// Posts the changed data owner to the update route; the returned object comes from the
        /// response body.
        /// </summary>
        public async Task<DataOwner> UpdateDataOwner(DataOwner DataOwner)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.PostAsync("/api/messages/UpdateDataOwner", DataOwner, new System.Net.Http.Formatting.JsonMediaTypeFormatter()))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<DataOwner>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }
        /// <summary>
        /// Deletes a data owner by sending the full serialized object as the DELETE body.
        /// </summary>
        public async Task DeleteDataOwner(DataOwner DataOwner)
        {
            HttpRequestMessage httpRequestMessage = new HttpRequestMessage
            {
                Method = HttpMethod.Delete,
                RequestUri = new Uri(_apiCallManager.ApiClient.BaseAddress + "api/messages/DeleteDataOwner"),
                Content = new StringContent(JsonConvert.SerializeObject(DataOwner), Encoding.UTF8, "application/json")
            };

            // As with every delete here, only a non-2xx status is acted on, and its body text
            // becomes the exception message.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.SendAsync(httpRequestMessage))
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

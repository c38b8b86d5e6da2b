/*
 * Calls the anamnese routes under "/api/Anamnese", which cover two record kinds: questions, listed
 * per clinic, and answers, listed per person. Each kind gets the same calls: a list, a get by id,
 * insert and update by POST with a JSON body, and a delete by an explicit DELETE request carrying
 * the record. Questions also get a CanDelete check. All calls go through the call manager's shared
 * HttpClient, keep no state of their own, and throw an Exception whose message is the response
 * body when the status is not a success.
 */
using PelleZo.ApiRequest;
using PelleZo.ApiResponse;
using System.Net.Http.Formatting;
using System.Net.Http.Json;

namespace SELRELIA.Library.Api
{
    public class AnamneseEndpoint
    {
        /// <summary>
        /// Source of the HttpClient for every call; nothing else is stored.
        /// </summary>
        private IApiCallManager _apiCallManager;

        public AnamneseEndpoint(IApiCallManager apiCallManager)
        {
            _apiCallManager = apiCallManager;
        }

        /// <summary>
        /// Returns the clinic's questions. The id is appended as-is, so a value containing "/"
        /// would split into extra path segments.
        /// </summary>
        public async Task<List<AnamneseQuestion>?> GetAllByIdClinic(string idClinic)
        {

        using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/Anamnese/GetAllByIdClinic/" + idClinic))
        {
          if (response.IsSuccessStatusCode)
          {
                  return await response.Content.ReadAsAsync<List<AnamneseQuestion>>();
          }
          else
          {
            throw new Exception(await response.Content.ReadAsStringAsync());
          }
        }
        }

        /// <summary>
        /// Only asks the server for a boolean and deletes nothing. DeleteAnamneseQuestion does not
        /// call it, so the caller decides whether to check first.
        /// </summary>
        public async Task<bool> CanDeleteAnamneseQuestion(string idAnamneseQuestion)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/Anamnese/CanDelete/" + idAnamneseQuestion))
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

        public async Task<AnamneseQuestion?> GetAnamneseQuestionById(string idAnamneseQuestion)
        {

            // The question id string becomes the last path segment unchanged.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/Anamnese/GetAnamneseQuestionById/" + idAnamneseQuestion))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<AnamneseQuestion>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        /// <summary>
        /// The parameter has the same name as its type, so inside this method AnamneseQuestion
        /// refers to the argument. The value returned is the server's deserialized reply, not the
        /// object passed in.
        /// </summary>
        public async Task<AnamneseQuestion?> InsertAnamneseQuestion(AnamneseQuestion AnamneseQuestion)
        {

            using (HttpResponseMessage response = await _apiCallManager.ApiClient.PostAsync("/api/Anamnese/InsertAnamneseQuestion", AnamneseQuestion, new JsonMediaTypeFormatter()))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<AnamneseQuestion>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        /// <summary>
        /// Update is a POST to its own action; success and failure are handled as in
        /// InsertAnamneseQuestion.
        /// </summary>
        public async Task<AnamneseQuestion?> UpdateAnamneseQuestion(AnamneseQuestion AnamneseQuestion)
        {

            using (HttpResponseMessage response = await _apiCallManager.ApiClient.PostAsync("/api/Anamnese/UpdateAnamneseQuestion", AnamneseQuestion, new JsonMediaTypeFormatter()))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<AnamneseQuestion>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        public async Task DeleteAnamneseQuestion(AnamneseQuestion AnamneseQuestion)
        {
            // DeleteAsync cannot carry a body, so the question is serialized with Newtonsoft into
            // a hand-built DELETE message. The path is joined to BaseAddress text without a
            // leading slash, so the base must end in "/".
            var httpRequestMessage = new HttpRequestMessage
            {
                Method = HttpMethod.Delete,
                RequestUri = new Uri(_apiCallManager.ApiClient.BaseAddress?.ToString() + "api/Anamnese/DeleteAnamneseQuestion"),
                Content = new StringContent(Newtonsoft.Json.JsonConvert.SerializeObject(AnamneseQuestion), System.Text.Encoding.UTF8, "application/json")
            };

            using (HttpResponseMessage response = await _apiCallManager.ApiClient.SendAsync(httpRequestMessage))
            {
                if (!response.IsSuccessStatusCode)
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        /// <summary>
        /// Answers are listed per person, separately from the per-clinic question list. The person
        /// id goes into the path unescaped.
        /// </summary>
        public async Task<List<AnamneseAnswer>?> GetAllByIdPerson(string idPerson)
        {

            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/Anamnese/GetAllByIdPerson/" + idPerson))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<List<AnamneseAnswer>>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        public async Task<AnamneseAnswer?> GetAnamneseAnswerById(string idAnamneseAnswer)
        {

            // The answer id is appended directly, so "a1" requests
            // "/api/Anamnese/GetAnamneseAnswerById/a1".
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/Anamnese/GetAnamneseAnswerById/" + idAnamneseAnswer))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<AnamneseAnswer>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        public async Task<AnamneseAnswer?> InsertAnamneseAnswer(AnamneseAnswer AnamneseAnswer)
        {

            // Posts the answer serialized by a new JsonMediaTypeFormatter and returns the server's
            // copy from the reply body.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.PostAsync("/api/Anamnese/InsertAnamneseAnswer", AnamneseAnswer, new JsonMediaTypeFormatter()))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<AnamneseAnswer>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        public async Task<AnamneseAnswer?> UpdateAnamneseAnswer(AnamneseAnswer AnamneseAnswer)
        {

            // Also a POST, to the UpdateAnamneseAnswer action; a non-success status throws with
            // the body text.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.PostAsync("/api/Anamnese/UpdateAnamneseAnswer", AnamneseAnswer, new JsonMediaTypeFormatter()))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<AnamneseAnswer>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        public async Task DeleteAnamneseAnswer(AnamneseAnswer AnamneseAnswer)
        {
            // Same hand-built DELETE as for questions: the answer goes as a UTF-8 JSON body, and
            // BaseAddress needs a trailing "/" for the joined URI to be correct.
            var httpRequestMessage = new HttpRequestMessage
            {
                Method = HttpMethod.Delete,
                RequestUri = new Uri(_apiCallManager.ApiClient.BaseAddress?.ToString() + "api/Anamnese/DeleteAnamneseAnswer"),
                Content = new StringContent(Newtonsoft.Json.JsonConvert.SerializeObject(AnamneseAnswer), System.Text.Encoding.UTF8, "application/json")
            };

            // Any 2xx status ends the method without reading the body; any other status throws
            // with the body text.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.SendAsync(httpRequestMessage))
            {
                if (!response.IsSuccessStatusCode)
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }
    }
}

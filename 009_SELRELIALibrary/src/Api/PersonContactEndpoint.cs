/*
 * Client for the person-contact routes of the web API, with every request sent through the
 * HttpClient of the injected IApiCallManager. Each method awaits the response, deserializes a
 * success body into the expected type where one is expected, and otherwise throws an Exception
 * whose message is the raw response body. Contacts can be removed in three ways: all of a person's
 * contacts by person id, one contact by id in the path, or one contact sent as a JSON body in a
 * hand-built DELETE request. Contact types are also read, translated for a language id.
 */
using PelleZo.ApiResponse;
using Newtonsoft.Json;
using System.Net.Http.Formatting;

namespace SELRELIA.Library.Api
{
    public class PersonContactEndpoint
    {
        /// <summary>
        /// Assigned once in the constructor. Its ApiClient must already have a base address before
        /// any call.
        /// </summary>
        private IApiCallManager _apiCallManager;

        public PersonContactEndpoint(IApiCallManager apiCallManager)
        {
            _apiCallManager = apiCallManager;
        }

        /// <summary>
        /// Uses the same ByPerson route as GetPersonContactByIdPerson and is told apart only by the
        /// DELETE verb. The success body must be a JSON boolean, which is returned as-is.
        /// </summary>
        public async Task<bool> DeleteAllByPersonId(string idPerson)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.DeleteAsync("/api/personContacts/ByPerson/" + idPerson))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<bool>();
                }
                else
                {
                    // The error message is just the response body text. The status code is not
                    // kept.
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        public async Task<List<PersonContact>> GetPersonContactByIdPerson(string idPerson)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/personContacts/ByPerson/" + idPerson))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<List<PersonContact>>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        public async Task<List<PersonContact>> GetPersonContactByIdContactType(int idContactType)
        {
            // The int becomes text through ToString. For example, 3 requests
            // /api/personContacts/ByType/3.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/personContacts/ByType/" + idContactType.ToString()))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<List<PersonContact>>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        /// <summary>
        /// Returns contact types, not person contacts, with the language id turned into text the
        /// same way.
        /// </summary>
        public async Task<List<ContactType>> GetContactTypesTranslated(int idLanguage)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/personContacts/Translated/" + idLanguage.ToString()))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<List<ContactType>>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        public async Task<PersonContact> GetPersonContactById(string idPersonContact)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/personContacts/" + idPersonContact))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<PersonContact>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        /// <summary>
        /// Inserts POST and updates PUT to the same /api/personContacts route. The returned contact
        /// is a fresh object, and the argument is left unchanged.
        /// </summary>
        public async Task<PersonContact> InsertPersonContact(PersonContact personContact)
        {
            using (HttpResponseMessage response =
                await _apiCallManager.ApiClient.PostAsync("/api/personContacts", personContact, new JsonMediaTypeFormatter()))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<PersonContact>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        public async Task<PersonContact> UpdatePersonContact(PersonContact personContact)
        {
            using (HttpResponseMessage response =
                await _apiCallManager.ApiClient.PutAsync("/api/personContacts", personContact, new JsonMediaTypeFormatter()))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<PersonContact>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        /// <summary>
        /// Built by hand because DeleteAsync carries no body. The path is appended as text to
        /// BaseAddress, which must end with '/', while the other methods resolve '/api/...' from
        /// the host root.
        /// </summary>
        public async Task DeletePersonContact(PersonContact personContact)
        {
            var request = new HttpRequestMessage
            {
                Method = HttpMethod.Delete,
                RequestUri = new Uri(_apiCallManager.ApiClient.BaseAddress + "api/personContacts"),
                Content = new StringContent(JsonConvert.SerializeObject(personContact), System.Text.Encoding.UTF8, "application/json"),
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
        /// Deletes by the id in the path and, unlike DeleteAllByPersonId, reads no body on success.
        /// </summary>
        public async Task DeletePersonContactById(string idPersonContact)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.DeleteAsync("/api/personContacts/" + idPersonContact))
            {
                if (!response.IsSuccessStatusCode)
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }
    }
}

/*
 * Wraps the person routes of a remote HTTP service as async methods, each sending one request.
 * Most methods hand a route, and for writes the Person body, to the injected IApiCallManager's
 * generic get, post, put and delete helpers. They return whatever that manager deserializes, so
 * error handling for those calls lies with the manager. PotentialRecalls and GetPagedPeople use
 * its ApiClient directly instead: they read the JSON body on success and otherwise throw an
 * Exception carrying the response text. Route values are placed into the path as given, and only
 * the paged search text is escaped.
 */
using PelleZo.ApiRequest;
using PelleZo.ApiResponse;
using ProfileImage = PelleZo.ApiRequest.ProfileImage;
using System.Net.Http.Formatting;

namespace SELRELIA.Library.Api
{
    public class PersonEndpoint
    {
        /// <summary>
        /// Set once in the constructor and used by every method; the instance holds no other state.
        /// </summary>
        private IApiCallManager _apiCallManager;

        public PersonEndpoint(IApiCallManager apiCallManager)
        {
            _apiCallManager = apiCallManager;
        }

        public async Task<List<Person>> GetAll(string idClinic)
        {
            return await _apiCallManager.GetItemAsync<List<Person>>($"/api/persons/ByClinic/{idClinic}");
        }
        public async Task<int> GetNextPersonNo(string idCompany)
        {
            return await _apiCallManager.GetItemAsync<int>($"/api/persons/{idCompany}/nextPersonNo");
        }        

        public async Task<List<Person>> GetAllWithPrepayment(string IdClinic)
        {
            return await _apiCallManager.GetItemAsync<List<Person>>($"/api/persons/WithPrepaymentByClinic/{IdClinic}");            
        }

        /// <summary>
        /// The language id is sent as its decimal text, so 3 becomes
        /// /api/persons/StatusesTranslated/3.
        /// </summary>
        public async Task<List<PatientStatus>> GetAllStatusTranslated(int idLanguage)
        {
            return await _apiCallManager.GetItemAsync<List<PatientStatus>>($"/api/persons/StatusesTranslated/{idLanguage.ToString()}");
        }

        public async Task<Person> GetPersonById(string idPerson)
        {
            return await _apiCallManager.GetItemAsync<Person>($"/api/persons/{idPerson}");
        }

        public async Task<Person> GetByIdRecalculatedAmounts(string idPerson)
        {
            return await _apiCallManager.GetItemAsync<Person>($"/api/persons/Recalculated/{idPerson}");
        }        

        /// <summary>
        /// Extends the recalculated route of GetByIdRecalculatedAmounts with a withoutInvoiceId
        /// segment carrying the invoice id.
        /// </summary>
        public async Task<Person> GetByWithAmountsWithoutCurrentInvoice(string idPerson, string idInvoice)
        {
            return await _apiCallManager.GetItemAsync<Person>($"/api/persons/Recalculated/{idPerson}/withoutInvoiceId/{idInvoice}");
        }

        /// <summary>
        /// Reads both IdPerson and IdCompany from the argument, so a null person throws
        /// NullReferenceException before any request is sent.
        /// </summary>
        public async Task<byte[]> GetProfileImage(Person person)
        {
            return await _apiCallManager.GetItemAsync<byte[]>($"/api/persons/GetProfileImage/{person.IdPerson}/Company/{person.IdCompany}");            
        }

        public async Task<Person> InsertPerson(Person person)
        {
            return await _apiCallManager.PostItemAsync<Person> ($"/api/persons", person);
        }

        public async Task<Person> UpdateRecallSettings(Person person)
        {
            return await _apiCallManager.PutItemAsync<Person>($"/api/persons/UpdateRecallSettings", person);
        }

        public async Task<Person> UpdatePerson(Person person)
        {
            return await _apiCallManager.PutItemAsync<Person>($"/api/persons", person);            
        }

        /// <summary>
        /// Hands the whole Person to the manager rather than an id; DeletePersonById is the variant
        /// that uses only the route.
        /// </summary>
        public async Task DeletePerson(Person person)
        {
            await _apiCallManager.DeleteAsync("api/persons", person);
        }

        public async Task DeletePersonById(string idPerson)
        {
            await _apiCallManager.DeleteByIdAsync($"/api/persons/{idPerson}");
            
        }
        public async Task UploadProfileImage(string idPerson, string idCompany, byte[] image, string imageExtension)
        {
            // The bytes are Base64-encoded so the image can travel as a string inside the JSON
            // body; 3 bytes become 4 characters, and a null array throws ArgumentNullException
            // before any request. Only IdPerson is filled here, while the practitioner upload
            // fills IdEmployee on the same type.
            ProfileImage imageToUpload = new ProfileImage
            {
                IdPerson = idPerson,
                idCompany = idCompany,
                ImageBase64 = Convert.ToBase64String(image),
                Extension = imageExtension
            };
            await _apiCallManager.PostItemAsync<ProfileImage>($"/api/persons/UploadImage", imageToUpload);                                  
        }
        public async Task<List<Person>> PotentialRecalls (RecallRequest request)
        {
            // Posts the request as JSON through the raw client, bypassing the manager's helpers;
            // the response is disposed when the using block ends, after its body has been read.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.PostAsync($"/api/persons/PotentialRecalls", request, new JsonMediaTypeFormatter()))
            {
                if (response.IsSuccessStatusCode)
                {
                    List<Person> recalls = await response.Content.ReadAsAsync<List<Person>>();
                    return recalls;
                }
                else
                {
                    // A non-success status surfaces as a plain Exception whose message is the
                    // server's response body.
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }
        public async Task<bool> CanDelete(string idPerson)
        {
            return await _apiCallManager.GetItemAsync<bool>($"/api/persons/CanDelete/{idPerson}");
        }
        public async Task<List<Gender>> GetAllGenderTranslated(int idLanguage)
        {
            return await _apiCallManager.GetItemAsync<List<Gender>>($"/api/persons/GendersTranslated/{idLanguage.ToString()}");
        }
        public async Task<List<CreditCheckStatus>> GetAllCreditCheckStatuses()
        {
            return await _apiCallManager.GetItemAsync<List<CreditCheckStatus>>($"/api/persons/creditcheckstatuses");
        }

        /// <summary>
        /// Search is escaped for the query string, so characters like &amp; or # in the search
        /// text reach the service as typed.
        /// </summary>
        public async Task<PagedResponse<Person>> GetPagedPeople(string idCompany,int pageSize, string search = "", int page = 1)
        {
            // A null search is treated as empty, so the query always carries Search=. For example,
            // search "a b" with page 2 and size 20 gives
            // ?Search=a%20b&Page=2&PageSize=20&IdCompany= followed by idCompany as given.
            var url = $"/api/persons?Search={Uri.EscapeDataString(search ?? "")}&Page={page}&PageSize={pageSize}&IdCompany={idCompany}";
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync(url))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<PagedResponse<Person>>();
                }
                else
                {
                    var error = await response.Content.ReadAsStringAsync();

                    // Unlike PotentialRecalls, the message puts the HTTP reason phrase before the
                    // body text.
                    throw new Exception("Error fetching paged data: " + response.ReasonPhrase + ", Details: " + error);
                }
            }
        }
    }
}

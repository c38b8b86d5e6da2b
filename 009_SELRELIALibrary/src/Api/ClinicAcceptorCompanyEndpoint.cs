/*
 * Calls the clinic acceptor-company API through the call manager's client: reading a clinic's
 * records in full or only the active ones, fetching, inserting, updating and deleting single
 * records, plus helpers for copying defaults, a deletability check and translated type lists. Each
 * call appends its ids to a route, awaits the reply and turns a non-success status into an
 * Exception carrying the body text. The CanDelete check and the delete are separate requests, so
 * nothing here ties one to the other.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using PelleZo.ApiRequest;
using PelleZo.ApiResponse;
using Newtonsoft.Json;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Text;

namespace SELRELIA.Library.Api
{

    /// <summary>
    /// Holds only the manager; all configuration of the requests comes from the client it exposes.
    /// </summary>
    public class ClinicAcceptorCompanyEndpoint
    {
        /// <summary>
        /// Read on every call; the endpoint never replaces it after construction.
        /// </summary>
        private IApiCallManager _apiCallManager;
        /// <summary>
        /// No null check; a null manager surfaces as a NullReferenceException on the first call.
        /// </summary>
        public ClinicAcceptorCompanyEndpoint(IApiCallManager apiCallManager)
        {
            _apiCallManager = apiCallManager;
        }

        /// <summary>
        /// A GET that makes the server act and returns nothing to the caller; calling it twice
        /// sends two separate requests.
        /// </summary>
        public async Task CopyDefault(string idClinic)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/ClinicAcceptorCompany/CopyDefault/" + idClinic))
            {
                if (!response.IsSuccessStatusCode)
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }
        /// <summary>
        /// Reads a JSON boolean from the reply; the delete method does not call this itself, so
        /// callers must ask first if they want the check.
        /// </summary>
        public async Task<bool> CanDelete(string idClinicAcceptorCompany)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/ClinicAcceptorCompany/CanDelete/" + idClinicAcceptorCompany))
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
        /// Clinic "C7" gives /api/ClinicAcceptorCompany/GetAllByIdClinic/C7; the id is appended
        /// unescaped.
        /// </summary>
        public async Task<List<ClinicAcceptorCompany>> GetAllByIdClinic(string idClinic)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/ClinicAcceptorCompany/GetAllByIdClinic/" + idClinic))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<List<ClinicAcceptorCompany>>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }
        /// <summary>
        /// Same route shape under a different action, so the filtering of active records happens on
        /// the server, not here.
        /// </summary>
        public async Task<List<ClinicAcceptorCompany>> GetActiveByIdClinic(string idClinic)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/ClinicAcceptorCompany/GetActiveByIdClinic/" + idClinic))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<List<ClinicAcceptorCompany>>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        /// <summary>
        /// A JSON null reply yields null, so callers must check before use.
        /// </summary>
        public async Task<ClinicAcceptorCompany> GetClinicAcceptorCompanyById(string idClinicAcceptorCompany)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/ClinicAcceptorCompany/GetClinicAcceptorCompanyById/" + idClinicAcceptorCompany))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<ClinicAcceptorCompany>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        /// <summary>
        /// Posts the object as JSON and returns the server's copy; the argument is never changed.
        /// </summary>
        public async Task<ClinicAcceptorCompany> InsertClinicAcceptorCompany(ClinicAcceptorCompany ClinicAcceptorCompany)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.PostAsync<ClinicAcceptorCompany>("/api/ClinicAcceptorCompany/Insert",ClinicAcceptorCompany, new JsonMediaTypeFormatter() ))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<ClinicAcceptorCompany>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        /// <summary>
        /// Update also uses POST, to /api/ClinicAcceptorCompany/Update, and returns the object read
        /// from the reply.
        /// </summary>
        public async Task<ClinicAcceptorCompany> UpdateClinicAcceptorCompany(ClinicAcceptorCompany ClinicAcceptorCompany)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.PostAsync<ClinicAcceptorCompany>("/api/ClinicAcceptorCompany/Update",ClinicAcceptorCompany, new JsonMediaTypeFormatter()))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<ClinicAcceptorCompany>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        /// <summary>
        /// The record is sent as a JSON body on a DELETE to the base address text plus
        /// "api/ClinicAcceptorCompany/Delete", so the base must end in a slash; a null base address
        /// makes the Uri constructor throw before sending.
        /// </summary>
        public async Task DeleteClinicAcceptorCompany(ClinicAcceptorCompany ClinicAcceptorCompany)
        {
            // Nelze použít metodu DeleteAsync, ta nemá tělo zprávy tak je nutné použít SendAsync, ale tato metoda ale zase neumá serializovat JsonContent, proto serializace je jako string a pomocí http metody Delete
            var request = new HttpRequestMessage
            {
                Method = HttpMethod.Delete,
                RequestUri = new Uri(_apiCallManager.ApiClient.BaseAddress?.ToString() + "api/ClinicAcceptorCompany/Delete"),
                Content = new StringContent(JsonConvert.SerializeObject(ClinicAcceptorCompany), Encoding.UTF8, "application/json")
            };
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.SendAsync(request))
            {
                // Success completes silently; failure throws with the server's body text as the
                // message.
                if (!response.IsSuccessStatusCode)
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        /// <summary>
        /// Language 1 gives /api/ClinicAcceptorCompany/GetAllTranslated/1, and the reply is read as
        /// a list of AcceptorCompanyType, not of clinic records.
        /// </summary>
        public async Task<List<AcceptorCompanyType>> GetAllAcceptorCompanyTypeTranslated(int idLanguage)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/ClinicAcceptorCompany/GetAllTranslated/" + idLanguage.ToString()))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<List<AcceptorCompanyType>>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }
    }
}

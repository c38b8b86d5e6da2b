/*
 * Wraps the clinic HTTP API under "/api/clinics" using the HttpClient exposed by an injected
 * IApiCallManager, which supplies the base address and any headers. Each method sends one request,
 * then either deserializes the success body into the requested type with ReadAsAsync or throws a
 * plain Exception whose message is the raw response body. Apart from the manager reference no
 * state is kept, so the calls are independent and need no particular order. The two entity deletes
 * build an HttpRequestMessage by hand, because HttpClient.DeleteAsync cannot carry a JSON body.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Text;
using System.Threading.Tasks;
using PelleZo.ApiResponse;
using Newtonsoft.Json;

namespace SELRELIA.Library.Api
{
    public class ClinicEndpoint
    {
        /// <summary>
        /// ApiClient is read from the manager on every call rather than cached here, so each
        /// request uses whatever client the manager returns at that moment.
        /// </summary>
        private IApiCallManager _apiCallManager;

        /// <summary>
        /// The argument is not checked, so a null manager only fails later, with a
        /// NullReferenceException on the first request.
        /// </summary>
        public ClinicEndpoint(IApiCallManager apiCallManager)
        {
            _apiCallManager = apiCallManager;
        }

        public async Task<string> TestConnectionToService()
        {
            // A path with a leading slash replaces any path part of the client's BaseAddress: with
            // a base ending in /app/ this resolves to /api/clinics/Test, not
            // /app/api/clinics/Test.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/clinics/Test"))
            {
                if (response.IsSuccessStatusCode)
                {
                    string result = await response.Content.ReadAsAsync<string>();
                    return result;
                }
                else
                {
                    // Only the body text survives into the exception; the status code is dropped,
                    // so callers can tell failures apart only by the message.
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        public async Task<UserResponse> GetUser()
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/clinics/identity"))
            {
                if (response.IsSuccessStatusCode)
                {
                    UserResponse result = await response.Content.ReadAsAsync<UserResponse>();
                    return result;
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        public async Task<List<Clinic>> GetAllClinics()
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/clinics/List"))
            {
                if (response.IsSuccessStatusCode)
                {
                    var result = await response.Content.ReadAsAsync<List<Clinic>>();
                    return result;
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        public async Task<List<Clinic>> GetClinicsByPractitonerId(string IdEmployee)
        {
            // IdEmployee goes into the path unescaped, so it must not contain characters such as
            // "/" or "?" or the request reaches a different route.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/clinics/" + IdEmployee + "/practitioners"))
            {
                if (response.IsSuccessStatusCode)
                {
                    var result = await response.Content.ReadAsAsync<List<Clinic>>();
                    return result;
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        public async Task<List<ClinicAppointmentType>> GetClinicAppTypesForPractitoner(string IdEmployee,string idClinic)
        {

            // The route puts the clinic before the practitioner, the reverse of the parameter
            // order, so swapping the arguments still builds a valid-looking URL for the wrong
            // pair.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync($"/api/clinics/{idClinic}/practitioners/{IdEmployee}/appointmenttypes"))
            {
                if (response.IsSuccessStatusCode)
                {
                    var result = await response.Content.ReadAsAsync<List<ClinicAppointmentType>>();
                    return result;
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        public async Task<List<ClinicAppointmentType>> GetClinicAppointmentTypeByIdClinic(string idClinic)
        {
            string url = "/api/clinics/" + idClinic + "/appointmenttypes";

            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync(url))
            {
                if (response.IsSuccessStatusCode)
                {
                    var result = await response.Content.ReadAsAsync<List<ClinicAppointmentType>>();
                    return result;
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        public async Task<List<Room>> RoomsByClinic(string idClinic)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/clinics/" + idClinic+"/rooms"))
            {
                if (response.IsSuccessStatusCode)
                {
                    var result = await response.Content.ReadAsAsync<List<Room>>();
                    return result;
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        public async Task<Clinic> GetClinicById(string idClinic)
        {
            // The id fills the same segment as the literal routes "Test", "List" and "identity",
            // so an idClinic equal to one of those words produces exactly their URL.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/clinics/" + idClinic))
            {
                if (response.IsSuccessStatusCode)
                {
                    Clinic result = await response.Content.ReadAsAsync<Clinic>();
                    return result;
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        public async Task<Clinic> InsertClinic(Clinic clinic)
        {
            // The clinic is serialized as the JSON body, and the clinic the server sends back is
            // returned, not the instance that was passed in.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.PostAsync("/api/clinics/", clinic, new JsonMediaTypeFormatter()))
            {
                if (response.IsSuccessStatusCode)
                {
                    Clinic result = await response.Content.ReadAsAsync<Clinic>();
                    return result;
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        public async Task<Clinic> UpdateClinic(Clinic clinic)
        {
            // The route carries no id, so the serialized body alone tells the server which clinic
            // to update.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.PutAsync($"/api/clinics/", clinic, new JsonMediaTypeFormatter()))
            {
                if (response.IsSuccessStatusCode)
                {
                    Clinic result = await response.Content.ReadAsAsync<Clinic>();
                    return result;
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        public async Task DeleteClinic(Clinic clinic)
        {
            // The URI is built by plain string concatenation, so BaseAddress must end in "/": a
            // base ending in /app gives /appapi/clinics/. If BaseAddress is null the string is
            // just the relative "api/clinics/", and new Uri then throws UriFormatException before
            // anything is sent.
            HttpRequestMessage req = new HttpRequestMessage
            {
                Method = HttpMethod.Delete,
                RequestUri = new Uri(_apiCallManager.ApiClient.BaseAddress?.ToString() + "api/clinics/"),
                Content = new StringContent(JsonConvert.SerializeObject(clinic), Encoding.UTF8, "application/json")
            };
            // On success nothing is read from the response; only failures look at the body.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.SendAsync(req))
            {
                if (!response.IsSuccessStatusCode)
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        public async Task DeleteClinicById(string idClinic)
        {
            // Unlike DeleteClinic, this sends no body, and the clinic is named only by the id in
            // the path.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.DeleteAsync("/api/clinics/" + idClinic + ""))
            {
                if (!response.IsSuccessStatusCode)
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        // Clinic_ArticleCatalog

        public async Task<List<Clinic_ArticleCatalog>> GetClinicArticleCatalogByClinicId(string idClinic)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/clinics/" + idClinic+ "/ArticleCatalogs"))
            {
                if (response.IsSuccessStatusCode)
                {
                    List<Clinic_ArticleCatalog> result = await response.Content.ReadAsAsync<List<Clinic_ArticleCatalog>>();
                    return result;
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        public async Task<List<Clinic_ArticleCatalog>> GetActiveClinicArticleCatalogByClinicId(string idClinic)
        {
            // Every failure inside, including the exception thrown for a non-success status, is
            // caught here and rethrown.
            try
            {
                using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/clinics/" + idClinic + "/ActiveArticleCatalogs"))
                {
                    if (response.IsSuccessStatusCode)
                    {
                        List<Clinic_ArticleCatalog> result = await response.Content.ReadAsAsync<List<Clinic_ArticleCatalog>>();
                        return result;
                    }
                    else
                    {
                        throw new Exception(await response.Content.ReadAsStringAsync());
                    }
                }
            }
            catch (Exception ex)
            {

                // ex.ToString() puts the original type, message and stack trace into the new
                // message, but the original exception type and InnerException are lost, so callers
                // cannot catch, for example, HttpRequestException specifically.
                throw new Exception(ex.ToString());
            }
        }

        public async Task AddAllActiveArticleCatalogsToClinic(string idClinic)
        {
            // The server action is triggered by a GET, and any success body is ignored.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/clinics/" + "AddAllActiveArticleCatalogsToClinic/" + idClinic + ""))
            {
                if (!response.IsSuccessStatusCode)
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        public async Task<Clinic_ArticleCatalog> GetClinicArticleCatalogById(string idClinic, string idArticleCatalog)
        {
            // idArticleCatalog comes before the action segment and idClinic after it, the reverse
            // of the parameter order.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/clinics/" + idArticleCatalog + "/GetClinicArticleCatalogById/" + idClinic))
            {
                if (response.IsSuccessStatusCode)
                {
                    Clinic_ArticleCatalog result = await response.Content.ReadAsAsync<Clinic_ArticleCatalog>();
                    return result;
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        public async Task<Clinic_ArticleCatalog> InsertClinicArticleCatalog(Clinic_ArticleCatalog Clinic_ArticleCatalog)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.PostAsync("/api/clinics/" + "InsertClinicArticleCatalog", Clinic_ArticleCatalog, new JsonMediaTypeFormatter()))
            {
                if (response.IsSuccessStatusCode)
                {
                    Clinic_ArticleCatalog result = await response.Content.ReadAsAsync<Clinic_ArticleCatalog>();
                    return result;
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        public async Task<Clinic_ArticleCatalog> UpdateClinicArticleCatalog(Clinic_ArticleCatalog Clinic_ArticleCatalog)
        {
            // Updates here go through POST to a named action, unlike UpdateClinic, which uses PUT
            // on the bare route.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.PostAsync("/api/clinics/" + "UpdateClinicArticleCatalog", Clinic_ArticleCatalog, new JsonMediaTypeFormatter()))
            {
                if (response.IsSuccessStatusCode)
                {
                    Clinic_ArticleCatalog result = await response.Content.ReadAsAsync<Clinic_ArticleCatalog>();
                    return result;
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        public async Task DeleteClinicArticleCatalog(Clinic_ArticleCatalog Clinic_ArticleCatalog)
        {
            // Same hand-built DELETE as DeleteClinic, with the same requirement that BaseAddress
            // end in "/", but with the action name in the path.
            HttpRequestMessage req = new HttpRequestMessage
            {
                Method = HttpMethod.Delete,
                RequestUri = new Uri(_apiCallManager.ApiClient.BaseAddress?.ToString() + "api/clinics/DeleteClinicArticleCatalog"),
                Content = new StringContent(JsonConvert.SerializeObject(Clinic_ArticleCatalog), Encoding.UTF8, "application/json")
            };
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.SendAsync(req))
            {
                if (!response.IsSuccessStatusCode)
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        // Documentlogo
        public async Task<byte[]> GetClinicLogo(string idClinic, int idDocumentCategory)
        {
            // idDocumentCategory is formatted into the path as a plain integer.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync($"/api/clinics/GetClinicLogo1/{idClinic}/Category/{idDocumentCategory}"))
            {
                if (response.IsSuccessStatusCode)
                {
                    // With the JSON formatter, a byte array is read from a base64 string in the
                    // body, so the server has to send the logo in that form and not as raw binary.
                    byte[] result = await response.Content.ReadAsAsync<byte[]>();
                    return result;
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }
    }
}

/*
 * Calls the practitioner routes of the service, with practitioners represented as Employee, and
 * sends every request through the injected manager's ApiClient. Each method awaits one response
 * and deserializes its JSON on success. Otherwise it throws an Exception whose message is the
 * response body, so server errors reach callers as exceptions rather than as empty results.
 * Lookups go by employee, clinic or company id in the route, while the active-on-date query sends
 * its values in a POSTed JSON body. Uploads send the image as Base64 text, and deletes go either
 * by whole entity in a DELETE body or by id in the route.
 */
using PelleZo.ApiRequest;
using PelleZo.ApiResponse;
using ProfileImage = PelleZo.ApiRequest.ProfileImage;
using Newtonsoft.Json;
using System.Text;

namespace SELRELIA.Library.Api
{
    public class PractitionerEndpoint
    {
        /// <summary>
        /// Only its ApiClient is used; it is set once in the constructor and shared by every call.
        /// </summary>
        private IApiCallManager _apiCallManager;

        public PractitionerEndpoint(IApiCallManager apiCallManager)
        {
            _apiCallManager = apiCallManager;
        }

        public async Task<bool> CheckSecurityCode(string IdEmployee, int Code)
        {
            // The code is sent as its decimal text in the route, so employee E with code 1234
            // gives /api/practitioners/E/CheckSecurityCode/1234. The comparison happens on the
            // server.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync($"/api/practitioners/{IdEmployee}/CheckSecurityCode/{Code.ToString()}"))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<bool>();                    
                }
                else
                {
                    // A failed status throws instead of returning false, so a false result comes
                    // only from the server's own answer.
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        public async Task<Employee> GetPractitionerById(string IdEmployee)
        {
            // Any non-success status throws here; there is no null result as in the
            // appointment-type lookup by id.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync($"/api/practitioners/{IdEmployee}"))
            {
                if (response.IsSuccessStatusCode)
                {
                    Employee practitioner = await response.Content.ReadAsAsync<Employee>();
                    return practitioner;
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        public async Task<List<Employee>> GetAllPractitionersFromClinic(string idClinic)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync($"/api/practitioners/ByClinic/{idClinic}"))
            {
                if (response.IsSuccessStatusCode)
                {
                    List<Employee> employees = await response.Content.ReadAsAsync<List<Employee>>();
                    return employees;
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        public async Task<List<Employee>> GetAllPractitionersFromCompany(string idCompany)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync($"/api/practitioners/ByCompany/{idCompany}"))
            {
                if (response.IsSuccessStatusCode)
                {
                    List<Employee> employees = await response.Content.ReadAsAsync<List<Employee>>();
                    return employees;
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        public async Task<List<Employee>> GetActivePractitionersOnlyForClinic(string idClinic)
        {
            // Same request shape as GetAllActiveEmployeesForClinic; the two differ only in route,
            // GetActiveForClinic against active/employees.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync($"/api/practitioners/GetActiveForClinic/{idClinic}"))
            {
                if (response.IsSuccessStatusCode)
                {
                    List<Employee> employees = await response.Content.ReadAsAsync<List<Employee>>();
                    return employees;
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        public async Task<List<Employee>> GetAllActiveEmployeesForClinic(string idClinic)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync($"/api/practitioners/active/employees/{idClinic}"))
            {
                if (response.IsSuccessStatusCode)
                {
                    List<Employee> employees = await response.Content.ReadAsAsync<List<Employee>>();
                    return employees;
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }
       

        public async Task<List<Employee>> GetActiveOnDateByClinicId(string idClinic, DateTime date)
        {
            // The date and the clinic go in a JSON body rather than the route, so the DateTime
            // needs no path encoding. PostAsJsonAsync serializes the request with the JSON
            // formatter.
            PractitionerRequest request = new PractitionerRequest
            {
                ActiveOnDate = date,
                IdClinic = idClinic
            };
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.PostAsJsonAsync("/api/practitioners/GetActiveOnDateByClinicId", request))
            {
                if (response.IsSuccessStatusCode)
                {
                    List<Employee> employeesForClinic = await response.Content.ReadAsAsync<List<Employee>>();
                    return employeesForClinic;
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        public async Task<Employee> InsertPractitioner(Employee practitioner)
        {
            // Posted with an explicit JsonMediaTypeFormatter; the result is the Employee the
            // server sends back, not the argument.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.PostAsync("/api/practitioners", practitioner, new System.Net.Http.Formatting.JsonMediaTypeFormatter()))
            {
                if (response.IsSuccessStatusCode)
                {
                    Employee responseResult = await response.Content.ReadAsAsync<Employee>();
                    return responseResult;
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        public async Task<Employee> UpdatePractitioner(Employee practitioner)
        {
            // Same pattern as InsertPractitioner but with PUT to the same collection route.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.PutAsync("/api/practitioners", practitioner, new System.Net.Http.Formatting.JsonMediaTypeFormatter()))
            {
                if (response.IsSuccessStatusCode)
                {
                    Employee responseResult = await response.Content.ReadAsAsync<Employee>();
                    return responseResult;
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        public async Task UploadProfileImage(string IdEmployee,string idCompany, byte[] image, string imageExtension)
        {
            // Base64 turns the bytes into text for the JSON body; 6 bytes become 8 characters, and
            // a null array throws ArgumentNullException before any request.
            var img=Convert.ToBase64String(image);
            
            // Fills IdEmployee, whereas the person upload fills IdPerson on the same ProfileImage
            // type.
            var newImage = new ProfileImage
            {                
                IdEmployee= IdEmployee,
                idCompany= idCompany,
                ImageBase64= img,
                Extension= imageExtension
            };

            using (HttpResponseMessage response = await _apiCallManager.ApiClient.PostAsJsonAsync("/api/practitioners/UploadImage", newImage))
            {
                // Success is decided by the status code alone, and the method then returns with no
                // result.
                if (response.IsSuccessStatusCode)
                {
                    Appointment responseDeleteMessage = await response.Content.ReadAsAsync<Appointment>();
                    return;
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        public async Task DeletePractitioner(Employee practitioner)
        {
            // As in the other deletes by entity, the base address text must end with a slash
            // because the path is appended without one. The whole Employee is serialized with
            // Json.NET into the UTF-8 JSON body.
            HttpRequestMessage httpRequestMessage = new HttpRequestMessage
            {
                Method = HttpMethod.Delete,
                RequestUri = new Uri(_apiCallManager.ApiClient.BaseAddress + "api/practitioners"),
                Content = new StringContent(JsonConvert.SerializeObject(practitioner), Encoding.UTF8, "application/json")
            };

            using (HttpResponseMessage response = await _apiCallManager.ApiClient.SendAsync(httpRequestMessage))
            {
                if (!response.IsSuccessStatusCode)
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        public async Task DeletePractitionerById(string IdEmployee)
        {
            // The variant of DeletePractitioner that uses only the route: just the id travels,
            // with no body.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.DeleteAsync($"/api/practitioners/{IdEmployee}"))
            {
                if (!response.IsSuccessStatusCode)
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }
        public async Task<byte[]> GetProfileImage(Employee practitioner)
        {
            // Needs both IdEmployee and IdCompany from the argument, so a null practitioner throws
            // NullReferenceException before any request. On success the body is deserialized
            // straight into a byte array.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync($"/api/practitioners/GetProfileImage/{practitioner.IdEmployee}/Company/{practitioner.IdCompany}"))
            {
                if (response.IsSuccessStatusCode)
                {
                    byte[] image = await response.Content.ReadAsAsync<byte[]>();
                    return image;
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        public async Task DeleteProfileImage(Employee practitioner)
        {
            // Uses the same employee and company route shape as GetProfileImage, sent as a DELETE;
            // success returns without reading a body.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.DeleteAsync($"/api/practitioners/DeleteProfileImage/{practitioner.IdEmployee}/Company/{practitioner.IdCompany}"))
            {
                if (!response.IsSuccessStatusCode)
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }
    }
}

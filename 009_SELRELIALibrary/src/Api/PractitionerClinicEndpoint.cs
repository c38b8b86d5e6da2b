/*
 * Calls the routes of the service that link practitioners to clinics, with each link read or
 * written as an Employee_Clinic. Every request goes through the injected manager's ApiClient. Each
 * method sends one request and throws an Exception holding the response body when the status is
 * not a success. Otherwise reads and writes deserialize the returned JSON. A link can be deleted
 * either by sending the whole entity in a DELETE body or by giving its clinic and employee ids in
 * the route.
 */
using PelleZo.ApiRequest;
using PelleZo.ApiResponse;
using System.Net.Http.Formatting;
using System.Text;

namespace SELRELIA.Library.Api
{
    public class PractitionerClinicEndpoint
    {
        /// <summary>
        /// Only its ApiClient is used here; it is set once in the constructor and never replaced.
        /// </summary>
        private IApiCallManager _apiCallManager;

        public PractitionerClinicEndpoint(IApiCallManager apiCallManager)
        {
            _apiCallManager = apiCallManager;
        }

        public async Task<List<Employee_Clinic>> GetContractForClinic(string idClinic)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync($"/api/practitionerClinics/ByClinic/{idClinic}"))
            {
                if (response.IsSuccessStatusCode)
                {
                    List<Employee_Clinic> practitionerClinic = await response.Content.ReadAsAsync<List<Employee_Clinic>>();
                    return practitionerClinic;
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }
        public async Task<List<Employee_Clinic>> GetForClinicNested(string idClinic)
        {
            // Same shape as GetContractForClinic; only the ByClinicNested route segment differs.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync($"/api/practitionerClinics/ByClinicNested/{idClinic}"))
            {
                if (response.IsSuccessStatusCode)
                {
                    List<Employee_Clinic> practitionerClinic = await response.Content.ReadAsAsync<List<Employee_Clinic>>();
                    return practitionerClinic;
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        public async Task<List<Employee_Clinic>> GetContractForPractitioner(string IdEmployee)
        {
            // The employee id alone forms the path and a list comes back. GetPractitinerClinicById
            // adds a clinic segment and returns one link.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync($"/api/practitionerClinics/{IdEmployee}"))
            {
                if (response.IsSuccessStatusCode)
                {
                    List<Employee_Clinic> practitionerClinic = await response.Content.ReadAsAsync<List<Employee_Clinic>>();
                    return practitionerClinic;
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        public async Task<Employee_Clinic> GetPractitinerClinicById(string IdEmployee, string idClinic)
        {
            // The route puts the clinic id first and the employee id second, the reverse of the
            // parameter order; employee E and clinic C give /api/practitionerClinics/C/E.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync($"/api/practitionerClinics/{idClinic}/{IdEmployee}"))
            {
                if (response.IsSuccessStatusCode)
                {
                    Employee_Clinic practitionerClinic = await response.Content.ReadAsAsync<Employee_Clinic>();
                    return practitionerClinic;
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        public async Task<Employee_Clinic> InsertPractitionerClinic(Employee_Clinic practitionerClinic)
        {
            // Returns the link as the server sends it back, not the argument that was posted.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.PostAsync($"/api/practitionerClinics", practitionerClinic, new JsonMediaTypeFormatter()))
            {
                if (response.IsSuccessStatusCode)
                {
                    Employee_Clinic responseResult = await response.Content.ReadAsAsync<Employee_Clinic>();
                    return responseResult;
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        public async Task<Employee_Clinic> UpdatePractitionerClinic(Employee_Clinic practitionerClinic)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.PutAsync("/api/practitionerClinics", practitionerClinic, new JsonMediaTypeFormatter()))
            {
                if (response.IsSuccessStatusCode)
                {
                    Employee_Clinic responseResult = await response.Content.ReadAsAsync<Employee_Clinic>();
                    return responseResult;
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        public async Task DeletePractitionerClinic(Employee_Clinic practitionerClinic)
        {
            // The URI is built by appending api/practitionerClinics straight to the base address
            // text, so that address must end in a slash. The link goes as UTF-8 JSON, serialized
            // with Json.NET, in the DELETE body.
            HttpRequestMessage httpRequestMessage = new HttpRequestMessage
            {
                Method = HttpMethod.Delete,
                RequestUri = new Uri(_apiCallManager.ApiClient.BaseAddress + "api/practitionerClinics"),
                Content = new StringContent(Newtonsoft.Json.JsonConvert.SerializeObject(practitionerClinic), Encoding.UTF8, "application/json")
            };

            using (HttpResponseMessage response = await _apiCallManager.ApiClient.SendAsync(httpRequestMessage))
            {
                if (!response.IsSuccessStatusCode)
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        public async Task DeletePractitionerClinicById(string IdEmployee, string idClinic)
        {
            // Uses the same clinic-then-employee segment order as GetPractitinerClinicById, so
            // swapped arguments address a different route value.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.DeleteAsync($"/api/practitionerClinics/{idClinic}/{IdEmployee}"))
            {
                if (!response.IsSuccessStatusCode)
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }
    }
}

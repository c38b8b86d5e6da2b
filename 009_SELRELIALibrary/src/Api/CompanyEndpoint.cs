/*
 * Company-level calls on the remote API: listing a company's clinics and persons, reading one
 * company, and inserting, updating and deleting companies. Each method sends one request through
 * the HttpClient held by the injected IApiCallManager. On a success status it returns the JSON
 * reply deserialized, or nothing. On any other status it throws an Exception carrying the reply
 * body text. The clinic and person lists come from sub-routes under the company id.
 */
using PelleZo.ApiResponse;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Text;
using System.Threading.Tasks;

namespace SELRELIA.Library.Api
{
    public class CompanyEndpoint
    {
        /// <summary>
        /// The only state of the class. Each method reads ApiClient from it at call time, so a null
        /// manager fails on first use, not in the constructor.
        /// </summary>
        private IApiCallManager _apiCallManager;

        public CompanyEndpoint(IApiCallManager apiCallManager)
        {
            _apiCallManager = apiCallManager;
        }

        public async Task<List<Clinic>> GetClinicsByCompany(string idCompany)
        {
            // The company id is a path segment, so "a1" gives "/api/companies/a1/clinics", and the
            // JSON array reply becomes the list.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync($"/api/companies/{idCompany}/clinics"))
            {
                if (response.IsSuccessStatusCode)
                {
                    List<Clinic> clinics = await response.Content.ReadAsAsync<List<Clinic>>();
                    return clinics;
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        public async Task<List<Person>> GetAllPersons(string idCompany)
        {
            // Same sub-route pattern as GetClinicsByCompany, ending in "persons" and deserialized
            // as a list of Person.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync($"/api/companies/{idCompany}/persons"))
            {
                if (response.IsSuccessStatusCode)
                {
                    List<Person> personList = await response.Content.ReadAsAsync<List<Person>>();
                    return personList;
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        public async Task<Company> GetCompanyById(string idCompany)
        {
            // The id goes into the path unencoded, so an id containing '/' would address a
            // different route.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync($"/api/companies/{idCompany}"))
            {
                if (response.IsSuccessStatusCode)
                {
                    Company company = await response.Content.ReadAsAsync<Company>();
                    return company;
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        public async Task<Company> InsertCompany(Company company)
        {
            // Posts the company through JsonMediaTypeFormatter and returns the instance
            // deserialized from the reply, not the argument.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.PostAsync<Company>("/api/companies", company, new JsonMediaTypeFormatter()))
            {
                if (response.IsSuccessStatusCode)
                {
                    Company newCompany = await response.Content.ReadAsAsync<Company>();
                    return newCompany;
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        public async Task<Company> UpdateCompany(Company company)
        {
            // Posts the whole company as JSON and returns the copy read back from the server
            // reply.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.PostAsync<Company>("/api/companies", company, new JsonMediaTypeFormatter()))
            {
                if (response.IsSuccessStatusCode)
                {
                    Company updatedCompany = await response.Content.ReadAsAsync<Company>();
                    return updatedCompany;
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        public async Task DeleteCompany(Company company)
        {
            // A DELETE with the company serialized by Newtonsoft.Json as a UTF-8 JSON body. The
            // URI is BaseAddress concatenated with a path that has no leading slash, so
            // BaseAddress must end in '/'.
            HttpRequestMessage requestMessage = new HttpRequestMessage
            {
                Method = HttpMethod.Delete,
                RequestUri = new Uri(_apiCallManager.ApiClient.BaseAddress + "api/company"),
                Content = new StringContent(JsonConvert.SerializeObject(company), Encoding.UTF8, "application/json")
            };

            using (HttpResponseMessage response = await _apiCallManager.ApiClient.SendAsync(requestMessage))
            {
                if (response.IsSuccessStatusCode)
                {
                    return;
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        public async Task DeleteCompanyById(string idCompany)
        {
            // Id-only delete through DeleteAsync, with no body. The leading '/' makes the route
            // resolve from the host root of BaseAddress.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.DeleteAsync($"/api/companies/{idCompany}"))
            {
                if (response.IsSuccessStatusCode)
                {
                    return;
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }
    }
}

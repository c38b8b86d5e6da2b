/*
 * Wraps the server's employee OA availability routes in typed async calls over the HttpClient held
 * by an injected IApiCallManager. Each method sends one request and disposes the response when its
 * using block ends. On a success status, the queries read the JSON body into the target type. On
 * any other status, each method throws a plain Exception whose message is the response body text.
 * All calls share only that client, so the base address and headers come from whoever configured
 * the manager.
 */
using PelleZo.ApiResponse;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Threading.Tasks;

namespace SELRELIA.Library.Api;

public class EmployeeOAAvailabilityEndpoint
{
    private readonly IApiCallManager _apiCallManager;

    public EmployeeOAAvailabilityEndpoint(IApiCallManager apiCallManager)
    {
        _apiCallManager = apiCallManager;
    }

    public async Task<Employee_OA_Availability> GetAvailabilityById(string idAvailability)
    {
        // The id is appended unescaped after a leading "/", so the path resolves against the root
        // of the client's BaseAddress. A null id yields "/api/employeeOAAvailabilities/", and
        // characters such as "/" or "?" in the id change the path.
        using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/employeeOAAvailabilities/" + idAvailability))
        {
            if (response.IsSuccessStatusCode)
            {
                return await response.Content.ReadAsAsync<Employee_OA_Availability>();
            }
            else
            {
                throw new Exception(await response.Content.ReadAsStringAsync());
            }
        }
    }

    public async Task<List<Employee_OA_Availability>> GetAvailabilitiesByClinic(string idClinic)
    {
        using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/employeeOAAvailabilities/byClinic/" + idClinic))
        {
            if (response.IsSuccessStatusCode)
            {
                return await response.Content.ReadAsAsync<List<Employee_OA_Availability>>();
            }
            else
            {
                throw new Exception(await response.Content.ReadAsStringAsync());
            }
        }
    }

    public async Task<List<Employee_OA_Availability>> GetAvailabilitiesByEmployee(string idEmployee, string idClinic)
    {
        // The employee id comes before the route segment and the clinic id after it: idEmployee
        // "7" and idClinic "3" request
        // "/api/employeeOAAvailabilities/7/GetByClinicAndPractitioner/3".
        using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/employeeOAAvailabilities/" + idEmployee + "/GetByClinicAndPractitioner/" + idClinic))
        {
            if (response.IsSuccessStatusCode)
            {
                return await response.Content.ReadAsAsync<List<Employee_OA_Availability>>();
            }
            else
            {
                throw new Exception(await response.Content.ReadAsStringAsync());
            }
        }
    }

    public async Task<string> InsertAvailability(Employee_OA_Availability availability)
    {
        using (HttpResponseMessage response = await _apiCallManager.ApiClient.PostAsync("/api/employeeOAAvailabilities", availability, new JsonMediaTypeFormatter()))
        {
            if (response.IsSuccessStatusCode)
            {
                // The success body is deserialized as a string and returned unchanged to the
                // caller.
                return await response.Content.ReadAsAsync<string>();
            }
            else
            {
                throw new Exception(await response.Content.ReadAsStringAsync());
            }
        }
    }

    public async Task UpdateAvailability(Employee_OA_Availability availability)
    {
        using (HttpResponseMessage response = await _apiCallManager.ApiClient.PutAsync("/api/employeeOAAvailabilities", availability, new JsonMediaTypeFormatter()))
        {
            if (!response.IsSuccessStatusCode)
            {
                throw new Exception(await response.Content.ReadAsStringAsync());
            }
        }
    }

    public async Task DeleteAvailability(string id)
    {
        // Unlike the other calls, this absolute URI is built by appending to BaseAddress, so
        // BaseAddress must be set and end in "/". A null BaseAddress leaves a relative string, and
        // the Uri constructor then throws UriFormatException.
        var request = new HttpRequestMessage
        {
            Method = HttpMethod.Delete,
            RequestUri = new Uri($"{_apiCallManager.ApiClient.BaseAddress}api/employeeOAAvailabilities/{id}")
        };

        using (HttpResponseMessage response = await _apiCallManager.ApiClient.SendAsync(request))
        {
            if (!response.IsSuccessStatusCode)
            {
                throw new Exception(await response.Content.ReadAsStringAsync());
            }
        }
    }
}

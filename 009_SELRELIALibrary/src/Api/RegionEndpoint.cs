/*
 * Wraps the region routes of the web API. Each method sends one GET through the HttpClient held by
 * the shared IApiCallManager, checks the status, and deserializes the body into Region, Country or
 * PostalCode objects. The two list methods at the top catch every exception and hand back null.
 * The by-id and postal-code calls instead let a failure escape as an Exception whose message is
 * the response body.
 */
using PelleZo.ApiResponse;
using System.Collections.Generic;
using System.Net.Http.Headers;
using System.Net.Http;
using System;
using System.Threading.Tasks;

namespace SELRELIA.Library.Api
{
    public class RegionEndpoint
    {
        /// <summary>
        /// Every method reads ApiClient from this manager on each call. The leading slash in each
        /// path makes it resolve from the host root of BaseAddress, replacing any path part of the
        /// base.
        /// </summary>
        private IApiCallManager _apiCallManager;

        public RegionEndpoint(IApiCallManager apiCallManager)
        {
            _apiCallManager = apiCallManager;
        }

        // GET: api/region/1/List (1 is country id)
        public async Task<List<Region>> GetRegionForCountry(string idCountry)
        {
            try
            {
                // idCountry is concatenated into the path unescaped, so it must be a valid single
                // segment; for "1" the request goes to /api/region/1/List.
                using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/region/" + idCountry + "/List"))
                {
                    if (response.IsSuccessStatusCode)
                    {                        
                        return await response.Content.ReadAsAsync<List<Region>>();
                    }
                    else
                    {
                        // This throw lands in the catch below, so a failed status also ends as
                        // null rather than reaching the caller.
                        throw new Exception(await response.Content.ReadAsStringAsync());
                    }
                }
            }
            catch (Exception ex)
            {
                string msg = ex.Message;
                // Callers must test for null. Here it stands for any failure: a refused status, a
                // network error or an unreadable body.
                return null;
            }
        }

        // GET: api/region/CountryList 
        public async Task<List<Country>> GetAllCountries()
        {
            try
            {
                using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/region/CountryList"))
                {
                    if (response.IsSuccessStatusCode)
                    {
                        return await response.Content.ReadAsAsync<List<Country>>();
                    }
                    else
                    {
                        throw new Exception(await response.Content.ReadAsStringAsync());
                    }
                }
            }
            catch (Exception ex)
            {
                string msg = ex.Message;
                return null;
            }
        }

        // GET: api/region/GetById/1 
        public async Task<Region> GetRegionById(string idRegion)
        {
            // Nothing catches here, unlike the two list methods above, so an unsuccessful status
            // surfaces to the caller as an Exception carrying the body text.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/region/GetById/" + idRegion))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<Region>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }
        
        // GET: api/region/PLCListForCountry/1  (returns all plc available for that country)
        public async Task<List<PostalCode>> GetPLCForCountry(string idCountry)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/region/PLCListForCountry/" + idCountry))
            {
                if (response.IsSuccessStatusCode)
                {
                    // The list is read with ReadAsAsync, so the body must be in a format the
                    // default formatters parse, such as a JSON array.
                    return await response.Content.ReadAsAsync<List<PostalCode>>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }
    }
}

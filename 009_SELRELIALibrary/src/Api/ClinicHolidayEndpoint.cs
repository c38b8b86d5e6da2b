/*
 * Wraps the "/api/ClinicHoliday" routes for one clinic: listing its holidays, listing the dates
 * for a given year, updating a holiday, and copying a region's default holidays. Each method
 * checks the status first and throws the body text on failure. C# 8 using declarations keep each
 * response alive until the method returns, after the content has been read.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Threading.Tasks;
using PelleZo.ApiResponse;

namespace SELRELIA.Library.Api
{
    public class ClinicHolidayEndpoint
    {
        private IApiCallManager _apiCallManager;

        public ClinicHolidayEndpoint(IApiCallManager apiCallManager)
        {
            _apiCallManager = apiCallManager;
        }

        public async Task<List<Clinic_Holiday>> GetByIdClinic(string idClinic)
        {
            using HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync($"/api/ClinicHoliday/GetAllByIdClinic/{idClinic}");
            if (response.IsSuccessStatusCode == false)
            {
                throw new Exception(await response.Content.ReadAsStringAsync());
            }
            // Reached only on success, since the failure branch throws.
            return await response.Content.ReadAsAsync<List<Clinic_Holiday>>();
        }

        public async Task<List<DateTime>> GetAllByYearForClinicHoliday(string idClinic, int year)
        {
            using HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync($"/api/ClinicHoliday/GetAllByYear/{idClinic}/{year}");
            if (response.IsSuccessStatusCode == false)
            {
                throw new Exception(await response.Content.ReadAsStringAsync());
            }
            // Returns bare dates for the year, not Clinic_Holiday records.
            return await response.Content.ReadAsAsync<List<DateTime>>();
        }

        public async Task UpdateClinicHoliday(Clinic_Holiday clinicHoliday)
        {
            using HttpResponseMessage response = await _apiCallManager.ApiClient.PostAsync("/api/ClinicHoliday/Update", clinicHoliday, new JsonMediaTypeFormatter());
            if (response.IsSuccessStatusCode == false)
            {
                throw new Exception(await response.Content.ReadAsStringAsync());
            }
        }

        public async Task CopyFromDefault(string idClinic, int idRegion)
        {
            using HttpResponseMessage response = await _apiCallManager.ApiClient.PostAsync($"/api/ClinicHoliday/CopyFromDefault/{idClinic}/{idRegion}", null);
            if (response.IsSuccessStatusCode == false)
            {
                throw new Exception(await response.Content.ReadAsStringAsync());
            }
        }
    }
}

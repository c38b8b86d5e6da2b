/*
 * Reads holiday data from the remote "/api/Holiday/" service through the shared client of the
 * injected IApiCallManager: translated holidays, the dates of one holiday, or all dates in a year.
 * Each method throws an Exception carrying the response body on a non-success status and otherwise
 * deserialises a list.
 */
using SELRELIA.Library.Api;
using PelleZo.ApiResponse;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace SELRELIA.Library.Api
{
    public class HolidayEndpoint
    {
        private IApiCallManager _apiCallManager;

        public HolidayEndpoint(IApiCallManager apiCallManager)
        {
            this._apiCallManager = apiCallManager;
        }

        public async Task<List<Holiday>> GetAllTranslated(int idLanguage)
        {
            // string.Format builds the path; for example, idLanguage 3 gives
            // "/api/Holiday/GetAllTranslated/3".
            using (HttpResponseMessage response = await this._apiCallManager.ApiClient.GetAsync(string.Format("/api/Holiday/GetAllTranslated/{0}", idLanguage)))
            {
                // The guard runs before deserialising, so a failed response is never parsed as a
                // list.
                if (!response.IsSuccessStatusCode)
                    throw new Exception(await response.Content.ReadAsStringAsync());
                return await response.Content.ReadAsAsync<List<Holiday>>();
            }
        }

        public async Task<List<HolidayDate>> GetAllByHoliday(int idHoliday)
        {
            using (HttpResponseMessage response = await this._apiCallManager.ApiClient.GetAsync(string.Format("/api/Holiday/GetAllByHoliday/{0}", idHoliday)))
            {
                if (!response.IsSuccessStatusCode)
                    throw new Exception(await response.Content.ReadAsStringAsync());
                return await response.Content.ReadAsAsync<List<HolidayDate>>();
            }
        }

        /// <summary>
        /// The year is sent as given, without any range check on this side.
        /// </summary>
        public async Task<List<HolidayDate>> GetAllByYear(int year)
        {
            using (HttpResponseMessage response = await this._apiCallManager.ApiClient.GetAsync(string.Format("/api/Holiday/GetAllByYear/{0}", year)))
            {
                if (!response.IsSuccessStatusCode)
                    throw new Exception(await response.Content.ReadAsStringAsync());
                return await response.Content.ReadAsAsync<List<HolidayDate>>();
            }
        }
    }
}

/*
 * Asks the remote API whether a clinic–employee contract can be deleted and turns every failure
 * into a false answer.
 */
using System;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Threading.Tasks;

namespace SELRELIA.Library.Api
{
    public class ContractEndpoint
    {
        private IApiCallManager _apiCallManager;
        public ContractEndpoint(IApiCallManager apiCallManager)
        {
            _apiCallManager = apiCallManager;
        }

        public async Task<bool> CanDelete(string idClinic, string idEmployee)
        {
            try
            {
                // idClinic "c1" and idEmployee "e9" call "/api/clinics/c1/candelete/e9".
                using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync($"/api/clinics/{idClinic}/candelete/{idEmployee}"))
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
            catch (Exception ex)
            {
                // The catch also receives the Exception thrown for a non-success status, so false
                // means either that the server answered false or that the call failed.
                string error = ex.Message;
                return false;
            }
        }
    }
}

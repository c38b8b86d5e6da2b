/*
 * Posts an ErrorLog, serialized as JSON, to the error log route over the shared HttpClient and
 * returns the integer read from a successful response. Any other status raises an Exception
 * holding the response body text.
 */
using PelleZo.ApiResponse;
using System;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Threading.Tasks;

namespace SELRELIA.Library.Api;

public class ErrorLogEndpoint
{
    private IApiCallManager _apiCallManager;

    public ErrorLogEndpoint(IApiCallManager apiCallManager)
    {
        _apiCallManager = apiCallManager;
    }

    public async Task<int> InsertErrorLog(ErrorLog ErrorLog)
    {
        using (HttpResponseMessage response = await _apiCallManager.ApiClient.PostAsync("/api/ErrorLogs", ErrorLog, new JsonMediaTypeFormatter()))
        {
            if (response.IsSuccessStatusCode)
            {
                return await response.Content.ReadAsAsync<int>();
            }
            else
            {
                throw new Exception(await response.Content.ReadAsStringAsync());
            }
        }
    }
}

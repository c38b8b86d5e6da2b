/*
 * Calls the agenda remark type routes under "/api/agendaRemarkType" using the call manager's
 * shared HttpClient. Lookup by id is handed to the manager's GetItemAsync helper. The other
 * methods issue their own requests and throw an Exception carrying the response body on failure.
 * CanDelete only asks the server and changes nothing, so a caller can check it before
 * DeleteAgendaRemarkType, which sends the whole type as a JSON DELETE body.
 */
using PelleZo.ApiResponse;
using System.Net.Http.Formatting;
using System.Net.Http.Json;

namespace SELRELIA.Library.Api
{
  public class AgendaRemarkTypeEndpoint
  {
    private IApiCallManager _apiCallManager;

    public AgendaRemarkTypeEndpoint(IApiCallManager apiCallManager)
    {
      _apiCallManager = apiCallManager;
    }
    
    /// <summary>
    /// The id is interpolated straight into the route with no action name, so 5 requests
    /// "/api/agendaRemarkType/5". Error handling here is whatever GetItemAsync does, not the throw
    /// pattern used by the other methods.
    /// </summary>
    public async Task<AgendaRemarkType?> GetById(int idAgendaRemarkType)
    {
      return await _apiCallManager.GetItemAsync<AgendaRemarkType?>($"/api/agendaRemarkType/{idAgendaRemarkType}");
    }

        /// <summary>
        /// GetAllAgendaRemarkTypesByClinic
        /// </summary>
        public async Task<List<AgendaRemarkType>?> GetAllAgendaRemarkTypesByClinic(string idClinic)
    {
            // Types are fetched per clinic, with the clinic id string appended unescaped as the
            // last path segment.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/agendaRemarkType/GetAllForClinic/" + idClinic))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<List<AgendaRemarkType>>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

    /// <summary>
    /// InsertAgendaRemarkType
    /// </summary>
    public async Task<AgendaRemarkType?> InsertAgendaRemarkType(AgendaRemarkType agendaRemarkType)
    {
      // Posts the type as JSON and hands back the server's deserialized reply rather than the
      // argument.
      using (HttpResponseMessage response = await _apiCallManager.ApiClient.PostAsync("/api/agendaRemarkType/Insert", agendaRemarkType, new JsonMediaTypeFormatter()))
      {
        if (response.IsSuccessStatusCode)
        {
          return await response.Content.ReadAsAsync<AgendaRemarkType>();
        }
        else
        {
          throw new Exception(await response.Content.ReadAsStringAsync());
        }
      }
    }

    /// <summary>
    /// UpdateAgendaRemarkType
    /// </summary>
    public async Task<AgendaRemarkType?> UpdateAgendaRemarkType(AgendaRemarkType agendaRemarkType)
    {
      using (HttpResponseMessage response = await _apiCallManager.ApiClient.PostAsync("/api/agendaRemarkType/Update", agendaRemarkType, new JsonMediaTypeFormatter()))
      {
        if (response.IsSuccessStatusCode)
        {
          return await response.Content.ReadAsAsync<AgendaRemarkType>();
        }
        else
        {
          throw new Exception(await response.Content.ReadAsStringAsync());
        }
      }
    }

        /// <summary>
        /// Sends a GET and returns the JSON boolean from the body. No data is changed, and a
        /// failure status throws like the other methods do.
        /// </summary>
        public async Task<bool> CanDelete(string idAgendaRemarkType)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/agendaRemarkType/CanDelete/" + idAgendaRemarkType))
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

        /// <summary>
        /// DeleteAgendaRemarkType
        /// </summary>
        public async Task DeleteAgendaRemarkType(AgendaRemarkType agendaRemarkType)
    {
      // Assembled manually because DeleteAsync has no body overload. BaseAddress must end in "/"
      // since the path is joined to it as text without one.
      var httpRequestMessage = new HttpRequestMessage
      {
        Method = HttpMethod.Delete,
        RequestUri = new Uri(_apiCallManager.ApiClient.BaseAddress?.ToString() + "api/agendaRemarkType/Delete"),
        Content = new StringContent(Newtonsoft.Json.JsonConvert.SerializeObject(agendaRemarkType), System.Text.Encoding.UTF8, "application/json")
      };

      using (HttpResponseMessage response = await _apiCallManager.ApiClient.SendAsync(httpRequestMessage))
      {
        if (!response.IsSuccessStatusCode)
        {
          throw new Exception(await response.Content.ReadAsStringAsync());
        }
      }
    }
  }
}

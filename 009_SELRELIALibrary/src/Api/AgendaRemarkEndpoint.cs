/*
 * Calls the agenda remark routes under "/api/agendaRemark" through the call manager's shared
 * HttpClient and returns deserialized AgendaRemark objects, or throws an Exception whose message
 * is the response body. The period query, insert and update all POST a JSON body, while the read
 * by id uses GET. Removal is offered two ways: once with the whole remark as a DELETE body, and
 * once with only its id in the path.
 */
using PelleZo.ApiRequest;
using PelleZo.ApiResponse;
using System.Net.Http.Formatting;
using System.Net.Http.Json;

namespace SELRELIA.Library.Api
{
	public class AgendaRemarkEndpoint
	{
        /// <summary>
        /// Holds the source of the HttpClient. No other state is kept, so calls do not depend on
        /// each other's order.
        /// </summary>
        private IApiCallManager _apiCallManager;

        public AgendaRemarkEndpoint(IApiCallManager apiCallManager)
        {
            _apiCallManager = apiCallManager;
        }

        /// <summary>
        /// GetAgendaRemarkForPeriod
        /// </summary>
        public async Task<List<AgendaRemark>?> GetAgendaRemarkForPeriod(AppointmentsRequest agendaRemarkRequest)
        {
            // The period filter is an AppointmentsRequest sent as a JSON body, which is why this
            // query uses POST instead of GET.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.PostAsync("/api/agendaRemark/AgendaRemarkForPeriod", agendaRemarkRequest, new JsonMediaTypeFormatter()))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<List<AgendaRemark>>();
                }
                else
                {
                    // Only the body text reaches the caller; the status code is dropped.
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        /// <summary>
        /// GetAgendaRemarkById
        /// </summary>
        public async Task<AgendaRemark?> GetAgendaRemarkById(string idAgendaRemark)
        {

            // The string id is appended unchanged, so it must be one path segment with no slash in
            // it.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/agendaRemark/GetById/" + idAgendaRemark))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<AgendaRemark>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        /// <summary>
        /// InsertAgendaRemark
        /// </summary>
        public async Task<AgendaRemark?> InsertAgendaRemark(AgendaRemark agendaRemark)
        {

            // Returns the remark deserialized from the server's reply, not the object that was
            // posted.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.PostAsync("/api/agendaRemark/Insert", agendaRemark, new JsonMediaTypeFormatter()))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<AgendaRemark>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        /// <summary>
        /// UpdateAgendaRemark
        /// </summary>
        public async Task<AgendaRemark?> UpdateAgendaRemark(AgendaRemark agendaRemark)
        {

            using (HttpResponseMessage response = await _apiCallManager.ApiClient.PostAsync("/api/agendaRemark/Update", agendaRemark, new JsonMediaTypeFormatter()))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<AgendaRemark>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        /// <summary>
        /// DeleteAgendaRemark
        /// </summary>
        public async Task DeleteAgendaRemark(AgendaRemark agendaRemark)
        {
            // Built by hand because HttpClient.DeleteAsync cannot carry a body. The URI is
            // BaseAddress text plus a path with no leading slash, so the base must end in "/", and
            // a null BaseAddress makes the Uri constructor throw.
            var httpRequestMessage = new HttpRequestMessage
            {
                Method = HttpMethod.Delete,
                RequestUri = new Uri(_apiCallManager.ApiClient.BaseAddress?.ToString() + "api/agendaRemark/Delete"),
                Content = new StringContent(Newtonsoft.Json.JsonConvert.SerializeObject(agendaRemark), System.Text.Encoding.UTF8, "application/json")
			};

            using (HttpResponseMessage response = await _apiCallManager.ApiClient.SendAsync(httpRequestMessage))
            {
                if (!response.IsSuccessStatusCode)
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        /// <summary>
        /// DeleteAgendaRemarkById
        /// </summary>
        public async Task DeleteAgendaRemarkById(string idAgendaRemark)
        {
            // Id-only variant of the same "Delete" action: the id becomes an extra segment and no
            // body is sent, so "abc" requests "/api/agendaRemark/Delete/abc".
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.DeleteAsync("/api/agendaRemark/Delete/" + idAgendaRemark))
            {
                if (!response.IsSuccessStatusCode)
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }
    }
}

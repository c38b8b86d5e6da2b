/*
 * Client-side wrapper for the practitioner working-time routes of a remote HTTP API, covering
 * single records, period listings and repeating schedules. Queries that need several filter fields
 * send a request object as a JSON POST body, while lookups by id use GET with the id in the path.
 * Bulk operations such as applying a week to a period, repeating, editing or deleting a series
 * return nothing, so callers must re-query to see their effect. Every call goes through the shared
 * IApiCallManager client and throws an Exception with the response body on any non-success status.
 */
using PelleZo.ApiRequest;
using PelleZo.ApiResponse;
using System.Net.Http.Formatting;

namespace SELRELIA.Library.Api
{
    public class PractitionerWorkingTimeEndpoint
    {
        /// <summary>
        /// Holds the manager whose ApiClient sends every request; nothing else is cached between
        /// calls.
        /// </summary>
        private IApiCallManager _apiCallManager;

        public PractitionerWorkingTimeEndpoint(IApiCallManager apiCallManager)
        {
            _apiCallManager = apiCallManager;
        }

        /// <summary>
        /// The period filter travels as a JSON body, so this read uses POST rather than GET; the
        /// server's list comes back deserialized.
        /// </summary>
        public async Task<List<PractitionerWorkingTime>> GetAll(WorkingTimeRequest request)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.PostAsJsonAsync("/api/practitonerWorkingTimes/ListForPeriod" ,request))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<List<PractitionerWorkingTime>>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        /// <summary>
        /// Same request type and flow as GetAll, only aimed at the ListForPeriodByContract route.
        /// </summary>
        public async Task<List<PractitionerWorkingTime>> ListForPeriodByContract(WorkingTimeRequest request)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.PostAsJsonAsync("/api/practitonerWorkingTimes/ListForPeriodByContract", request))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<List<PractitionerWorkingTime>>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        public async Task<PractitionerWorkingTime> GetById(string id)
        {
            // The id is appended without escaping, e.g. "42" gives
            // /api/practitonerWorkingTimes/42.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/practitonerWorkingTimes/" + id))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<PractitionerWorkingTime>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        public async Task<PractitionerWorkingTime> Insert(PractitionerWorkingTime workingTime)
        {
            // PostAsJsonAsync serializes the record as JSON, and the reply is deserialized as the
            // stored record and returned.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.PostAsJsonAsync("/api/practitonerWorkingTimes", workingTime))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<PractitionerWorkingTime>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        /// <summary>
        /// The reply body is read as a PractitionerWorkingTime and then dropped, so the caller gets
        /// no result back and must fetch the record again to see server-side changes.
        /// </summary>
        public async Task Update(PractitionerWorkingTime workingTime)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.PutAsJsonAsync("/api/practitonerWorkingTimes", workingTime))
            {
                if (response.IsSuccessStatusCode)
                {
                    await response.Content.ReadAsAsync<PractitionerWorkingTime>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        /// <summary>
        /// Deleting a single record needs only the id in the path, so the stock DeleteAsync is
        /// used.
        /// </summary>
        public async Task DeletePractitionerWorkingTimeById(string id)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.DeleteAsync("/api/practitonerWorkingTimes/" + id))
            {
                if (!response.IsSuccessStatusCode)
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        /// <summary>
        /// The server expands the request into records for the period; nothing is returned, so
        /// callers reload any list they show.
        /// </summary>
        public async Task ApplyWeekToPeriod(GeneratePractWorkingTimeRequest request)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.PostAsJsonAsync("/api/practitonerWorkingTimes/WeekToPeriod", request))
            {
                if (!response.IsSuccessStatusCode)
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        /// <summary>
        /// Creates repeated entries on the server from the request; on success the reply body is
        /// ignored.
        /// </summary>
        public async Task Repeat(RepeatWorkingTimeRequest request)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.PostAsJsonAsync("/api/practitonerWorkingTimes/RepeatWorkingTime", request))
            {
                if (!response.IsSuccessStatusCode)
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        public async Task EditRepeatingWorkingTime(RepeatWorkingTimeRequest request)
        {
            // Unlike Repeat, which creates entries, this sends the same request type with PUT to
            // the EditWorkingTime route.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.PutAsJsonAsync("/api/practitonerWorkingTimes/EditWorkingTime", request))
            {
                if (!response.IsSuccessStatusCode)
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        public async Task DeleteRepeatingWorkingTime(DeleteWorkingTimeRequest request)
        {
            // Although it deletes, this sends POST so the DeleteWorkingTimeRequest can travel as a
            // JSON body.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.PostAsJsonAsync("/api/practitonerWorkingTimes/DeleteRepeatingWT", request))
            {
                if (!response.IsSuccessStatusCode)
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        public async Task<List<RepeatingTime>> GetAllRepeatingTimeTranslated(int idLanguage)
        {
            // The language id becomes the last path segment, e.g. 2 gives
            // /api/practitonerWorkingTimes/RepeatingTimeList/2.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/practitonerWorkingTimes/RepeatingTimeList/" + idLanguage))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<List<RepeatingTime>>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        public async Task<WorkingTimeHeader> GetHeaderById(string id)
        {
            // The id is appended unescaped under HeaderById/ and the reply is read as a
            // WorkingTimeHeader rather than a working-time record.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/practitonerWorkingTimes/HeaderById/" + id))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<WorkingTimeHeader>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }
    }
}

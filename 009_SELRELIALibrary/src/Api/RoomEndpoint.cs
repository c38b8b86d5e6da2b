/*
 * Calls the room routes: rooms are listed per practitioner, read by id, inserted, updated and
 * deleted. Insert POSTs and update PUTs the same /api/room address, and both return the room the
 * server sends back. There are two deletes. One sends the full room as a JSON body, and the other
 * puts only the id in the path through DeleteAsync. Any non-success status throws an Exception
 * holding the response body.
 */
using PelleZo.ApiResponse;
using System.Collections.Generic;
using System.Net.Http.Headers;
using System.Net.Http;
using System;
using System.Threading.Tasks;
using System.Net.Http.Formatting;

namespace SELRELIA.Library.Api
{
    public class RoomEndpoint
    {
        private IApiCallManager _apiCallManager;

        public RoomEndpoint(IApiCallManager apiCallManager)
        {
            _apiCallManager = apiCallManager;
        }

        // GET: api/room/PerPractitioner/1 (dentist)
        public async Task<List<Room>> GetRoomsForPractitioner(string IdEmployee)
        {
            // IdEmployee is appended unescaped, so it must be a valid single path segment.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/room/PerPractitioner/" + IdEmployee))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<List<Room>>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        // GET: api/room/1
        public async Task<Room> GetRoomById(string idRoom)
        {
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.GetAsync("/api/room/" + idRoom))
            {
                if (response.IsSuccessStatusCode)
                {
                    // Reading one room expects a single JSON object, not the array that the
                    // per-practitioner call reads.
                    return await response.Content.ReadAsAsync<Room>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        // POST api/room
        public async Task<Room> InsertRoom(Room room)
        {
            // POST and PUT share this path, so the HTTP method alone tells the server whether the
            // call is an insert or an update.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.PostAsync("/api/room", room, new JsonMediaTypeFormatter()))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<Room>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        // PUT api/room
        public async Task<Room> UpdateRoom(Room room)
        {
            // Like insert, the returned room is deserialized from the response and is not the
            // argument passed in.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.PutAsync("/api/room", room, new JsonMediaTypeFormatter()))
            {
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsAsync<Room>();
                }
                else
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        // DELETE api/room
        public async Task DeleteRoom(Room room)
        {
            // A DELETE with a body needs a hand-built request. The address comes from BaseAddress
            // plus "api/room" by concatenation. It matches the /api/room used above only when the
            // base is a host root ending in "/".
            HttpRequestMessage request = new HttpRequestMessage
            {
                Method = HttpMethod.Delete,
                RequestUri = new Uri(_apiCallManager.ApiClient.BaseAddress + "api/room"),
                Content = new StringContent(Newtonsoft.Json.JsonConvert.SerializeObject(room), System.Text.Encoding.UTF8, "application/json")
            };
            // Only the status is checked; a success body is ignored.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.SendAsync(request))
            {
                if (!response.IsSuccessStatusCode)
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }

        // DELETE api/room/1
        public async Task DeleteRoomById(string idRoom)
        {
            // No body is needed here, so HttpClient.DeleteAsync is enough; idRoom goes unescaped
            // into the path.
            using (HttpResponseMessage response = await _apiCallManager.ApiClient.DeleteAsync("/api/room/" + idRoom))
            {
                if (!response.IsSuccessStatusCode)
                {
                    throw new Exception(await response.Content.ReadAsStringAsync());
                }
            }
        }
    }
}

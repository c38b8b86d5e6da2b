/*
 * Declares an asynchronous lookup that returns the list of rooms for one clinic id.
 */
using PelleZo.ApiResponse;
using Newtonsoft.Json;
using SELRELIA.Library;

namespace SELRELIA.Library.Api
{
    public interface IRoomEndpoint
    {
        Task<List<Room>> GetAll(string idClinic);
    }
}

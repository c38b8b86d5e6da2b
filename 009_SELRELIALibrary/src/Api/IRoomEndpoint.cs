using SELRELIA.Library.Apis.Helpers;
using PelleZo.ApiResponse;
using PelleZo.ApiResponse.Helpers;
using Newtonsoft.Json;
using SELRELIA.Library;

namespace SELRELIA.Library.Api
{
    /// <summary>
    /// Rooms are always listed for one clinic at a time.
    /// </summary>
    public interface IRoomEndpoint
    {
        Task<List<Room>> GetAll(string idClinic);
    }
}

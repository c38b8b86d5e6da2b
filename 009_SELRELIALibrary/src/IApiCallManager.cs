/*
 * Exposes a shared HttpClient plus generic JSON helpers; the endpoint classes here use only
 * ApiClient, building each request on it themselves.
 */
using System.Threading.Tasks;
using System.Net.Http;
using System.Net.Http.Headers;

namespace SELRELIA.Library
{
    public interface IApiCallManager
    {
        HttpClient ApiClient { get; }
        Task DeleteAsync<T>(string url, T item);
        Task DeleteByIdAsync(string url);
        Task<T> GetItemAsync<T>(string url);
        Task<T> PostItemAsync<T>(string url, T item);
        Task<T> PutItemAsync<T>(string url, T item);
        void InitialiseClient(string uri);
        void SetRequestHeaderWithToken(string token);
    }
}

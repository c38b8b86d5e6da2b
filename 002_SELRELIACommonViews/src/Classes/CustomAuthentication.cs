/*
 * Puts a caller-supplied string into the Authorization header of a MyWebClient, exactly as given.
 */
using System.Net;

// ReSharper disable once CheckNamespace
namespace SELRELIA.CommonViews.Classes
{
    public class CustomAuthentication : IAuthentication
    {
        private string HttpRequestHeaderAuthorizationValue { get; }

        public CustomAuthentication(string httpRequestHeaderAuthorizationValue)
        {
            HttpRequestHeaderAuthorizationValue = httpRequestHeaderAuthorizationValue;
        }

        public override string ToString()
        {
            // Returns the raw header value with no scheme added, so any prefix such as "Bearer "
            // has to be part of the supplied string.
            return HttpRequestHeaderAuthorizationValue;
        }

        public void Apply(ref MyWebClient webClient)
        {
            webClient.Headers[HttpRequestHeader.Authorization] = ToString();
        }
    }
}

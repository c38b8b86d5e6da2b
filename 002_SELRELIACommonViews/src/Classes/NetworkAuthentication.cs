/*
 * Passes a user name and password to a MyWebClient as a NetworkCredential. The authentication
 * scheme is left to the request's exchange with the server rather than set in a header.
 */
using System.Net;

// ReSharper disable once CheckNamespace
namespace SELRELIA.CommonViews.Classes
{
    public class NetworkAuthentication : IAuthentication
    {
        private string Username { get; }
        private string Password { get; }

        public NetworkAuthentication(string username, string password)
        {
            Username = username;
            Password = password;
        }

        public void Apply(ref MyWebClient webClient)
        {
            webClient.Credentials = new NetworkCredential(Username, Password);
        }
    }
}

/*
 * Supplies HTTP Basic credentials to a MyWebClient by setting its Authorization header from
 * ToString.
 */
using System;
using System.Net;
using System.Text;

// ReSharper disable once CheckNamespace
namespace SELRELIA.CommonViews.Classes
{
    public class BasicAuthentication : IAuthentication
    {
        internal string Username { get; }
        internal string Password { get; }

        public BasicAuthentication(string username, string password)
        {
            Username = username;
            Password = password;
        }

        public override string ToString()
        {
            // Joins the user name and password with a colon and Base64-encodes the ASCII bytes, so
            // "abc" and "pw" give "Basic YWJjOnB3". Characters outside ASCII are encoded as '?'.
            var token = Convert.ToBase64String(Encoding.ASCII.GetBytes($"{Username}:{Password}"));
            return "Basic " + token;
        }

        public void Apply(ref MyWebClient webClient)
        {
            webClient.Headers[HttpRequestHeader.Authorization] = ToString();
        }
    }
}

/*
 * Adds a bearer token to each request passing through this HTTP message handler, asking
 * TokenHelper for a current token first.
 */
using Microsoft.Identity.Client;
using System;
using System.Net.Http.Headers;
using System.Net.Http;
using System.Threading.Tasks;
using System.Threading;

namespace SELRELIA.Library.Classes
{
    public class TokenHandler : DelegatingHandler
    {
        private readonly IPublicClientApplication _app;
        private readonly string[] _scopes;
        private string _token;

        public TokenHandler(IPublicClientApplication app, string[] scopes, string token)
        {
            _app = app;
            _scopes = scopes;
            _token = token;
        }

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            // Storing the returned token lets later requests reuse it until it expires.
            _token = await TokenHelper.EnsureTokenAsync(_app, _token, _scopes);
            request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", _token);
            return await base.SendAsync(request, cancellationToken);
        }
    }
}

using System.IdentityModel.Tokens.Jwt;
using Microsoft.AspNetCore.Builder;
using SELRELIA.Library.Api;

namespace SELRELIA.Tests
{
    /// <summary>
    /// Starts the backend stand-in (stubs/ApiServer) in-process on 127.0.0.1 with a free port, and
    /// builds the program's EndpointFactory against it with a JWT whose exp lies an hour ahead.
    /// </summary>
    public sealed class ApiServerFixture : IAsyncLifetime
    {
        private WebApplication _server;

        public string Url { get; private set; }

        public EndpointFactory Factory { get; private set; }

        public async Task InitializeAsync()
        {
            _server = ApiServer.ServerApp.Build(new[] { "--urls", "http://127.0.0.1:0" });
            await _server.StartAsync();
            Url = _server.Urls.First();
            var token = new JwtSecurityTokenHandler().WriteToken(new JwtSecurityToken(expires: DateTime.UtcNow.AddHours(1)));
            Factory = new EndpointFactory(Url, null, null, token);
        }

        public async Task DisposeAsync()
        {
            await _server.DisposeAsync();
        }
    }
}

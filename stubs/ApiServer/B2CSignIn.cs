// Stand-in for the Azure AD B2C tenant the program signs in at (the AuthorityBase setting in
// 008's App.config): not the real sign-in service. It asks for no password: authorize hands out a
// one-time code at once, and token turns that code, or a refresh token it issued, into tokens that
// name the login user of the backend stand-in's start data. The tokens are unsigned JWTs.
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;

namespace ApiServer
{
    /// <summary>
    /// The routes MSAL calls for a B2C authority (https://host/tfp/{tenant}/{policy}): authorize and
    /// token under oauth2/v2.0/. The user's id, name, clinic and company come from loginUser each
    /// time tokens are made.
    /// </summary>
    public static class B2CSignIn
    {
        private static readonly string[] OpenIdScopes = { "openid", "profile", "offline_access" };

        public static void Map(WebApplication app, Func<(string Id, string Name, string IdClinic, string IdCompany)> loginUser)
        {
            var codes = new HashSet<string>();
            var refreshTokens = new HashSet<string>();

            // No sign-in page: the browser goes straight back to the program with a code.
            app.MapGet("/tfp/{tenant}/{policy}/oauth2/v2.0/authorize", (HttpRequest request) =>
            {
                string redirectUri = request.Query["redirect_uri"];
                if (string.IsNullOrEmpty(redirectUri))
                {
                    return Results.Text("The sign-in stand-in needs a redirect_uri", statusCode: 400);
                }
                var code = NewSecret();
                lock (codes)
                {
                    codes.Add(code);
                }
                var separator = redirectUri.Contains('?') ? "&" : "?";
                return Results.Redirect($"{redirectUri}{separator}code={code}&state={Uri.EscapeDataString(request.Query["state"].ToString())}");
            });

            app.MapPost("/tfp/{tenant}/{policy}/oauth2/v2.0/token", async (string tenant, string policy, HttpRequest request) =>
            {
                var form = await request.ReadFormAsync();
                var grant = form["grant_type"].ToString();
                var issued = grant switch
                {
                    "authorization_code" => Take(codes, form["code"], remove: true),
                    "refresh_token" => Take(refreshTokens, form["refresh_token"], remove: false),
                    _ => false
                };
                if (!issued)
                {
                    return Results.Json(new { error = "invalid_grant", error_description = $"The sign-in stand-in issued no such {grant}" }, statusCode: 400);
                }
                var refreshToken = NewSecret();
                lock (refreshTokens)
                {
                    refreshTokens.Add(refreshToken);
                }

                var user = loginUser();
                var tenantId = new Guid(MD5.HashData(Encoding.UTF8.GetBytes(tenant))).ToString();
                var scope = string.Join(' ', form["scope"].ToString().Split(' ', StringSplitOptions.RemoveEmptyEntries).Except(OpenIdScopes));
                var now = DateTimeOffset.UtcNow;
                var claims = new JsonObject
                {
                    ["iss"] = $"{request.Scheme}://{request.Host}/{tenantId}/v2.0/",
                    ["sub"] = user.Id,
                    ["aud"] = form["client_id"].ToString(),
                    ["iat"] = now.ToUnixTimeSeconds(),
                    ["nbf"] = now.ToUnixTimeSeconds(),
                    ["exp"] = now.AddHours(1).ToUnixTimeSeconds(),
                    ["tfp"] = policy,
                    ["ver"] = "1.0",
                    ["tid"] = tenantId,
                    ["oid"] = user.Id,
                    ["Name"] = user.Name,
                    ["extension_IdClinic"] = user.IdClinic,
                    ["extension_IdCompany"] = user.IdCompany
                };
                // The id token holds Name alone: MSAL reads its claims by name whatever the case, and
                // refuses two. The access token also carries name, as LoginViewModel.GetTokenInfo reads it.
                var accessClaims = claims.DeepClone().AsObject();
                accessClaims["name"] = user.Name;
                accessClaims["scp"] = scope;
                accessClaims["jti"] = Guid.NewGuid().ToString();
                return Results.Json(new
                {
                    token_type = "Bearer",
                    scope,
                    expires_in = 3600,
                    access_token = Jwt(accessClaims),
                    refresh_token = refreshToken,
                    id_token = Jwt(claims),
                    // B2C names the account by the user's id and the policy, in the tenant.
                    client_info = Base64Url(new JsonObject { ["uid"] = $"{user.Id}-{policy.ToLowerInvariant()}", ["utid"] = tenantId }.ToJsonString())
                });
            });
        }

        private static bool Take(HashSet<string> issued, string value, bool remove)
        {
            lock (issued)
            {
                return value != null && (remove ? issued.Remove(value) : issued.Contains(value));
            }
        }

        private static string NewSecret()
        {
            return Base64Url(RandomNumberGenerator.GetBytes(32));
        }

        // An unsigned JWT: the program and MSAL read its claims, nothing here checks a signature.
        private static string Jwt(JsonObject claims)
        {
            return Base64Url("{\"alg\":\"none\",\"typ\":\"JWT\"}") + "." + Base64Url(claims.ToJsonString()) + ".";
        }

        private static string Base64Url(string text)
        {
            return Base64Url(Encoding.UTF8.GetBytes(text));
        }

        private static string Base64Url(byte[] bytes)
        {
            return Convert.ToBase64String(bytes).TrimEnd('=').Replace('+', '-').Replace('/', '_');
        }
    }
}

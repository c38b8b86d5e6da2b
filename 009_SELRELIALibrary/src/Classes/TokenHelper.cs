/*
 * Gets an access token in three steps: keep the current one while its exp claim is in the future,
 * else try MSAL silent acquisition, else prompt with an account picker.
 */
using Microsoft.Identity.Client;
using System;
using System.IdentityModel.Tokens.Jwt;
using System.Linq;
using System.Threading.Tasks;

namespace SELRELIA.Library.Classes
{
    public static class TokenHelper
    {
        public static bool IsTokenExpired(string token)
        {
            // A token that isn't read as a JwtSecurityToken, or that lacks an exp claim, counts as
            // expired.
            var jwtToken = new JwtSecurityTokenHandler().ReadToken(token) as JwtSecurityToken;
            if (jwtToken == null)
                return true;

            var expClaim = jwtToken.Claims.FirstOrDefault(claim => claim.Type == "exp")?.Value;
            if (expClaim == null)
                return true;

            // exp is in Unix seconds and is compared with the current UTC time without any skew
            // allowance.
            var exp = DateTimeOffset.FromUnixTimeSeconds(long.Parse(expClaim)).UtcDateTime;
            return exp < DateTime.UtcNow;
        }

        public static async Task<string> GetValidTokenAsync(IPublicClientApplication app, string[] scopes)
        {
            var accounts = await app.GetAccountsAsync();
            AuthenticationResult result = null;
            try
            {
                // Uses the first cached account; with none, a null account is passed and MSAL
                // requires UI, handled below.
                result = await app.AcquireTokenSilent(scopes, accounts.FirstOrDefault()).ExecuteAsync();
            }
            catch (MsalUiRequiredException)
            {
                // The UI-required case yields no token, so EnsureTokenAsync falls through to
                // its interactive branch.
                return null;
            }

            return result?.AccessToken;
        }

        public static async Task<string> EnsureTokenAsync(IPublicClientApplication app, string currentToken, string[] scopes)
        {
            if (!string.IsNullOrEmpty(currentToken) && !IsTokenExpired(currentToken))
            {
                return currentToken;
            }

            var token = await GetValidTokenAsync(app, scopes);
            if (!string.IsNullOrEmpty(token))
            {
                return token;
            }

            // Exceptions from the interactive prompt are not caught and reach the caller.
            var result = await app.AcquireTokenInteractive(scopes).WithPrompt(Prompt.SelectAccount).ExecuteAsync();
            return result.AccessToken;
        }
    }
}

using SELRELIA.Common;
using Microsoft.Identity.Client;
using System;
using System.Windows;

namespace SELRELIA
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Every B2C coordinate below is built from this name, so changing it moves the tenant, the
        /// hostname and the authority URLs together.
        /// </summary>
        private static readonly string TenantName = "SampleB2CTenant";
        // Azure AD B2C Coordinates
        private static readonly string Tenant = TenantName + ".onmicrosoft.com";
        /// <summary>
        /// B2C authorities use the tenant's b2clogin.com host rather than the generic login host.
        /// </summary>
        private static readonly string AzureAdB2CHostname = TenantName + ".b2clogin.com";

        /// <summary>
        /// Gets the public client application.
        /// </summary>
        /// <value>
        /// The public client application.
        /// </value>
        public static IPublicClientApplication PublicClientApp { get; private set; }
        /// <summary>
        /// Gets the client identifier.
        /// </summary>
        /// <value>
        /// The client identifier.
        /// </value>
        private static readonly string ClientId = System.Configuration.ConfigurationManager.AppSettings["ClientId"] ?? "your-client-id";
        /// <summary>
        /// Gets the redirect URI.
        /// </summary>
        /// <value>
        /// The redirect URI.
        /// </value>
        private static readonly string RedirectUri = "myapp://auth";

        /// <summary>
        /// Name of the policy sign up sign in.
        /// </summary>
        public static string PolicySignUpSignIn = "b2c_1_susi";
        /// <summary>
        /// Name of the policy edit profile.
        /// </summary>
        public static string PolicyEditProfile = "b2c_1_edit_profile";
        /// <summary>
        /// Name of the policy reset password.
        /// </summary>
        public static string PolicyResetPassword = "b2c_1_passreset";
        /// <summary>
        /// Name of the policy sign in.
        /// </summary>
        public static string PolicySignIn = "b2c_1_signin";
        /// <summary>
        /// Gets the api scopes.
        /// </summary>
        /// <value>
        /// The api scopes.
        /// </value>
        public static string[] ApiScopes = new string[] { "https://SampleB2CTenant.onmicrosoft.com/URIsrv/tasks.read" };

        /// <summary>
        /// Gets the name of the API endpoint.
        /// </summary>
        /// <value>
        /// The name of the API endpoint.
        /// </value>
        public static string ApiEndpoint = "http://localhost:5000/api/clinic/List";

        /// <summary>
        /// The authority base
        /// </summary>
        private static string AuthorityBase = System.Configuration.ConfigurationManager.AppSettings["AuthorityBase"] ?? $"https://{AzureAdB2CHostname}/tfp/{Tenant}/";

        /// <summary>
        /// Gets the authority sign up sign in.
        /// </summary>
        /// <value>
        /// The authority sign up sign in.
        /// </value>
        public static string AuthoritySignUpSignIn =  AuthorityBase + PolicySignUpSignIn;
        /// <summary>
        /// Gets the authority edit profile.
        /// </summary>
        /// <value>
        /// The authority edit profile.
        /// </value>
        public static string AuthorityEditProfile = AuthorityBase + PolicyEditProfile;
        /// <summary>
        /// Gets the authority reset password.
        /// </summary>
        /// <value>
        /// The authority reset password.
        /// </value>
        public static string AuthorityResetPassword = AuthorityBase + PolicyResetPassword;
        /// <summary>
        /// Gets the authority sign in.
        /// </summary>
        /// <value>
        /// The authority sign in.
        /// </value>
        public static string AuthoritySignIn = AuthorityBase + PolicySignIn;
        /// <summary>
        /// Initializes the static members of the <see cref="App"/> class.
        /// </summary>
        static App()
        {
            // The static constructor runs before any App member is first used, so PublicClientApp
            // is built and its cache bound before the login screen can request a token. The client
            // starts on the sign-in policy authority, so flows for the other policies must name
            // their own authority per request.
            PublicClientApp = PublicClientApplicationBuilder.Create(ClientId)
            .WithB2CAuthority(AuthoritySignIn)
            .WithRedirectUri(RedirectUri)
            .WithLogging((level, message, containsPii) =>
                {
                    // Only messages at Warning or above reach this callback, and PII logging is
                    // off, so containsPii is always false here. Output goes to the console, which
                    // a WPF app normally has none of.
                    Console.WriteLine($"MSAL {level} {message} ");
                }, LogLevel.Warning, false, true)
            .Build();

            // Binding the user token cache lets signed-in accounts persist across runs; without it
            // GetAccountsAsync starts empty on each launch and the user must sign in again.
            TokenCacheHelper.Bind(PublicClientApp.UserTokenCache);
        }
    }
}

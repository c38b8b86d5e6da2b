/*
 * Drives the login window: once the view loads, it signs the user in through an MSAL public
 * client, either silently with the single cached account or interactively. It reads user, clinic
 * and company IDs from the ID token claims and builds the EndpointFactory used for API calls. With
 * a signed-in user it fetches the clinic, loads shared lookup data into SharedData concurrently,
 * then opens the menu as a modal dialog and exits the process when that dialog closes. Most
 * failure paths show an error view and end the process through Close. A separate group of methods
 * keeps a JWT in the executable's appSettings and judges it by its expiry claim.
 */
using Caliburn.Micro;

using CalculationsService;

using SELRELIA.CommonViews.Classes;
using SELRELIA.CommonViews.Common;
using SELRELIA.CommonViews.ViewModels;
using SELRELIA.CommonViews.Views;
using SELRELIA.Library.Api;
using SELRELIA.Library.Classes;
using SELRELIA.Library.Services;
using SELRELIA.Views;

using PelleZo.ApiResponse;

using static Enums;

using Microsoft.Identity.Client;

using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.Globalization;
using System.IdentityModel.Tokens.Jwt;
using System.IO;
using System.Linq;
using System.Security.Claims;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;

using Task = System.Threading.Tasks.Task;

namespace SELRELIA.ViewModels
{
    /// <summary>
    /// A Caliburn.Micro conductor; the bound LoginView reads the notifying properties below, and
    /// GetView hands back that view when the menu is opened.
    /// </summary>
    public class LoginViewModel : Conductor<Object>
    {
        #region fields

        private Visibility _loader;
        private string _password, _username;
        private PelleZo.User user;
        private Visibility _passHintVisibilty, _unHintVisibility;
        /// <summary>
        /// Stays null until LoginUser obtains a token and builds the factory from it.
        /// </summary>
        private SELRELIA.Library.Api.EndpointFactory EF;
        private bool _loginButtonEnabled = true;
        /// <summary>
        /// Resolved against the process working directory at construction, so the logo path depends
        /// on where the application was started from.
        /// </summary>
        private string _logoSource = Directory.GetCurrentDirectory() + "\\Images\\LOGO.png";
        private string _errorMessage;
        private string _version;
        private string _appDataPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);

        private bool _signedInfo;

        #endregion

        #region Public Property

        /// <summary>
        /// Shown while lookup data loads; hidden in the constructor and again after LoadStaticData
        /// succeeds.
        /// </summary>
        public Visibility Loader
        {
            get { return _loader; }
            set
            {
                _loader = value;
                NotifyOfPropertyChange(() => Loader);
            }
        }
        public string LogoSource
        {
            get { return _logoSource; }
            set
            {
                _logoSource = value;
                NotifyOfPropertyChange(() => LogoSource);
            }
        }
        public string ErrorMessage
        {
            get { return _errorMessage; }
            set
            {
                _errorMessage = value;
                NotifyOfPropertyChange(() => ErrorMessage);
            }
        }
        public string Version
        {
            get { return _version; }
            set
            {
                _version = value;
                NotifyOfPropertyChange(() => Version);
            }
        }
        public Visibility PassHintVisibility
        {
            get
            {
                return _passHintVisibilty;
            }
            set
            {
                _passHintVisibilty = value;
                NotifyOfPropertyChange(() => PassHintVisibility);
            }
        }
        public Visibility UNHintVisibility
        {
            get
            {
                return _unHintVisibility;
            }
            set
            {
                _unHintVisibility = value;
                NotifyOfPropertyChange(() => UNHintVisibility);
            }
        }

        /// <summary>
        /// Pack URI pointing into the application's own resources.
        /// </summary>
        public string GifSource { get; } = "pack://application:,,,/Images/circle.gif";
        /// <summary>
        /// Starts collapsed; StartSpinner and StopSpinner switch it around the concurrent loads in
        /// LoadStaticData.
        /// </summary>
        private Visibility _isSpinningVisibility = Visibility.Collapsed;
        #endregion

        #region Loader

        /// <summary>
        /// Runs before the view exists: sets the version label, hides the loader, applies saved
        /// language and thread culture, then starts the updater.
        /// </summary>
        public LoginViewModel()
        {
            Version = AutoUpdaterCore.GetEntryAssemblyVersion().ToString();
            Loader = Visibility.Hidden;
            SetRegionalSettings();
            var url = ConfigurationManager.AppSettings["ServiceUrl"];
            CommonViews.Common.ImageManager.endpointFactory = EF;


            // Start the AutoUpdater once
            if (ConfigurationManager.AppSettings["DeveloperMode"] != "true")
            {
                // Reached only when DeveloperMode is not exactly "true"; the comparison is
                // case-sensitive and a missing key reads as null, so both still start the updater.
                // A failure is shown to the user and construction carries on.
                try
                {
                    AutoUpdaterCore.Start(ConfigurationManager.AppSettings["UpdateUrl"]);
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ShowErrorView(ex);
                }
            }
            // Temp image files are cleared on every start, whether or not the updater ran.
            CommonViews.Common.ImageManager.ClearImagesTempFiles();
        }

        #endregion

        #region Window Load

        /// <summary>
        /// Login starts only after the view has loaded, because the interactive prompt in NewLogin
        /// is parented on the window handle of Application.Current.MainWindow.
        /// </summary>
        protected override async void OnViewLoaded(Object view)
        {
            base.OnViewLoaded(view);
            await LoginUser();
        }

        #endregion

        #region Set Regional Settings
        private void SetRegionalSettings()
        {
            // Loads saved client settings and removes leftover OIJ and invoice files. The saved
            // language is an integer cast to LangIndex, and its enum name is what ChangeLanguage
            // receives; Enum.GetName yields null for a value outside the enum.
            ClientSettingsManager.LoadSettings();
            ClientSettingsManager.CleanOIJFiles();
            ClientSettingsManager.CleanInvoiceFiles();
            // Retrieve the saved language index
            LangIndex languageIndex = (LangIndex)ClientSettingsManager.ClientSettings.Language;

            // Call the ChangeLanguage method with the converted language code
            MenuViewModel.ChangeLanguage(System.Enum.GetName(typeof(LangIndex), languageIndex)); // Call the ChangeLanguage method to set the language
            // Independently of the chosen language, both the culture and the UI culture of the
            // current thread are fixed to de-CH, so number and date formatting on this thread
            // follow Swiss German rules.
            var culture = new CultureInfo("de-CH");
            var currentCulture = CultureInfo.CurrentCulture;
            System.Threading.Thread.CurrentThread.CurrentUICulture = culture;
            Thread.CurrentThread.CurrentCulture = culture;

        }
        #endregion

        #region Azure login

        /// <summary>
        /// Picks the sign-in path from the MSAL cache: more than one cached account clears all of
        /// them and prompts, exactly one is tried silently, and none prompts. An
        /// MsalUiRequiredException or any other exception also falls back to NewLogin. The outcome
        /// lands in the authResult field, which every later step reads.
        /// </summary>
        public async Task LoginUser()
        {
            // A fresh user object on every call, including reruns from the Enter key or from
            // NewLogin.
            user = new PelleZo.User();

            var app = App.PublicClientApp;

            try
            {
                IEnumerable<IAccount> accounts = await app.GetAccountsAsync();

                // Example: with two cached accounts both are removed before the interactive
                // prompt, so no cached account is picked without the user choosing.
                if (accounts.Count() > 1)
                {
                    foreach (var acc in accounts)
                    {
                        await app.RemoveAsync(acc);
                    }
                    await NewLogin(app);

                }

                else if (accounts.Count() == 1)
                {
                    // Silent acquisition with the only cached account; when a prompt is needed
                    // MSAL throws MsalUiRequiredException, which the catch below turns into an
                    // interactive login.
                    authResult = await app.AcquireTokenSilent(App.ApiScopes, accounts.FirstOrDefault()).ExecuteAsync();
                }
                else
                {
                    await NewLogin(app);
                }
            }
            catch (MsalUiRequiredException ex)
            {
                // If silent token acquisition fails, fall back to an interactive logins
                await NewLogin(app);
            }
            catch (Exception e)

            {
                await NewLogin(app);
            }
            try
            {

                // A null authResult means no token was obtained; Close then ends the process with
                // exit code 0.
                if (authResult != null)
                {
                    var username = authResult.Account.Username;
                    var handler = new JwtSecurityTokenHandler();
                    var jwtToken = authResult.IdToken;
                    // Claims come from the ID token, not the access token. Claim types are matched
                    // exactly, so a missing claim leaves the matching user field null.
                    var token = handler.ReadJwtToken(jwtToken);
                    user.Username = token.Claims.FirstOrDefault(c => c.Type == "Name")?.Value;
                    user.IdClinic = token.Claims.FirstOrDefault(c => c.Type == "extension_IdClinic")?.Value;
                    user.IdCompany = token.Claims.FirstOrDefault(c => c.Type == "extension_IdCompany")?.Value;
                    // The access token is the one API calls carry, both on the user object and in
                    // the request header set below.
                    user.Token = authResult.AccessToken;
                    user.Id = token.Claims.FirstOrDefault(c => c.Type == "oid")?.Value;
                    authResult.ExpiresOn.ToUniversalTime();
                    var url = ConfigurationManager.AppSettings["ServiceUrl"];
                    // The factory receives the MSAL app and scopes as well as the current token,
                    // and is then handed to ImageManager as well.
                    EF = new EndpointFactory(url, app, App.ApiScopes, authResult.AccessToken);
                    EF.ApiCallManager.SetRequestHeaderWithToken(authResult.AccessToken);
                    CommonViews.Common.ImageManager.endpointFactory = EF;
                    // Set last, only after the factory and the request header are in place; the
                    // clinic load below is gated on it.
                    _signedInfo = true;
                }
                else
                {
                    Close();
                }
            }


            catch (Exception ef)
            {
                ExceptionHelper.ShowErrorView(ef);
                Close();


            }


            // Start the Clinic form if the user is signed in
            ErrorMessage = "";
            // The clinic is looked up by the IdClinic claim. A null clinic skips data loading and
            // the menu, leaving the login window open.
            if (_signedInfo)
            {
                try
                {
                    SharedData.CurrentUser = user;
                    Clinic Clinic = await EF.ClinicEndpoint.GetClinicById(user.IdClinic);
                    if (Clinic != null)
                    {
                        SharedData.SetSelectedClinic(Clinic);
                        // Lookup data is awaited in full before the menu is created.
                        await LoadStaticData(Clinic);
                        StartMenuView(EF, Clinic);


                    }

                }
                catch (Exception ex) {

                    ExceptionHelper.ShowErrorView(ex);
                    Close();
                }
            }


        }
        /// <summary>
        /// Interactive sign-in with an account picker, parented on the main window. A cancel
        /// reported by MSAL as "authentication_canceled" ends the process without a message; other
        /// MSAL client errors show a modal ErrorView and then end it.
        /// </summary>
        private async Task NewLogin(IPublicClientApplication app)
        {

            try
            {
                authResult = await app.AcquireTokenInteractive(App.ApiScopes)
                .WithParentActivityOrWindow(new WindowInteropHelper(Application.Current.MainWindow).Handle)
                .WithPrompt(Prompt.SelectAccount)
                .ExecuteAsync();
            }
            catch (MsalClientException msal)
            {
                if (msal.ErrorCode == "authentication_canceled")
                {
                    Close();
                }
                else
                {
                    var view = new ErrorView();
                    var context = new ErrorViewModel(EF, "Error", "An error occurred during authentication317!", msal);
                    ViewModelBinder.Bind(context, view, null);
                    view.ShowDialog();
                    Close();
                }
            }
            catch (Exception exe)
            {
                // A failure whose message contains this German cancellation text restarts the
                // whole LoginUser flow instead of exiting. Any other failure shows the error view,
                // reports through ExceptionHelper as well, and exits.
                if (exe.Message.Contains("Der Benutzer hat die Eingabe von Informationen zur Identitätsüberprüfung abgebrochen"))
                {
                    await LoginUser();
                }
                else
                {
                    var view = new ErrorView();
                    var context = new ErrorViewModel(EF, "Error", "An unexpected error occurred 323:", exe);
                    ViewModelBinder.Bind(context, view, null);
                    view.ShowDialog();
                    ExceptionHelper.ShowErrorView(exe);
                    Close();
                }
            }
        }

        #region Token Validation

        /// <summary>
        /// Validity is judged only by the exp claim of the token stored under the Token app
        /// setting: it holds while the current UTC time is earlier than exp. A missing setting, an
        /// unreadable token, or an exp that is absent or non-numeric all count as invalid.
        /// </summary>
        public bool IsTokenValid()
        {

            var Token = GetTokenInfo(ConfigurationManager.AppSettings["Token"]);
            return Token.ExpireTime.HasValue && DateTimeOffset.UtcNow < Token.ExpireTime.Value;

        }
        /// <summary>
        /// Returns (null, null) for text the handler cannot read as a JWT, and also after a parse
        /// failure, which is first shown in an error view. The token is only read; its signature is
        /// not checked.
        /// </summary>
        public (DateTimeOffset? ExpireTime, PelleZo.User User) GetTokenInfo(string token)
        {
            try
            {
                var handler = new JwtSecurityTokenHandler();
                if (handler.CanReadToken(token))
                {
                    var jwtToken = handler.ReadJwtToken(token);
                    Claim expClaim = jwtToken.Claims.FirstOrDefault(c => c.Type == "exp");
                    DateTimeOffset? expirationTime = null;
                    if (expClaim != null)
                    {
                        // exp is Unix time in seconds; for example a value of 3600 becomes one
                        // hour after the epoch, in UTC. A non-numeric value leaves the expiry
                        // null.
                        if (long.TryParse(expClaim.Value, out long expSeconds))
                        {
                            expirationTime = DateTimeOffset.FromUnixTimeSeconds(expSeconds);
                        }
                    }
                    // A user built from the claims alone; its Token is not set here.
                    PelleZo.User user = new()
                    {
                        Username = jwtToken.Claims.FirstOrDefault(c => c.Type == "name")?.Value,
                        IdClinic = jwtToken.Claims.FirstOrDefault(c => c.Type == "extension_IdClinic")?.Value,
                        IdCompany = jwtToken.Claims.FirstOrDefault(c => c.Type == "extension_IdCompany")?.Value,
                        Id = jwtToken.Claims.FirstOrDefault(c => c.Type == "oid")?.Value,
                    };

                    return (expirationTime, user);
                }

                return (null, null);
            }
            catch (Exception ex)

            {
                var view = new ErrorView();
                var context = new ErrorViewModel(EF, "Error", "An unexpected error occurred 376:", ex);
                ViewModelBinder.Bind(context, view, null);
                view.ShowDialog();
                ExceptionHelper.ShowErrorView(ex);
                return (null, null);
            }
        }

        #endregion

        #region Passwort Verschlüsselung
        /// <summary>
        /// Replaces the Token entry in the executable's config file and saves it. Removing before
        /// adding leaves a single value under the key, and RefreshSection makes the next
        /// ConfigurationManager.AppSettings read return the new token rather than the cached
        /// section.
        /// </summary>
        public void SaveTokenAndClaims(string token, PelleZo.User user)
        {
            DateTimeOffset ExpirationDate = DateTimeOffset.UtcNow.AddDays(6);

            var config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            config.AppSettings.Settings.Remove("Token");
            config.AppSettings.Settings.Add("Token", token);
            config.Save(ConfigurationSaveMode.Modified);
            ConfigurationManager.RefreshSection("appSettings");
        }
        /// <summary>
        /// On an expired or unreadable stored token it deletes the entry through LogoutUser and
        /// returns false with both outputs null. Otherwise it returns the stored token and the user
        /// parsed from its claims, parsing the token a second time after IsTokenValid.
        /// </summary>
        public bool TryGetValidTokenAndClaims(out string token, out PelleZo.User user)
        {
            user = new PelleZo.User();
            token = ConfigurationManager.AppSettings["Token"];
            if (!IsTokenValid())
            {
                LogoutUser();
                user = null;
                token = null;
                return false;
            }
            user = GetTokenInfo(token).User;
            return true;

        }

        #endregion



        /// <summary>
        /// Removes only the stored token entry; the MSAL account cache and the data already in
        /// SharedData stay as they are.
        /// </summary>
        public void LogoutUser()
        {
            var config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            config.AppSettings.Settings.Remove("Token");
            config.Save(ConfigurationSaveMode.Modified);
            ConfigurationManager.RefreshSection("appSettings");
        }

        /// <summary>
        /// Holds the last successful MSAL result across calls; both LoginUser and NewLogin write
        /// it.
        /// </summary>
        private AuthenticationResult authResult;
        #endregion

        #region Close Application

        /// <summary>
        /// Ends the whole process with exit code 0, not just this window, so no code after a Close
        /// call runs.
        /// </summary>
        public void Close()
        {
            Environment.Exit(0);
        }

        #endregion

        #region Key Pressed

        /// <summary>
        /// Enter reruns the full LoginUser flow, including the account checks and a possible
        /// prompt.
        /// </summary>
        public async Task KeyPressed(object sender, KeyEventArgs e)
        {
            // Check if the pressed key is Enter
            if (e.Key == Key.Enter)
            {
                await LoginUser();
            }
        }

        #endregion

        #region Open MenüView

        /// <summary>
        /// Builds and binds the menu for this user and clinic, closes the login view, then shows
        /// the menu modally. ShowDialog returns only when the menu closes, after which the process
        /// exits. Any exception in these steps is reported and the process keeps running.
        /// </summary>
        private void StartMenuView(EndpointFactory endpointFactory, Clinic clinic)
        {
            try
            {
                var context = new MenuViewModel(endpointFactory, user, clinic);
                var view = new MenuView();

                ViewModelBinder.Bind(context, view, null);

                // Set MaxHeight property with maximized screen height
                view.MaxHeight = SystemParameters.MaximizedPrimaryScreenHeight;
                // The login window is closed before ShowDialog, so only the menu remains open
                // while it runs.
                LoginView login = GetView() as LoginView;
                login.Close();
                view.ShowDialog();
                Close();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ShowErrorView(ex);
            }


        }

        #endregion

        #region Load Staic Data
        /// <summary>
        /// Awaits one loader and returns its name with the elapsed wall-clock time. With no catch
        /// here, a failing loader faults the returned task and its timing is not returned.
        /// </summary>
        private async System.Threading.Tasks.Task<(string TaskName, TimeSpan Duration)> RunTaskWithTiming(Func<Task> taskFactory, string taskName)
        {
            var stopwatch = Stopwatch.StartNew();
            await taskFactory();
            stopwatch.Stop();
            return (taskName, stopwatch.Elapsed);
        }
        /// <summary>
        /// Sets up shared services for the clinic, then loads the lookup lists. Each
        /// RunTaskWithTiming call starts its loader while the list is being built, so the loaders
        /// run concurrently and WhenAll only collects them. LoadStandardMessages runs alone
        /// afterwards, once every other loader has finished. Any exception is shown and the process
        /// exits.
        /// </summary>
        public async Task LoadStaticData(Clinic clinic)
        {
            try
            {


                var overallStopwatch = Stopwatch.StartNew();
                var settingsTask = Stopwatch.StartNew();

                SharedData.CalculationsManager = new CalculationsService.CalculationsManager();
                SharedData.BookingFactory = new BookingFactory();
                // When the clinic has no language id, 2 is used; LoadArticles below applies the
                // same fallback.
                SharedData.SetLanguage(SharedData.SelectedClinic.IdLanugage ?? 2);
                SharedData.SetCompany(SharedData.CurrentUser.IdCompany);
                settingsTask.Stop();

                Loader = Visibility.Visible;
                // The people loader is registered as a lazy value and its Value is read here if
                // not yet created, before the concurrent batch, which also calls LoadPeople.
                SharedData.InitializePeopleLoader(() => SharedData.LoadPeople(this.EF));
                if (!SharedData.LazyPeopleLoader.IsValueCreated)
                    {
                        var returnValue = SharedData.LazyPeopleLoader.Value;
                    }
                   

                var tasksWithTiming = new List<System.Threading.Tasks.Task<(string TaskName, TimeSpan Duration)>>
                {
                    // All loaders share EF; the user ids come from the token claims, so a null
                    // IdCompany or IdClinic is passed on as null.
                    RunTaskWithTiming(() => SharedData.LoadUserClinic(EF, user.IdCompany), "LoadUserClinic"),

                    RunTaskWithTiming(() => SharedData.LoadPeople(EF), "LoadPeople"),
                    RunTaskWithTiming(() => SharedData.LoadCountries(EF), "LoadCountries"),
                    RunTaskWithTiming(() => SharedData.LoadSalutations(EF), "LoadSalutation"),
                    RunTaskWithTiming(() => SharedData.LoadLanguages(EF), "LoadLanguages"),
                    RunTaskWithTiming(() => SharedData.LoadPractitioners(EF, user.IdClinic), "LoadPractitioners"),
                    RunTaskWithTiming(() => SharedData.LoadCompanyPractitioners(EF), "LoadCompanyPractitioners"),
                    RunTaskWithTiming(() => SharedData.LoadActivePractitioners(EF, user.IdClinic), "LoadActivePractitioners"),
                    RunTaskWithTiming(() => SharedData.LoadTextPlaceHolders(EF), "LoadTextPlaceHolders"),

                    RunTaskWithTiming(() => SharedData.LoadArtMainGroups(EF), "LoadArtMainGroups"),

                    RunTaskWithTiming(() => SharedData.LoadArtGroups(EF), "LoadArtGroups"),

                    RunTaskWithTiming(() => SharedData.LoadCustomArtMainGroups(EF), "LoadCustomArtMainGroups"),

                    RunTaskWithTiming(() => SharedData.LoadCustomArtGroups(EF), "LoadCustomArtGroups"),

                     RunTaskWithTiming(() => SharedData.LoadTreatmentSetGroups(EF), "LoadTreatmentSetGroups"),
                    RunTaskWithTiming(() => SharedData.LoadTreatmentSetSubGroups(EF), "LoadTreatmentSetSubGroups"),
                    RunTaskWithTiming(() => SharedData.LoadMessageCategories(EF), "LoadMessageCategories"),
                    RunTaskWithTiming(() => SharedData.LoadArticles(EF,clinic.IdLanugage ?? 2,user.IdClinic), "LoadArticles"),


                    RunTaskWithTiming(() => SharedData.LoadPrices(EF), "LoadPrices"),
                    RunTaskWithTiming(() => SharedData.LoadArtCatalogs(EF), "LoadArtCatalogs"),
                    RunTaskWithTiming(() => SharedData.LoadDataOwnerCollection(EF), "LoadDataOwnerCollection"),
                    RunTaskWithTiming(() => SharedData.LoadTarifTypes(EF), "LoadTarifTypes"),
                    RunTaskWithTiming(() => SharedData.LoadTarifModes(EF), "LoadTarifModes"),
                    RunTaskWithTiming(() => SharedData.LoadTreatmentTitles(EF), "LoadTreatmentTitles"),
                    RunTaskWithTiming(() => SharedData.LoadTreatmentStatusList(EF), "LoadTreatmentStatusList"),
                    RunTaskWithTiming(() => SharedData.LoadInvoiceStatusList(EF), "LoadInvoiceStatusList"),
                    RunTaskWithTiming(() => SharedData.LoadPatientStatusList(EF), "LoadPatientStatusList"),
                    RunTaskWithTiming(() => SharedData.LoadCompanyTypes(EF), "LoadCompanyTypes"),
                    RunTaskWithTiming(() => SharedData.LoadMhGroups(EF), "LoadMhGroups"),
                    RunTaskWithTiming(() => SharedData.LoadMhSubgroups(EF), "LoadMhSubgroups"),
                    RunTaskWithTiming(() => SharedData.LoadClinicAcceptorCompanies(EF), "LoadClinicAcceptorCompanies"),
                    RunTaskWithTiming(() => SharedData.LoadAcceptorCompanyTypes(EF), "LoadAcceptorCompanyTypes"),
                    RunTaskWithTiming(() => SharedData.LoadRepeatingTimes(EF), "LoadRepeatingTimes"),
                    RunTaskWithTiming(() => SharedData.LoadLaboratories(EF), "LoadLaboratories"),
                    RunTaskWithTiming(() => SharedData.LoadMhCategories(EF), "LoadMhCategories"),

                    RunTaskWithTiming(() => SharedData.LoadAgendaRemarkTypes(EF), "LoadAgendaRemarkTypes"),
                    RunTaskWithTiming(() => SharedData.LoadAccountCodes(EF), "LoadAccountCodes"),
                    RunTaskWithTiming(() => SharedData.LoadBookingAccounts(EF), "LoadBookingAccounts"),
                    RunTaskWithTiming(() => SharedData.LoadMessageTypes(EF), "LoadMessageTypes"),
                    RunTaskWithTiming(() => SharedData.LoadBookingAccountsAdditional(EF), "LoadBookingAccountsAdditional"),
                    RunTaskWithTiming(() => SharedData.LoadBookingCases(EF), "LoadBookingCases"),
                };

                // The spinner is visible during the batch; on failure the catch exits before
                // StopSpinner runs.
                StartSpinner();
                // WhenAll waits for every task. If any of them fails, the first exception is
                // rethrown here, and the catch shows the error and ends the process.
                var results = await Task.WhenAll(tasksWithTiming);
                StopSpinner();
                await SharedData.LoadStandardMessages(EF);


                // The loader overlay is hidden only on the success path; on failure the process
                // exits while it is still shown.
                Loader = Visibility.Hidden;

                overallStopwatch.Stop();
               


                foreach (var result in results)
                {
                }
            }
            catch (Exception e)
            {
                ExceptionHelper.ShowErrorView(e);
                Close();
            }
        }
        
        public Visibility IsSpinningVisibility
        {
            get { return _isSpinningVisibility; }
            set
            {
                _isSpinningVisibility = value;
                NotifyOfPropertyChange(() => IsSpinningVisibility);
            }
        }
        private Grid _spinnerGrid;

        public Grid SpinnerGrid
        {
            get { return _spinnerGrid; }
            set
            {
                _spinnerGrid = value;
                NotifyOfPropertyChange(() => SpinnerGrid);
            }
        }
        /// <summary>
        /// Background thread started when the spinner grid loads; RefreshData sleeps in 60-second
        /// steps and never returns.
        /// </summary>
        private Thread RefreshThread;
        public void RefreshData()
        {
            while (true)
            {
                Thread.Sleep(60000);
            }
        }
        /// <summary>
        /// Keeps a reference to the loaded grid and starts a background thread. Each load event
        /// starts a new thread, so a grid loaded twice leaves two sleeping threads.
        /// </summary>
        public void SpinnerGridLoaded(Grid gr, EventArgs args)
        {
            try
            {
                SpinnerGrid = gr;
                RefreshThread = new Thread(RefreshData);
                // Set IsBackground to "true" to ensure the thread is stopped when the process exits
                RefreshThread.IsBackground = true;
                RefreshThread.Start();
            }
            catch (Exception ex)
            {
                var view = new ErrorView();
                var context = new ErrorViewModel(EF, "Error", "Please try again later!", ex);

                ViewModelBinder.Bind(context, view, null);
            }
        }

        /// <summary>
        /// Paired with StopSpinner around the WhenAll in LoadStaticData.
        /// </summary>
        public void StartSpinner()
        {

            IsSpinningVisibility = Visibility.Visible;
        }

        /// <summary>
        /// Collapsed rather than Hidden, matching the initial value of the field.
        /// </summary>
        public void StopSpinner()
        {
            IsSpinningVisibility = Visibility.Collapsed;
        }
        #endregion
    }
}

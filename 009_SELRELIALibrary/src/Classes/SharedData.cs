/*
 * Holds application-wide state in static properties: the signed-in context (user, company and
 * language ids, selected clinic), flags that raise change events, and cached lookup lists. The
 * Load methods fill these lists from the endpoints reached through the EndpointFactory passed to
 * them. Each Load method awaits one endpoint call (two in LoadTreatmentStatusList) and replaces
 * the whole property with the result, so readers see whatever was loaded last. Several loaders
 * read IdLanguage, IdCompany or SelectedClinic, so the matching Set methods must run before them,
 * and LoadStandardMessages relies on MessageCategories already being loaded. SignalR subscribes to
 * live person changes, which reload People and then raise ReloadPerson.
 */
using Caliburn.Micro;
using SELRELIA.Library.Api;
using SELRELIA.Library.Utils;
using PelleZo;
using PelleZo.ApiResponse;
using Microsoft.AspNetCore.SignalR.Client;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;


namespace SELRELIA.Library.Classes
{
    public static class SharedData
    {
        private static Employee _advanceMode;
        private static bool _allowedBaseTables;
        private static bool _isAdmin;
        /// <summary>
        /// Backing field for LazyPeopleLoader, assigned only by InitializePeopleLoader.
        /// </summary>
        private static Lazy<Task<List<Person>>> _lazyPeopleLoader;

 
        /// <summary>
        /// Raised after a live person change has reloaded People, carrying the fresh list and the
        /// changed person; it is not raised if the reload throws.
        /// </summary>
        public static event Action<List<Person>, Person> ReloadPerson;

        public static EndpointFactory EndpointFactory { get; set; }

        /// <summary>
        /// Connects the live update service and then subscribes to its PersonChanged event; each
        /// call adds one more subscription, so calling it twice makes every change reload People
        /// twice.
        /// </summary>
        public static async Task SignalR(SELRELIA.Library.Services.LiveUpdateService liveUpdateService)
        {
            // The continuation only reads task.Exception and does not rethrow, so a failed Connect
            // still completes this await normally and the subscription below still happens.
            await liveUpdateService.Connect().ContinueWith(task =>
            {
                if (task.Exception != null) // Check if a task is successful
                {
                    var exception = task.Exception; // Get the complete error

                }
            });
            liveUpdateService.PersonChanged += LiveUpdateService_PersonChanged;
        }
        /// <summary>
        /// Runs as an async void event handler, so nothing awaits it; it reloads People through the
        /// factory carried by the event rather than the static EndpointFactory property, and passes
        /// the changed person on as received.
        /// </summary>
        private static async void LiveUpdateService_PersonChanged(string ConnID, EndpointFactory endpointFactory, Person person)
        {
            try
            {
                await LoadPeople(endpointFactory);
            }
            catch (Exception)
            {
                // Any failure while reloading ends here: returning keeps the exception from
                // escaping the async void handler and skips ReloadPerson, and People keeps its
                // previous list because the assignment in LoadPeople never ran.
                return;
            }
            // People was just reassigned by LoadPeople, so subscribers receive the list fetched
            // for this change.
            ReloadPerson?.Invoke(People, person);
        }

        public static CalculationsService.CalculationsManager CalculationsManager { get; set; }
        public static CalculationsService.BookingFactory BookingFactory { get; set; }
        public static User CurrentUser { get; set; }
        public static List<Clinic> UserClinics { get; set; }
        public static List<Person> People { get; set; }
        public static List<Salutation> Salutations { get; set; }
        public static List<Country> Countries { get; set; }
        public static List<Employee> CompanyPractitioners { get; set; }
        public static List<Employee> AllEmployees { get; set; }
        public static List<Employee> ActivePractitioners { get; set; }
        public static List<Employee> ActiveEmployees { get; set; }
        public static BindableCollection<Employee> PractitionersBcol { get; set; }
        public static List<Language> Languages { get; set; }
        public static List<TextPlaceHolder> TextPlaceHolders { get; set; }
        public static List<DataOwner> DataOwnerCollection { get; set; }
        public static Clinic SelectedClinic { get; set; }
        public static Employee SelectedAgendaPractitioner { get; set; }
        public static List<ArticleMainGroup> ArtMainGroups { get; set; }
        public static List<ArticleGroup> ArtGroups { get; set; }
        public static List<CustomArticleMainGroup> CustomArtMainGroups { get; set; }
        public static List<CustomArticleGroup> CustomArtGroups { get; set; }
        public static List<TreatmentSetGroup> TreatmentSetGroups { get; set; }
        public static List<TreatmentSetSubGroup> TreatmentSetSubGroups { get; set; }
        public static List<TreatmentSet> TreatmentSets { get; set; }
        public static List<ClinicTreatmentTitle> ClinicTreatmentTitles { get; set; }
        public static List<AcceptorCompanyType> CompanyTypes { get; set; }
        public static List<TreatmentStatus> TreatmentStatuses { get; set; }
        public static List<CostEstimateStatus> CostEstimateStatuses { get; set; }
        public static List<InvoiceStatus> InvoiceStatuses { get; set; }
        public static List<PatientStatus> PatientStatuses { get; set; }
        public static List<Article> ArticlesOfficial { get; set; }
        public static List<Article> ArticlesCustom { get; set; }
        public static List<Article> Articles { get; set; }
        public static List<ArticlePrice> Prices { get; set; }
        public static List<ClinicMHToolboxGroup> MhGroups { get; set; }
        public static List<ClinicMHToolboxItem> MhSubgroups { get; set; }
        public static List<MessageCategory> MessageCategories { get; set; }
        public static List<MHCategory> MhCategories { get; set; }
        public static List<ClinicMessageStandardText> StandardMessages { get; set; }
        public static List<ArticleCatalog> ArticleCatalogs { get; set; }
        public static List<Laboratory> Laboratories { get; set; }
        public static List<TariffType> TariffTypes { get; set; }
        public static List<TariffMode> TariffModes { get; set; }
        public static List<AccountCode> AccountCodes { get; set; }
        public static List<ClinicBookingAccount> ClinicBookingAccounts { get; set; }
        public static List<ClinicBookingAccount> ClinicBookingAccountsAdditional { get; set; }
        public static List<ClinicAcceptorCompany> ClinicAcceptorCompanies { get; set; }
        public static List<AcceptorCompanyType> AcceptorCompanyTypes { get; set; }
        public static List<MessageType> MessageTypes { get; set; }
        public static List<BookingCase> BookingCases { get; set; }
        /// <summary>
        /// Read at call time by the loaders that translate with the user's language (salutations,
        /// languages, placeholders, message categories, acceptor company types, booking cases); the
        /// other translated loaders use the selected clinic's language instead.
        /// </summary>
        public static int IdLanguage { get; set; }
        /// <summary>
        /// Read by LoadPeople, so SetCompany must run before any person load, including the reload
        /// triggered by a live change.
        /// </summary>
        public static string IdCompany { get; set; }
        public static event Action AdvanceModeChanged;
        /// <summary>
        /// Raises AdvanceModeChanged only when the new value differs under !=, so assigning the
        /// current value again raises nothing.
        /// </summary>
        public static Employee AdvanceMode
        {
            get => _advanceMode;
            set
            {
                if (_advanceMode != value)
                {
                    _advanceMode = value;
                    AdvanceModeChanged?.Invoke();
                }
            }
        }
        public static List<RepeatingTime> RepeatingTimes { get; set; }
        public static List<AgendaRemarkType> AgendaRemarkTypes { get; set; }

        /// <summary>
        /// Going through the AdvanceMode property rather than the field keeps the change event
        /// firing.
        /// </summary>
        public static void SetAdvanceMode(Employee c)
        {
            AdvanceMode = c;
        }
        /// <summary>
        /// Same change-only pattern as AdvanceMode, but this event is an EventHandler raised with a
        /// null sender and EventArgs.Empty, since a static class has no instance to pass.
        /// </summary>
        public static bool AllowedBaseTabels
        {
            get => _allowedBaseTables;
            set
            {
                if (_allowedBaseTables != value)
                {
                    _allowedBaseTables = value;
                    OnAllowedBaseTabelsChanged();
                }
            }
        }
        public static event EventHandler AllowedBaseTabelsChanged;
        private static void OnAllowedBaseTabelsChanged()
        {
            AllowedBaseTabelsChanged?.Invoke(null, EventArgs.Empty);
        }
        public static void SetAllowedBaseTabels(bool c)
        {
            AllowedBaseTabels = c;
        }
        public static event Action IsAdminChanged;
        /// <summary>
        /// Raises IsAdminChanged only on an actual flip, so setting true twice in a row raises it
        /// once.
        /// </summary>
        public static bool IsAdmin
        {
            get => _isAdmin;
            set
            {
                if (_isAdmin != value)
                {
                    _isAdmin = value;
                    IsAdminChanged?.Invoke();
                }
            }
        }
        public static void SetIsAdmin(bool c)
        {
            IsAdmin = c;
        }
        public static void SetSelectedClinic(Clinic c)
        {
            SelectedClinic = c;
        }
        public static void SetLanguage(int id)
        {
            IdLanguage = id;
        }
        public static void SetCompany(string id)
        {
            IdCompany = id;
        }
        /// <summary>
        /// Takes the company id as an argument instead of reading IdCompany.
        /// </summary>
        public static async Task LoadUserClinic(EndpointFactory endpointFactory, string idCompany)
        {
            UserClinics = await endpointFactory.CompanyEndpoint.GetClinicsByCompany(idCompany);
        }

        public static async Task LoadSalutations(EndpointFactory endpointFactory)
        {
            Salutations = await endpointFactory.SalutationEndpoint.GetAllSalutationsTranslated(IdLanguage);

            }
        public static async Task LoadCountries(EndpointFactory endpointFactory)
        {
            Countries = await endpointFactory.RegionEndpoint.GetAllCountries();
            // ExtendByFlagPath returns a list that replaces the fetched one, so between these two
            // statements Countries holds the raw list.
            Countries = Countries.ExtendByFlagPath();

        }
        public static async Task LoadLanguages(EndpointFactory endpointFactory)
        {
            Languages = await endpointFactory.LanguageEndpoint.GetAllLanguages(IdLanguage);
        }
        /// <summary>
        /// Returns the same list it stores, so callers can await the result directly instead of
        /// reading People afterwards.
        /// </summary>
        public static async Task<List<Person>> LoadPeople(EndpointFactory endpointFactory)
        {
            People = await endpointFactory.CompanyEndpoint.GetAllPersons(IdCompany);
            return People;
        }
        public static int GetMaxPeopleNo()
        {
            // Needs People loaded. An empty list yields 0; otherwise Aggregate keeps the person
            // with the larger PersonNo pairwise, so numbers 3, 7, 5 give 7, and on a tie either
            // person carries the same number.
            int maxNo = !People.Any() ? 0 : People.Aggregate((p1, p2) => p1.PersonNo > p2.PersonNo ? p1 : p2).PersonNo;
            return maxNo;
        }
        public static async Task LoadCompanyTypes(EndpointFactory endpointFactory)
        {
            // Uses the selected clinic's language, falling back to 2 when the clinic has none,
            // whereas LoadAcceptorCompanyTypes calls the same endpoint with IdLanguage.
            CompanyTypes = await endpointFactory.ClinicAcceptorCompanyEndpoint.GetAllAcceptorCompanyTypeTranslated(SelectedClinic.IdLanugage.GetValueOrDefault(2));
        }
        /// <summary>
        /// Fills AllEmployees with the result of the clinic practitioner query.
        /// </summary>
        public static async Task LoadPractitioners(EndpointFactory endpointFactory, string idClinic)
        {
            AllEmployees = await endpointFactory.PractitionerEndpoint.GetAllPractitionersFromClinic(idClinic);
        }
        public static async Task LoadCompanyPractitioners(EndpointFactory endpointFactory)
        {
            CompanyPractitioners = await endpointFactory.PractitionerEndpoint.GetAllPractitionersFromCompany(SelectedClinic.IdCompany);
        }
        public static async Task LoadActivePractitioners(EndpointFactory endpointFactory, string idClinic)
        {
            ActivePractitioners = await endpointFactory.PractitionerEndpoint.GetActivePractitionersOnlyForClinic(idClinic);
            // A new BindableCollection is built on every load, so views bound to the previous
            // instance keep showing the old items.
            PractitionersBcol = new BindableCollection<Employee>(ActivePractitioners);
        }
        public static async Task LoadAllActiveEmployees(EndpointFactory endpointFactory, string idClinic)
        {
            ActiveEmployees = await endpointFactory.PractitionerEndpoint.GetAllActiveEmployeesForClinic(idClinic);
        }
        public static async Task LoadTextPlaceHolders(EndpointFactory endpointFactory)
        {
            TextPlaceHolders = await endpointFactory.MessagesEndPoint.GetTextPlaceHoldersTranslated(IdLanguage);
        }
        public static async Task LoadDataOwnerCollection(EndpointFactory endpointFactory)
        {
            DataOwnerCollection = await endpointFactory.MessagesEndPoint.GetAllDataOwner();
        }
        public static async Task LoadArtMainGroups(EndpointFactory endpointFactory)
        {
            ArtMainGroups = await endpointFactory.ArticleGroupEndPoint.GetAllArticleMainGroups();
        }
        public static async Task LoadArtGroups(EndpointFactory endpointFactory)
        {
            ArtGroups = await endpointFactory.ArticleGroupEndPoint.GetAllArticleGroups();
        }
        public static async Task LoadCustomArtMainGroups(EndpointFactory endpointFactory)
        {

            // Reads SelectedClinic, so without a selected clinic the returned task faults with a
            // NullReferenceException; the same holds for every loader here that reads
            // SelectedClinic.
            CustomArtMainGroups = await endpointFactory.ArticleGroupEndPoint.GetCustomArticleMainGroupByIdClinic(SelectedClinic.IdClinic);
        }
        public static async Task LoadCustomArtGroups(EndpointFactory endpointFactory)
        {
            CustomArtGroups = await endpointFactory.ArticleGroupEndPoint.GetCustomArticleGroup(Classes.SharedData.SelectedClinic.IdClinic);
        }
        public static async Task LoadTreatmentSetGroups(EndpointFactory endpointFactory)
        {
            TreatmentSetGroups = await endpointFactory.TreatmentSetEndpoint.GetAllTreatmentSetGroups();
        }
        public static async Task LoadTreatmentSetSubGroups(EndpointFactory endpointFactory)
        {
            TreatmentSetSubGroups = await endpointFactory.TreatmentSetEndpoint.GetAllTreatmentSetSubGroups();
        }
        public static async Task LoadTreatmentSets(EndpointFactory endpointFactory)
        {
            TreatmentSets = await endpointFactory.TreatmentSetEndpoint.GetAllTreatmentSets();
        }
        public static async Task LoadTreatmentTitles(EndpointFactory endpointFactory)
        {
            ClinicTreatmentTitles = await endpointFactory.ClinicTreatmentTitleEndpoint.GetAllByIdClinic(SelectedClinic.IdClinic);
        }
        public static async Task LoadTreatmentStatusList(EndpointFactory endpointFactory)
        {
            // Makes two sequential requests with the same language id; if the first fails,
            // CostEstimateStatuses is left unchanged.
            TreatmentStatuses = await endpointFactory.TreatmentEndpoint.GetAllStatusTranslated(Classes.SharedData.SelectedClinic.IdLanugage.GetValueOrDefault(2));
            CostEstimateStatuses = await endpointFactory.TreatmentEndpoint.GetAllCEStatusTranslated(Classes.SharedData.SelectedClinic.IdLanugage.GetValueOrDefault(2));
        }
        public static async Task LoadInvoiceStatusList(EndpointFactory endpointFactory)
        {
            InvoiceStatuses = await endpointFactory.InvoiceEndpoint.GetAllStatusTranslated(SelectedClinic.IdLanugage.GetValueOrDefault(2));
        }
        public static async Task LoadPatientStatusList(EndpointFactory endpointFactory)
        {
            PatientStatuses= await endpointFactory.PersonEndpoint.GetAllStatusTranslated(Classes.SharedData.SelectedClinic.IdLanugage.GetValueOrDefault(2));
        }
        public static async Task LoadArtCatalogs(EndpointFactory endpointFactory)
        {
            ArticleCatalogs = await endpointFactory.ArticleEndPoint.GetArticlesCatalogs();
        }
        public static async Task LoadLaboratories(EndpointFactory endpointFactory)
        {

            Laboratories = await endpointFactory.LaboratoryEndpoint.GetByIdCompany(SelectedClinic.IdCompany);

        }
        public static async Task LoadTarifTypes(EndpointFactory endpointFactory)
        {
            TariffTypes = await endpointFactory.TreatmentEndpoint.GetAllTariffTypes();
        }
        public static async Task LoadAccountCodes(EndpointFactory endpointFactory)
        {
            AccountCodes = await endpointFactory.AccountEndpoint.GetAccountCodeTranslated(Classes.SharedData.SelectedClinic.IdLanugage.GetValueOrDefault(2));
        }
        public static async Task LoadBookingAccounts(EndpointFactory endpointFactory)
        {
            ClinicBookingAccounts = await endpointFactory.ClinicBookingAccountEndpoint.GetByIdClinicExtended(SelectedClinic.IdClinic);

        }
        public static async Task LoadBookingAccountsAdditional(EndpointFactory endpointFactory)
        {
            ClinicBookingAccountsAdditional = await endpointFactory.ClinicBookingAccountEndpoint.GetClinicBookingAccountsByIdClinicAdditional(SelectedClinic.IdClinic);

        }
        public static async Task LoadTarifModes(EndpointFactory endpointFactory)
        {
            TariffModes = await endpointFactory.TreatmentEndpoint.GetAllTariffModes();
        }
        /// <summary>
        /// Takes the language and clinic ids as arguments instead of reading IdLanguage or
        /// SelectedClinic.
        /// </summary>
        public static async Task LoadArticles(EndpointFactory endpointFactory, int idLanguage, string idClinic)
        {
            Articles = await endpointFactory.ArticleEndPoint.GetArticles(idLanguage, idClinic);
            // ArticlesCustom is the subset of the loaded articles whose catalog id is 6; a null
            // catalog id becomes 0 and is left out.
            ArticlesCustom = Articles.Where(a => a.IdArticleCatalog.GetValueOrDefault() == 6).ToList();
        }
        public static async Task LoadPrices(EndpointFactory endpointFactory)
        {

            Prices = await endpointFactory.ArticleEndPoint.GetArticlesPrices();
        }
        public static async Task LoadMessageCategories(EndpointFactory endpointFactory)
        {
            MessageCategories = await endpointFactory.MessagesEndPoint.GetMessageCategoryTranslated(IdLanguage);
        }
        public static async Task LoadStandardMessages(EndpointFactory endpointFactory)
        {
            StandardMessages = await endpointFactory.MessagesEndPoint.GetAllClinicMessageStandardTextsByIdClinic(SelectedClinic.IdClinic);
            // Each message resolves its category name from the current MessageCategories, so
            // LoadMessageCategories has to complete before this call for the names to match.
            StandardMessages.ForEach(m =>
            {
                m.SetMessageCategoryName(MessageCategories);
            });
        }
        public static async Task LoadMhGroups(EndpointFactory endpointFactory)
        {
            MhGroups = await endpointFactory.ClinicMHEndpoint.GetAllClinicMHToolboxGroupByIdClinic(SelectedClinic.IdClinic);
            // Sorted by Position once at load time; OrderBy is stable, so groups with equal
            // positions keep the order the endpoint returned. MhSubgroups below is sorted the same
            // way.
            MhGroups = MhGroups.OrderBy(g => g.Position).ToList();
        }
        public static async Task LoadMhSubgroups(EndpointFactory endpointFactory)
        {
            MhSubgroups = await endpointFactory.ClinicMHEndpoint.GetAllClinicMHToolboxItemByIdClinic(SelectedClinic.IdClinic);
            MhSubgroups = MhSubgroups.OrderBy(g => g.Position).ToList();
        }
        public static async Task LoadClinicAcceptorCompanies(EndpointFactory endpointFactory)
        {
            ClinicAcceptorCompanies = await endpointFactory.ClinicAcceptorCompanyEndpoint.GetAllByIdClinic(SelectedClinic.IdClinic);
        }
        public static async Task LoadAcceptorCompanyTypes(EndpointFactory endpointFactory)
        {
            AcceptorCompanyTypes = await endpointFactory.ClinicAcceptorCompanyEndpoint.GetAllAcceptorCompanyTypeTranslated(IdLanguage);
        }
        public static async Task LoadRepeatingTimes(EndpointFactory endpointFactory)
        {
            RepeatingTimes = await endpointFactory.PractitionerWorkingTimeEndpoint.GetAllRepeatingTimeTranslated(SelectedClinic.IdLanugage.GetValueOrDefault(2));
        }
        public static async Task LoadMhCategories(EndpointFactory endpointFactory)
        {
            MhCategories = await endpointFactory.MedicalHistoryEndpoint.GetAllMHCategoryTranslated(SelectedClinic.IdLanugage.GetValueOrDefault(2));
        }
        public static async Task LoadAgendaRemarkTypes(EndpointFactory endpointFactory)
        {
            AgendaRemarkTypes = await endpointFactory.AgendaRemarkTypeEndpoint.GetAllAgendaRemarkTypesByClinic(SelectedClinic.IdClinic);
        }
        public static async Task LoadMessageTypes(EndpointFactory endpointFactory)
        {
            MessageTypes = await endpointFactory.MessagesEndPoint.GetMessageTypes();
        }
        public static async Task LoadBookingCases(EndpointFactory endpointFactory)
        {
            BookingCases = await endpointFactory.BookingEndpoint.GetAllBookingCase(IdLanguage);
        }
        /// <summary>
        /// The function first runs when LazyPeopleLoader.Value is read, and every later reader gets
        /// that same Task, including a faulted one. Calling this again replaces the wrapper, so the
        /// next read starts a fresh load.
        /// </summary>
        public static void InitializePeopleLoader(Func<Task<List<Person>>> loadPeopleFunc)
        {
            _lazyPeopleLoader = new Lazy<Task<List<Person>>>(loadPeopleFunc);
        }
        /// <summary>
        /// Null until InitializePeopleLoader has been called.
        /// </summary>
        public static Lazy<Task<List<Person>>> LazyPeopleLoader => _lazyPeopleLoader;

        public static bool IsVDDSEnabled { get; set; }
        public static bool treatmentChangedSelfSource = false;
        /// <summary>
        /// Unanchored pattern: three digits, optionally in parentheses, then an optional dash and
        /// spaces, three digits, then four digits. So "(555) 123-4567" and "555-123-4567" match,
        /// and so does any longer string containing such a run.
        /// </summary>
        public static string RegexPhoneValidator = @"\(?\d{3}\)?-? *\d{3}-? *-?\d{4}";

    }
}

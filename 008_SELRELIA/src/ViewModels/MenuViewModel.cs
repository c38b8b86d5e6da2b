/*
 * Drives the application's main shell, a Caliburn.Micro conductor that keeps one child screen
 * active at a time. It owns the agenda, dashboard, patients, treatments, cost estimate, invoice,
 * appointment and tools view models. The constructor stores the endpoint factory, user and clinic
 * and subscribes to SharedData change events. It also builds a SignalR hub connection, wraps it in
 * a LiveUpdateService and registers that service in SharedData. MainWindowLoaded runs once the
 * view exists: it creates the child view models, passing them GetView() and the live update
 * service, and wires their cross-screen events. The advance-mode, preferences and log-out handlers
 * dim the shell through IsDarkMode while a modal dialog is open, then update SharedData from the
 * dialog's result.
 */
using Caliburn.Micro;
using SELRELIA.ClinicAdministration.ViewModels;
using SELRELIA.ClinicAdministration.Views;
using SELRELIA.CommonViews.Views;
using SELRELIA.CommonViews.ViewModels;
using SELRELIA.CommonViews.Common;
using SELRELIA.Library.Classes;
using SELRELIA.Library.Services;
using SELRELIA.Patients.ViewModels;
using SELRELIA.Views;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using SELRELIA.Library.Api;
using System.Configuration;
using System.Windows.Controls;
using Microsoft.Identity.Client;
using SELRELIA.Treatments.ViewModels;
using AgendaWpf.ViewModels;
using System.Windows.Markup;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using Microsoft.AspNetCore.SignalR.Client;
using PelleZo.ApiResponse;
using PelleZo;
using WPFLocalizeExtension.Engine;

namespace SELRELIA.ViewModels
{
    /// <summary>
    /// With Collection.OneActive, ActivateItemAsync deactivates the current child before activating
    /// the new one, so the agenda and the other screens take turns in a single active slot.
    /// </summary>
    public class MenuViewModel : Conductor<IScreen>.Collection.OneActive
    {
        private Visibility _menuOpen;
        /// <summary>
        /// _menuOpen starts at Visible, the default value of the Visibility enum, and _menuClose
        /// starts at Collapsed. The two button handlers below always set these two to opposite
        /// values.
        /// </summary>
        private Visibility _menuClose = Visibility.Collapsed;
        private AgendaViewModel _agendaVM;
        private EndpointFactory _endpointFactory;

        private DashboardViewModel _dashboardVM;
        private ToolsAndAnalysisViewModel _toolsAndAnalysisVM;
        private TreatmentsViewModel _treatmentsVM;
        private SELRELIA.Treatments.ViewModels.CostEstimatesViewModel _costEstimatesVM;
        private InvoicesViewModel _invoicesVM;

        private PatientsViewModel _patientsVM;
        private ToolsAndBaseTablesViewModel _baseTablesDbVM;

        //SignalR
        private HubConnection _connection;
        private LiveUpdateService _liveUpdate;

        private Clinic _clinic;
        private User _user;

        private string _mode;
        private bool _isAdmin; //for enabling button
        /// <summary>
        /// IsAdvanceMode and NotAdvanceMode are always set together to opposite values, so exactly
        /// one of the two header variants is visible.
        /// </summary>
        private Visibility _isAdvanceMode;
        private Visibility _notAdvanceMode;
        private bool _isDarkMode;

        private AppointmentsViewModel _AppointmentsVM;

        /// <summary>
        /// These three members are computed from SharedData on every read. Bindings only see a
        /// change when the SharedData events subscribed in the constructor raise notifications for
        /// them.
        /// </summary>
        public Employee AdvanceMode => SELRELIA.Library.Classes.SharedData.AdvanceMode; 
        public bool IsAdminMode => SELRELIA.Library.Classes.SharedData.IsAdmin;
        /// <summary>
        /// AdminName is the employee's first and last name joined by a space, or an empty string
        /// when no employee is in advance mode.
        /// </summary>
        public string AdminName => SELRELIA.Library.Classes.SharedData.AdvanceMode != null ? SELRELIA.Library.Classes.SharedData.AdvanceMode.FirstName + " " + SELRELIA.Library.Classes.SharedData.AdvanceMode.LastName : "";

        private int _selectedLanguage;
        private bool isCBInitialised = false;

        public MenuViewModel(EndpointFactory endpointFactory, User user, Clinic clinic)
        {
            _endpointFactory = endpointFactory;
            // Publishing the factory in SharedData lets code that reads shared state use the same
            // endpoint factory as this shell.
            SharedData.EndpointFactory = endpointFactory;
            User = user;
            Clinic = clinic;
            IsAdmin = false;
            IsDarkMode = false;

            // AdvanceMode and AdminName have no backing fields. Without this handler the header
            // would keep showing a stale employee after another screen changes
            // SharedData.AdvanceMode.
            SharedData.AdvanceModeChanged += () =>
            {
                NotifyOfPropertyChange(() => AdvanceMode);
                NotifyOfPropertyChange(() => AdminName);
            };

            SharedData.IsAdminChanged += () =>
            {
                NotifyOfPropertyChange(() => IsAdminMode);
            };

            // This is the stored combo box index, not a language tag. LangCBLoaded later pushes it
            // into the combo box.
            SelectedLanguage = ClientSettingsManager.ClientSettings.Language;

            // If an employee is already in advance mode when the shell is built, the header shows
            // that name and the admin flag is copied from SharedData. Otherwise IsAdmin stays
            // false from the assignment above.
            if (SharedData.AdvanceMode != null)
            {
                Mode = SharedData.AdvanceMode.FirstName + " " + SharedData.AdvanceMode.LastName;
                IsAdvanceMode = Visibility.Visible;
                NotAdvanceMode = Visibility.Collapsed;
                IsAdmin = SharedData.IsAdmin;
            }
            else
            {
                Mode = "";
                IsAdvanceMode = Visibility.Collapsed;
                NotAdvanceMode = Visibility.Visible;
            }
                        
            // Check whether the VDDS interface is enabled on the local machine. If so, some buttons will be hidden.
            SharedData.IsVDDSEnabled = IsVDDSEnabledLocally();

            // SignalR
            var serviceUrl = ConfigurationManager.AppSettings["ServiceUrl"];
            // The hub path is appended to the ServiceUrl setting without any separator handling,
            // so a setting that ends in a slash yields a double slash before LiveUpdate.
            var hubUrl = serviceUrl + "/LiveUpdate";
            // Build only configures the connection; it does not open it. Automatic reconnect lets
            // the client retry after the link drops.
            _connection = new HubConnectionBuilder()
             .WithUrl(hubUrl)
             .WithAutomaticReconnect()
             .Build();

            // The second argument is "C" followed by the clinic id; for example, clinic 12 gives
            // "C12".
            _liveUpdate = new LiveUpdateService(_connection, "C"+clinic.IdClinic, endpointFactory);
            SharedData.SignalR(_liveUpdate);
        }

        public Clinic Clinic
        {
            get { return _clinic; }
            set { _clinic = value; NotifyOfPropertyChange(() => Clinic); }
        }

        public User User
        {
            get { return _user; }
            set { _user = value; NotifyOfPropertyChange(() => User); }
        }


        public AgendaViewModel AgendaVM
        {
            get { return _agendaVM; }
            set { _agendaVM = value; NotifyOfPropertyChange(() => AgendaVM); }
        }

        public DashboardViewModel DashboardVM
        {
            get { return _dashboardVM; }
            set { _dashboardVM = value; NotifyOfPropertyChange(() => DashboardVM); }
        }

        public ToolsAndAnalysisViewModel ToolsAndAnalysisVM
        {
            get { return _toolsAndAnalysisVM; }
            set { _toolsAndAnalysisVM = value; NotifyOfPropertyChange(() => ToolsAndAnalysisVM); }
        }

        public TreatmentsViewModel TreatmentsVM
        {
            get { return _treatmentsVM; }
            set { _treatmentsVM = value; NotifyOfPropertyChange(() => TreatmentsVM); }
        }

        public Treatments.ViewModels.CostEstimatesViewModel CostEstimatesVM
        {
            get { return _costEstimatesVM; }
            set { _costEstimatesVM = value; NotifyOfPropertyChange(() => CostEstimatesVM); }
        }

        public InvoicesViewModel InvoicesVM
        {
            get { return _invoicesVM; }
            set { _invoicesVM = value; NotifyOfPropertyChange(() => InvoicesVM); }
        }

        public AppointmentsViewModel AppointmentsVM
        {
            get { return _AppointmentsVM; }
            set { _AppointmentsVM = value; NotifyOfPropertyChange(() => AppointmentsVM); }
        }

        public PatientsViewModel PatientsVM
        {
            get { return _patientsVM; }
            set { _patientsVM = value; NotifyOfPropertyChange(() => PatientsVM); }
        }

        public ToolsAndBaseTablesViewModel BaseTablesDbVM
        {
            get { return _baseTablesDbVM; }
            set { _baseTablesDbVM = value; NotifyOfPropertyChange(() => BaseTablesDbVM); }
        }

        public Visibility MenuOpen
        {
            get { return _menuOpen; }
            set { _menuOpen = value; NotifyOfPropertyChange(() => MenuOpen); }
        }

        public Visibility MenuClose
        {
            get { return _menuClose; }
            set { _menuClose = value; NotifyOfPropertyChange(() => MenuClose); }
        }

        public string Mode
        {
            get { return _mode; }
            set { _mode = value; NotifyOfPropertyChange(() => Mode); }
        }

        public bool IsAdmin
        {
            get { return _isAdmin; }
            set { _isAdmin = value; NotifyOfPropertyChange(() => IsAdmin); }
        }

        public Visibility IsAdvanceMode
        {
            get { return _isAdvanceMode; }
            set { _isAdvanceMode = value; NotifyOfPropertyChange(() => IsAdvanceMode); }
        }

        public Visibility NotAdvanceMode
        {
            get { return _notAdvanceMode; }
            set { _notAdvanceMode = value; NotifyOfPropertyChange(() => NotAdvanceMode); }
        }

        public bool IsDarkMode
        {
            get { return _isDarkMode; }
            set { _isDarkMode = value; NotifyOfPropertyChange(() => IsDarkMode); }
        }        
     
        public int SelectedLanguage
        {
            get { return _selectedLanguage; }
            set { _selectedLanguage = value; NotifyOfPropertyChange(() => SelectedLanguage); }
        }

        #region Methods
        /// <summary>
        /// Shows the open-menu button and hides the close-menu button; ButtonOpenMenu does the
        /// reverse.
        /// </summary>
        public void ButtonCloseMenu(object sender, RoutedEventArgs e)
        {
            MenuOpen = Visibility.Visible;
            MenuClose = Visibility.Collapsed;
        }

        public void ButtonOpenMenu(object sender, RoutedEventArgs e)
        {
            MenuOpen = Visibility.Collapsed;
            MenuClose = Visibility.Visible;
        }

        /// <summary>
        /// Creates a new AgendaViewModel on each call, handing it the live update service and the
        /// shell view cast to MenuView. The cast yields null if the view is not a MenuView. Any
        /// exception thrown while building or activating the agenda is shown in the error view.
        /// </summary>
        public async Task LoadAgenda()
        {
            try
            {
                AgendaVM = new AgendaViewModel(_endpointFactory, _user, _clinic, _liveUpdate, ((this.GetView()) as MenuView));
                ActivateItemAsync(AgendaVM);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ShowErrorView(ex);
            }
        }

        /// <summary>
        /// IsDarkMode is set before the employee list is fetched, so the shell is dimmed during the
        /// network call as well as while the dialog is open.
        /// </summary>
        public async Task GoToAdvanceMode()
        {
            try
            {
                IsDarkMode = true;
                await SharedData.LoadAllActiveEmployees(_endpointFactory, Clinic.IdClinic);
                GoToAdvanceModeView view = new GoToAdvanceModeView();
                GoToAdvanceModeViewModel vm = new GoToAdvanceModeViewModel(_endpointFactory, Clinic, new BindableCollection<Employee>(SharedData.ActiveEmployees));
                ViewModelBinder.Bind(vm, view, null);

                // Only a true dialog result switches the header into advance mode. The name shown
                // is whatever SharedData.AdvanceMode holds once the dialog has closed.
                if (view.ShowDialog() == true)
                {
                    Mode = SharedData.AdvanceMode.FirstName+ " " + SharedData.AdvanceMode.LastName;
                    IsAdvanceMode = Visibility.Visible;
                    NotAdvanceMode = Visibility.Collapsed;
                    IsAdmin = SharedData.IsAdmin;
                }
                IsDarkMode = false;
            }
            catch (Exception ex)
            {
                // Resetting IsDarkMode here keeps a failed fetch or dialog from leaving the shell
                // dimmed.
                ExceptionHelper.ShowErrorView(ex);
                IsDarkMode = false;
            }
        }

        public async Task LogOutAdvanceMode()
        {
            try
            {
                IsDarkMode = true;
                ActionConfirmationView view = new ActionConfirmationView();
                ActionConfirmationViewModel vm = new ActionConfirmationViewModel("LOG OUT", "Log out from advance mode?");
                ViewModelBinder.Bind(vm, view, null);

                // Confirming clears the advance-mode state in SharedData, including the admin flag
                // and base-table permission, as well as the local header fields. Cancelling leaves
                // everything unchanged.
                if (view.ShowDialog() == true)
                {
                    Mode = "";
                    IsAdvanceMode = Visibility.Collapsed;
                    NotAdvanceMode = Visibility.Visible;
                    SharedData.AdvanceMode = null;
                    SharedData.SetIsAdmin(false);
                    IsAdmin = false;
                    SharedData.SetAllowedBaseTabels(false);
                }
                IsDarkMode = false;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ShowErrorView(ex);
                IsDarkMode = false;
            }
        }

        //Advance Mode
        public async Task EditEmployee()
        {
            // Needs SharedData.AdvanceMode to be set. After a true dialog result the employee is
            // reloaded by id, so SharedData holds the server's copy rather than the edited one.
            try
            {
                IsDarkMode = true;
                AdminEmployeeView view = new AdminEmployeeView();
                AdminEmployeeViewModel vm = new AdminEmployeeViewModel(_user, _endpointFactory, SharedData.AdvanceMode,
                  true);
                ViewModelBinder.Bind(vm, view, null);
                if (view.ShowDialog() == true)
                {
                    SharedData.AdvanceMode = await _endpointFactory.PractitionerEndpoint.GetPractitionerById(SharedData.AdvanceMode.IdEmployee);
                }
                IsDarkMode = false;  
            }
            catch (Exception ex)
            {
                ExceptionHelper.ShowErrorView(ex);
                IsDarkMode = false;
            }
        }

        public async Task Preferences()
        {
            try
            {
                IsDarkMode = true;
                // Reads the contract for the advance-mode employee at SharedData.SelectedClinic,
                // not at this shell's Clinic field. Both shared values must be non-null, or the
                // resulting exception goes to the error view.
                var emp_clinic = await _endpointFactory.PractitionerClinicEndpoint.GetPractitinerClinicById(SharedData.AdvanceMode.IdEmployee, SharedData.SelectedClinic.IdClinic);
                AddContractView view = new AddContractView();
                AddContractViewModel vm = new AddContractViewModel(_user, _endpointFactory,
                  emp_clinic, false, SharedData.SelectedClinic.IdClinic, SharedData.AdvanceMode.IdEmployee, "AGENDA PREFERENCES");
                ViewModelBinder.Bind(vm, view, null);
                // Setting Owner keeps the dialog above the shell window and ties it to that
                // window's lifetime.
                view.Owner = this.GetView() as MenuView;
                if (view.ShowDialog() == true)
                {
                    SharedData.AdvanceMode = await _endpointFactory.PractitionerEndpoint.GetPractitionerById(SharedData.AdvanceMode.IdEmployee);
                }
                IsDarkMode = false;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ShowErrorView(ex);
                IsDarkMode = false; 
            }
        }

        /// <summary>
        /// The agenda is loaded first so that it is the active screen when the window appears. The
        /// other view models are built next, and the event wiring comes last because every handler
        /// refers to PatientsVM. If any constructor throws, the view models after it are not
        /// created, no events are wired, and the error is shown.
        /// </summary>
        public async Task MainWindowLoaded(object sender, EventArgs args)
        {
            try
            {
                await LoadAgenda();
                DashboardVM = new DashboardViewModel(_user, _endpointFactory);
                ToolsAndAnalysisVM = new ToolsAndAnalysisViewModel(_user, _endpointFactory, _liveUpdate, this.GetView() as MenuView);
                TreatmentsVM = new TreatmentsViewModel(_user, _endpointFactory, _clinic);
                CostEstimatesVM = new SELRELIA.Treatments.ViewModels.CostEstimatesViewModel(_endpointFactory, _clinic);
                InvoicesVM = new InvoicesViewModel(_user, _endpointFactory, _clinic);
                AppointmentsVM = new AppointmentsViewModel(_user, _endpointFactory, _clinic, _liveUpdate, this.GetView() as MenuView);
                PatientsVM = new PatientsViewModel(_endpointFactory, _liveUpdate, this.GetView() as MenuView);
                BaseTablesDbVM = new ToolsAndBaseTablesViewModel(_user, _endpointFactory, _liveUpdate);

                // Treatments, cost estimates and invoices all send dashboard requests to the same
                // handler on the patients screen.
                TreatmentsVM.DashboardOpened += PatientsVM.OpenPatientDashboardViewFromTreatments;
                CostEstimatesVM.DashboardOpened += PatientsVM.OpenPatientDashboardViewFromTreatments;
                InvoicesVM.DashboardOpened += PatientsVM.OpenPatientDashboardViewFromTreatments;
                PatientsVM.GoToAgendaEvent += PatientsVM_GoToAgendaEvent;
                PatientsVM.PatientDashboardClosed += PatientsVM_PatientDashboardClosed;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ShowErrorView(ex);
            }
        }

        /// <summary>
        /// Reloads the treatments list after a patient dashboard closes, so any changes made in the
        /// dashboard show up in that list.
        /// </summary>
        private void PatientsVM_PatientDashboardClosed(object sender, EventArgs e)
        {
            TreatmentsVM.LoadTreatmentsByStatusAsync();
        }

        /// <summary>
        /// Selects the person in the agenda. When an appointment is given, the agenda jumps to its
        /// date, and SelectedDatesChanged is called directly to reload that date. Without an
        /// appointment the agenda keeps its current date. Either way the agenda becomes the active
        /// screen.
        /// </summary>
        private void PatientsVM_GoToAgendaEvent(object sender, GoToAgendaParams param)
        {
            AgendaVM.SelectedPatient = param.Person;
            if (param.Appointment != null)
            {
                AgendaVM.SelectedDate = param.Appointment.Date;
                AgendaVM.SelectedDatesChanged(this, null);
            }
            ActivateItemAsync(AgendaVM);
        }

        /// <summary>
        /// Shows the about dialog modally; its result is ignored.
        /// </summary>
        public void OpenAppInfo()
        {
            AboutView view = new AboutView();
            AboutViewModel vm = new AboutViewModel();
            ViewModelBinder.Bind(vm, view, null);
            view.ShowDialog();
        }

        public void Close(object sender, EventArgs args)
        {
            try
            {
                // Ends the process at once with exit code 0.
                System.Environment.Exit(0);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ShowErrorView(ex);
            }
        }

        /// <summary>
        /// The sender must be the language ComboBox; its index is set from the stored setting.
        /// </summary>
        public void LangCBLoaded(object sender, EventArgs args)
        {
            (sender as ComboBox).SelectedIndex = SelectedLanguage;
            isCBInitialised = true;
        }
        /// <summary>
        /// The combo box index is saved first, then the culture is applied from the tag, so the
        /// index and the tag passed in must refer to the same language.
        /// </summary>
        public void SetRegionalSettings(string langtag)
        {
            ClientSettingsManager.ClientSettings.Language = SelectedLanguage;
            ClientSettingsManager.SaveSettings();
            ChangeLanguage(langtag);
        }

        /// <summary>
        /// Maps the tag to a culture: "EN" gives en-EN, while "DE" and any other value, including
        /// lowercase "en", give de-CH.
        /// </summary>
        public static void ChangeLanguage(string langtag)
        {
            CultureInfo culture;
            switch (langtag) //reprend les valeurs issues de language
            {
                case "EN":
                    culture = new CultureInfo("en-EN"); break;
                case "DE":
                    culture = new CultureInfo("de-CH"); break;
                default:
                    culture = new CultureInfo("de-CH"); break;

            }
            setLang(culture);
        }

        private static void setLang(CultureInfo culture)
        {
            XmlLanguage a = XmlLanguage.GetLanguage(culture.Name);
            // Assigning the culture to LocalizeDictionary makes WPFLocalizeExtension refresh every
            // localized binding in the open windows.
            LocalizeDictionary.Instance.Culture = culture;
        }


        /// <summary>
        /// Handles the window's closing event. Only a false result from the exit dialog cancels the
        /// close; any other result lets the window close.
        /// </summary>
        public void WindowClosed(object sender, CancelEventArgs e)
        {
            ExitAppView view = new ExitAppView();
            ExitAppViewModel vm = new ExitAppViewModel(_endpointFactory);
            ViewModelBinder.Bind(vm, view, null);

            if (view.ShowDialog() == false)
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// If the user declines the confirmation, nothing happens. Otherwise every account cached
        /// by the MSAL client is removed before the process exits. A failure removing one account
        /// is shown and the loop moves on, so the exit still happens.
        /// </summary>
        public async Task LogOut()
        {
            try
            {
                if (LogOutHelper.LogOutConfirmation())
                {
                    IPublicClientApplication app = App.PublicClientApp;
                    var accounts = await app.GetAccountsAsync();

                    foreach (var acc in accounts)
                    {
                        try
                        {
                            await app.RemoveAsync(acc);
                        }
                        catch (MsalException ex)
                        {
                            ExceptionHelper.ShowErrorView(ex);
                        }
                    }

                    System.Environment.Exit(0);
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ShowErrorView(ex);
            }
        }


        /// <summary>
        /// Looks for a VDDS_MMI.ini file in the Windows folder and returns true only if every check
        /// below passes. A missing file, a missing section or a missing key gives false.
        /// </summary>
        private static bool IsVDDSEnabledLocally()
        {
            string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Windows), @"VDDS_MMI.ini");

            if (!System.IO.File.Exists(path))
                return false;

            // The file is read as raw lines. Section headers are matched after trimming and
            // ignoring case, so "  [pvs]  " counts as [PVS].
            var lines = File.ReadAllLines(path).ToList();

            // Check if [PVS] section exists
            int pvsIndex = lines.FindIndex(line => line.Trim().Equals("[PVS]", StringComparison.OrdinalIgnoreCase));
            if (pvsIndex == -1)
                return false;

            // Check if PVS=EasyDentWeb exists inside [PVS]
            bool hasSELRELIA = lines.Skip(pvsIndex + 1)
                .TakeWhile(line => !line.TrimStart().StartsWith("["))
                .Any(line => line.Trim().EndsWith("=EasyDentWeb", StringComparison.OrdinalIgnoreCase));
            // The [PVS] scan stops at the next line starting with "[". It accepts any line ending
            // in the expected "=" value, whatever key comes before the "=".
            if (!hasSELRELIA)
                return false;

            // Check if [EasyDentWeb] section exists
            int selreliaIndex = lines.FindIndex(line => line.Trim().Equals("[EasyDentWeb]", StringComparison.OrdinalIgnoreCase));
            if (selreliaIndex == -1)
                return false;

            // Check each required key exists inside [EasyDentWeb] section
            var requiredKeys = new[]
            {
                "NAME=EasyDentWeb",
                "VERSION=2.0",
                "STAGES=1",
                "Path=",
                "ImportEXE=SELRELIA.exe",
                "ExportEXE=SELRELIA.exe",
                "ImportPath=",
                "ExportPath=",
                "WANTTHUMBNAILS=1"
            };

            // Collects the trimmed lines up to the next section header. For example, the lines
            // "[EasyDentWeb]", " NAME=EasyDentWeb ", "[Other]" give a one-element list.
            var sectionLines = lines.Skip(selreliaIndex + 1)
                                .TakeWhile(line => !line.TrimStart().StartsWith("["))
                                .Select(line => line.Trim())
                                .ToList();

            foreach (var key in requiredKeys)
            {
                // Keys are matched by prefix, ignoring case. "Path=" accepts any value, including
                // an empty one, and "VERSION=2.0" would also accept a line such as "VERSION=2.05".
                bool found = sectionLines.Any(line => line.StartsWith(key, StringComparison.OrdinalIgnoreCase));
                if (!found)
                    return false;
            }

            return true;
        }
        #endregion
    }
}

/*
 * Loads the clinics of the current user's company once and opens modal settings and base-table
 * dialogs, each for the first loaded clinic. The constructor starts the load without waiting, and
 * every Open method reads _clinics[0], so a dialog only opens once Clinics holds at least one
 * clinic; before that, the exception thrown is caught and shown through the error view. Each Open
 * method sets IsDarkMode to true, builds a view and view model, binds them and blocks on
 * ShowDialog, then sets IsDarkMode back to false on both the normal and the error path.
 * AllowedBaseTabels mirrors the static SharedData value through an event subscription made in
 * LoadDataAsync. Some dialogs first fill SharedData, and they await those loads before the dialog
 * opens.
 */
using SELRELIA.CommonViews.ViewModels;
using SELRELIA.CommonViews.Views;
using SELRELIA.Library.Classes;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using SELRELIA.CommonViews.Views;
using System;
using SELRELIA.Library.Api;
using PelleZo.ApiResponse;
using PelleZo;
using Caliburn.Micro;
using System.Threading.Tasks;
using SELRELIA.CommonViews.ViewModels;
using SELRELIA.CommonViews.Common;
using SELRELIA.Library.Services;

namespace SELRELIA.ViewModels
{
    public class ToolsAndBaseTablesViewModel : Screen
    {
        /// <summary>
        /// Passed unchanged into the constructor of each dialog view model opened below.
        /// </summary>
        private EndpointFactory _endpointFactory;
        /// <summary>
        /// Its IdCompany selects which clinics LoadDataAsync fetches; it is also handed to the
        /// settings view models that take a user.
        /// </summary>
        private User _currentUser;
        /// <summary>
        /// Stays null until LoadDataAsync finishes; every Open method indexes it directly rather
        /// than going through Clinics.
        /// </summary>
        private BindableCollection<Clinic> _clinics;
        private bool _isDarkMode;
        private bool _allowedBaseTabels;
        LiveUpdateService liveUpdateService;

        /// <summary>
        /// Replaced as a whole collection, so the setter's notification is what tells bound views
        /// that new clinics arrived.
        /// </summary>
        public BindableCollection<Clinic> Clinics
        {
            get { return _clinics; }
            set
            {
                _clinics = value;
                NotifyOfPropertyChange(() => Clinics);
            }
        }

        /// <summary>
        /// Set to true for exactly as long as a dialog from this screen is open, so bindings can
        /// react while it is shown.
        /// </summary>
        public bool IsDarkMode
        {
            get { return _isDarkMode; }
            set
            {
                _isDarkMode = value;
                NotifyOfPropertyChange(() => IsDarkMode);
            }
        }

        /// <summary>
        /// Raises two notifications: NotifyOfPropertyChange uses the inherited Caliburn event, and
        /// OnPropertyChanged uses the event this class declares with new. Code that subscribes
        /// through INotifyPropertyChanged, such as WPF binding, reaches the inherited event. Only
        /// code holding a ToolsAndBaseTablesViewModel reference sees the second one.
        /// </summary>
        public bool AllowedBaseTabels
        {
            get { return _allowedBaseTabels; }
            set
            {
                _allowedBaseTabels = value;
                NotifyOfPropertyChange(() => AllowedBaseTabels);
                OnPropertyChanged("AllowedBaseTabels"); // Obavještavanje da se promena dogodila
            }
        }

        // Zahteva handling događaja za ažuriranje AllowedBaseTabels lokalno
        private void SharedData_AllowedBaseTabelsChanged(object sender, EventArgs e)
        {
            // Goes through the property setter rather than the field, so both change notifications
            // fire when the shared value changes elsewhere.
            AllowedBaseTabels = SharedData.AllowedBaseTabels;
        }

        // Event koji omogućava obavještavanje kada se AllowedBaseTabels promijeni
        public new event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Called here with an explicit name; if the argument were left out, CallerMemberName would
        /// fill in the calling member's name. With no subscribers the null-conditional call does
        /// nothing.
        /// </summary>
        protected new void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }


        /// <summary>
        /// Only stores its arguments and starts loading. The screen is usable right away, but
        /// Clinics stays null until the fetch returns.
        /// </summary>
        public ToolsAndBaseTablesViewModel(User currentUser, EndpointFactory ef, LiveUpdateService service)
        {
            liveUpdateService = service;
            _endpointFactory = ef;
            _currentUser = currentUser;
            _isDarkMode = false;
            // The task is not awaited, so the constructor returns before Clinics is filled; an
            // exception thrown while loading is shown through the error view.
            LoadClinicsAndReport();
        }
        /// <summary>
        /// Must be async void because a constructor cannot await. The try/catch keeps a failed load
        /// from escaping as an unobserved exception on the synchronization context.
        /// </summary>
        private async void LoadClinicsAndReport()
        {
            try
            {
                await LoadDataAsync();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ShowErrorView(ex);
            }
        }
        /// <summary>
        /// Public and awaitable, so it can also be called again to reload. Each call adds another
        /// subscription to SharedData.AllowedBaseTabelsChanged, so after two calls the handler runs
        /// twice for every change.
        /// </summary>
        public async Task LoadDataAsync()
        {
            // Waits for the company's clinic list. If this throws, the steps below do not run, so
            // Clinics and the event subscription stay as they were.
            var dr = await _endpointFactory.CompanyEndpoint.GetClinicsByCompany(_currentUser.IdCompany);

            Clinics = new BindableCollection<Clinic>(dr);

            // Subscribing before the value is read means a change raised after this line is not
            // missed. The object stays referenced from SharedData for as long as the subscription
            // exists.
            SharedData.AllowedBaseTabelsChanged += SharedData_AllowedBaseTabelsChanged;
            // Defaults to false. For example, with SharedData.AdvanceMode null and
            // SharedData.AllowedBaseTabels true, the property stays false until
            // AllowedBaseTabelsChanged fires and the handler copies true across.
            AllowedBaseTabels = false;
            if (SharedData.AdvanceMode != null)
            {
                // Going through the property notifies the view of the shared value.
                AllowedBaseTabels = SharedData.AllowedBaseTabels;
            }
        }
        /// <summary>
        /// Nothing is awaited, so the method runs synchronously to the end and returns an already
        /// completed task. ShowDialog blocks here until the user closes the dialog.
        /// </summary>
        public async Task OpenRecallSettings()
        {
            try
            {
                // Set before the view is built, so it is already true if construction throws. The
                // catch resets it, so a failed open never leaves it set.
                IsDarkMode = true;
                // Always the first clinic in the order the endpoint returned them, whatever the
                // Clinics collection currently shows.
                var vm = new RecallSettingsViewModel(_currentUser, _endpointFactory, _clinics[0]);
                var v = new RecallSettingsView();
                // The view is created by hand instead of through the window manager, so binding
                // has to attach the view model and apply conventions before the dialog is shown.
                ViewModelBinder.Bind(vm, v, null);
                v.ShowDialog();
                IsDarkMode = false;
            }
            catch (Exception ex)
            {
                IsDarkMode = false;
                ExceptionHelper.ShowErrorView(ex);
            }
        }

        public async Task OpenReminderSettings()
        {
            try
            {
                IsDarkMode = true;
                var vm = new ReminderSettingsViewModel(_currentUser, _endpointFactory, _clinics[0]);
                var v = new ReminderSettingsView();
                ViewModelBinder.Bind(vm, v, null);
                v.ShowDialog();
                IsDarkMode = false;
            }
            catch (Exception ex)
            {
                IsDarkMode = false;
                ExceptionHelper.ShowErrorView(ex);
            }
        }


        public async Task OpenEmailSettings()
         {
            try
            {
                IsDarkMode = true;
                var vm = new EmailSettingsViewModel(_currentUser, _endpointFactory, _clinics[0]);
                var v = new EmailSettingsView();
                ViewModelBinder.Bind(vm, v, null);
                v.ShowDialog();
                IsDarkMode = false;
            }
            catch (Exception ex)
            {
                IsDarkMode = false;
                ExceptionHelper.ShowErrorView(ex);
            }
        }
      
        public async Task OpenSmsSettings()
        {
            try
            {
                IsDarkMode = true;
                var vm = new SmsSettingsViewModel(_currentUser, _endpointFactory, _clinics[0]);
                var v = new SmsSettingsView();
                ViewModelBinder.Bind(vm, v, null);
                v.ShowDialog();
                IsDarkMode = false;
            }
            catch (Exception ex)
            {
                IsDarkMode = false;
                ExceptionHelper.ShowErrorView(ex);
            }
        }

        /// <summary>
        /// Follows the same pattern as the other settings dialogs, but opens BookkeepingView with
        /// the user, the factory and the first clinic.
        /// </summary>
        public async Task OpenBookkeeping()
        {
            try
            {
                IsDarkMode = true;
                var vm = new BookkeepingViewModel(_currentUser, _endpointFactory, _clinics[0]);
                var v = new BookkeepingView();
                ViewModelBinder.Bind(vm, v, null);
                v.ShowDialog();
                IsDarkMode = false;
            }
            catch (Exception ex)
            {
                IsDarkMode = false;
                ExceptionHelper.ShowErrorView(ex);
            }
        }
        public async  Task OpenPrinterSettings()
        {
            try
            {
                IsDarkMode = true;
                var vm = new PrinterSettingsViewModel(_currentUser, _endpointFactory, _clinics[0]);
                var v = new PrinterSettingsView();
                ViewModelBinder.Bind(vm, v, null);
                v.ShowDialog();
                IsDarkMode = false;
            }
            catch (Exception ex)
            {
                IsDarkMode = false;
                ExceptionHelper.ShowErrorView(ex);
            }
        }

        /// <summary>
        /// The only Task method that truly awaits. Groups are loaded into SharedData before
        /// subgroups, and both finish before the view model exists. It is given only the factory,
        /// not a clinic.
        /// </summary>
        public async Task OpenMhToolboxBaseTable()
        {
            try
            {
                IsDarkMode = true;
                // If either load throws, the dialog is never created, and the catch resets
                // IsDarkMode.
                await SharedData.LoadMhGroups(_endpointFactory);
                await SharedData.LoadMhSubgroups(_endpointFactory);
                var vm = new MedicalHistoryToolboxBaseTableViewModel(_endpointFactory);
                var v = new MedicalHistoryToolboxBaseTableView();
                ViewModelBinder.Bind(vm, v, null);
                v.ShowDialog();
                IsDarkMode = false;
            }
            catch (Exception ex)
            {
                IsDarkMode = false;
                ExceptionHelper.ShowErrorView(ex);
            }
        }
        /// <summary>
        /// Synchronous void variants like this one behave the same as the Task methods that have no
        /// await: they build, bind and block on ShowDialog.
        /// </summary>
        public void OpenCancelingReasonTable()
        {
            try
            {
                IsDarkMode = true;
                var vm = new CompanyCancelingReasonViewModel(_endpointFactory, _clinics[0]);
                var v = new CompanyCancelingReasonView();
                ViewModelBinder.Bind(vm, v, null);
                v.ShowDialog();
                IsDarkMode = false;
            }
            catch (Exception ex)
            {
                IsDarkMode = false;
                ExceptionHelper.ShowErrorView(ex);
            }
        }

        /// <summary>
        /// The view is created before the view model here. The order differs from the settings
        /// dialogs, but nothing depends on it because binding happens only after both exist.
        /// </summary>
        public void OpenArticleTable()
        {
            try
            {
                IsDarkMode = true;
                var v = new EditArticlesView();
                var vm = new EditArticlesViewModel(_endpointFactory, _clinics[0]);
                ViewModelBinder.Bind(vm, v, null);
                v.ShowDialog();
                IsDarkMode = false;
            }
            catch (Exception ex)
            {
                IsDarkMode = false;
                ExceptionHelper.ShowErrorView(ex);
            }
        }

        public void OpenTreatmentSets()
        {
            try
            {
                IsDarkMode = true;
                var v = new EditTreatmentSetsView();
                var vm = new EditTreatmentSetsViewModel(_endpointFactory, _clinics[0]);
                ViewModelBinder.Bind(vm, v, null);
                v.ShowDialog();
                IsDarkMode = false;
            }
            catch (Exception ex)
            {
                IsDarkMode = false;
                ExceptionHelper.ShowErrorView(ex);
            }
        }

        public void OpenClinicMHCategory()
        {
            try
            {
                IsDarkMode = true;
                var v = new ClinicMHCategoryView();
                var vm = new ClinicMHCategoryViewModel(_endpointFactory, _clinics[0]);
                ViewModelBinder.Bind(vm, v, null);
                v.ShowDialog();
                IsDarkMode = false;
            }
            catch (Exception ex)
            {
                IsDarkMode = false;
                ExceptionHelper.ShowErrorView(ex);
            }
        }

        public void OpenClinicNoteTypes()
        {
            try
            {
                IsDarkMode = true;
                var v = new ClinicNoteTypeView();
                var vm = new ClinicNoteTypeViewModel(_endpointFactory, _clinics[0]);
                ViewModelBinder.Bind(vm, v, null);
                v.ShowDialog();
                IsDarkMode = false;
            }
            catch (Exception ex)
            {
                IsDarkMode = false;
                ExceptionHelper.ShowErrorView(ex);
            }
        }

        public void OpenAppTypes()
        {
            try
            {
                IsDarkMode = true;
                var v = new ClinicAppointmentTypeView();
                var vm = new ClinicAppointmentTypeViewModel(_endpointFactory, _clinics[0]);
                ViewModelBinder.Bind(vm, v, null);
                v.ShowDialog();
                IsDarkMode = false;
            }
            catch (Exception ex)
            {
                IsDarkMode = false;
                ExceptionHelper.ShowErrorView(ex);
            }
        }

        public void OpenInactivStatus()
        {
            try
            {
                IsDarkMode = true;
                var v = new ClinicUniformCollectionView();
                // ClinicUniformCollectionViewModel is shared with OpenTreatmentTitle. The two
                // booleans decide which collection it edits: true,false here and false,true there.
                var vm = new ClinicUniformCollectionViewModel(_endpointFactory, _clinics[0], true, false);
                ViewModelBinder.Bind(vm, v, null);
                v.ShowDialog();
                IsDarkMode = false;
            }
            catch (Exception ex)
            {
                IsDarkMode = false;
                ExceptionHelper.ShowErrorView(ex);
            }
        }

        public void OpenTreatmentTitle()
        {
            try
            {
                IsDarkMode = true;
                var v = new ClinicUniformCollectionView();
                // Same view and view model as OpenInactivStatus, with the flag pair swapped.
                var vm = new ClinicUniformCollectionViewModel(_endpointFactory, _clinics[0], false, true);
                ViewModelBinder.Bind(vm, v, null);
                v.ShowDialog();
                IsDarkMode = false;
            }
            catch (Exception ex)
            {
                IsDarkMode = false;
                ExceptionHelper.ShowErrorView(ex);
            }

        }

        public void OpenAnamneseForm()
        {
            try
            {
                IsDarkMode = true;
                var v = new ClinicAnamneseQuestionsView();
                var vm = new ClinicAnamneseQuestionsViewModel(_endpointFactory, _clinics[0]);
                ViewModelBinder.Bind(vm, v, null);
                v.ShowDialog();
                IsDarkMode = false;
            }
            catch (Exception ex)
            {
                IsDarkMode = false;
                ExceptionHelper.ShowErrorView(ex);
            }
        }

        public void OpenLaboratories()
        {
            try
            {
                IsDarkMode = true;
                var v = new LaboratoryView();
                var vm = new LaboratoryViewModel(_endpointFactory, _clinics[0]);
                ViewModelBinder.Bind(vm, v, null);
                v.ShowDialog();
                IsDarkMode = false;
            }
            catch (Exception ex)
            {
                IsDarkMode = false;
                ExceptionHelper.ShowErrorView(ex);
            }
        }

        public void OpenCompanies()
        {
            try
            {
                IsDarkMode = true;
                var v = new ClinicAcceptorCompanyView();
                // The view model class name is used exactly as declared, with its spelling.
                var vm = new ClinicAcceptorComapnyViewModel(_endpointFactory, _clinics[0]);
                ViewModelBinder.Bind(vm, v, null);
                v.ShowDialog();
                IsDarkMode = false;
            }
            catch (Exception ex)
            {
                IsDarkMode = false;
                ExceptionHelper.ShowErrorView(ex);
            }
        }

        public void OpenRemarkTypes()
        {
            try
            {
                IsDarkMode = true;
                var v = new ClinicRemarkTypeView();
                var vm = new ClinicRemarkTypeViewModel(_endpointFactory, _clinics[0]);
                ViewModelBinder.Bind(vm, v, null);
                v.ShowDialog();
                IsDarkMode = false;
            }
            catch (Exception ex)
            {
                IsDarkMode = false;
                ExceptionHelper.ShowErrorView(ex);
            }

        }
        /// <summary>
        /// This is the only dialog whose preparation reads SharedData.SelectedClinic. The
        /// practitioners are loaded for that clinic, while the view model still receives
        /// _clinics[0], so the two clinics can differ.
        /// </summary>
        public void OpenOASettings()
        {
            try
            {
                IsDarkMode = true;
                // Called as a plain statement with no await, so the code here does not wait on any
                // asynchronous result it may have before the dialog opens.
                SharedData.LoadActivePractitioners(_endpointFactory, SharedData.SelectedClinic.IdClinic);
                var vm = new OASettingsViewModel(_currentUser, _endpointFactory, _clinics[0]);
                var v = new OASettingsView();
                ViewModelBinder.Bind(vm, v, null);
                v.ShowDialog();
                IsDarkMode = false;
            }
            catch (Exception ex)
            {
                IsDarkMode = false;
                ExceptionHelper.ShowErrorView(ex);
            }
        }

        public void OpenDigitalSettings()
        {
            try
            {
                IsDarkMode = true;
                // The view model class name is used as declared, even though it differs from the
                // view's name.
                var vm = new DigilatSettingViewModel(_endpointFactory, _clinics[0]);
                var v = new DigitalSettingsView();
                ViewModelBinder.Bind(vm, v, null);
                v.ShowDialog();
                IsDarkMode = false;
            }
            catch (Exception ex)
            {
                IsDarkMode = false;
                ExceptionHelper.ShowErrorView(ex);
            }
        }
        /// <summary>
        /// Opens TemporaryForTestingView for the first clinic, using the same dark-mode and binding
        /// sequence as the rest.
        /// </summary>
        public void OpenTest()
        {
            try
            {
                IsDarkMode = true;
                var v = new TemporaryForTestingView();
                var vm = new TemporaryForTestingViewModel(_endpointFactory, _clinics[0]);
                ViewModelBinder.Bind(vm, v, null);
                v.ShowDialog();
                IsDarkMode = false;

            }
            catch (Exception ex)
            {
                IsDarkMode = false;
                ExceptionHelper.ShowErrorView(ex);
            }
        }

        /// <summary>
        /// async void, unlike the other loading methods. Callers cannot await it, so it returns at
        /// the first await, and its own catch handles any failure of the load or the dialog.
        /// </summary>
        public async void OpenStandardMessages()
        {
            try
            {
                IsDarkMode = true;
                // The standard messages must be in SharedData before the view model is built,
                // because it receives only the endpoint factory.
                await SharedData.LoadStandardMessages(_endpointFactory);
                var v = new StandardMessagesView ();
                var vm = new StandardMessagesViewModel(_endpointFactory);
                ViewModelBinder.Bind(vm, v, null);
                v.ShowDialog();
                IsDarkMode = false;

            }
            catch (Exception ex)
            {
                IsDarkMode = false;
                ExceptionHelper.ShowErrorView(ex);
            }
        }
    }

}

/*
 * Backs a clinic appointments screen by holding the clinic, the current week and the bindable
 * lists a WPF view binds to. Construction sets the week from today and starts loading the
 * company's practitioners. Appointments is then filled from the appointment endpoint, either for
 * the whole week or for one day picked in an agenda list. The agenda ListView is captured when it
 * loads, and WindowLoaded replays its selection or falls back to the week. Endpoint and parsing
 * errors are caught and shown through ExceptionHelper.ShowErrorView instead of being rethrown.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using SELRELIA.CommonViews.Common;
using SELRELIA.Library.Api;
using SELRELIA.Library.Utils;
using SELRELIA.Patients.Views;
using PelleZo;
using PelleZo.ApiRequest;
using PelleZo.ApiResponse;

namespace SELRELIA.Patients.ViewModels
{
    /// <summary>
    /// A Caliburn.Micro Screen whose property setters each raise NotifyOfPropertyChange, so bound
    /// controls refresh whenever a property is reassigned.
    /// </summary>
    public class AppointmentsViewModel : Caliburn.Micro.Screen
    {
        #region Properties

        #region Objects
        private PelleZo.User _currentUser;
        public EndpointFactory _endpointFactory;
        private Clinic _selectedClinic;
        public Clinic SelectedClinic
        {
            get { return _selectedClinic; }
            set
            {
                _selectedClinic = value;
                NotifyOfPropertyChange(() => SelectedClinic);
            }
        }

        private Treatment _selectedTreatment;
        public Treatment SelectedTreatment
        {
            get { return _selectedTreatment; }
            set
            {
                _selectedTreatment = value;
                NotifyOfPropertyChange(() => SelectedTreatment);
            }
        }

        /// <summary>
        /// Starts as an empty collection, while Appointments and Practitioners stay null until
        /// their first successful load.
        /// </summary>
        private Caliburn.Micro.BindableCollection<Treatment> _treatments = new Caliburn.Micro.BindableCollection<Treatment>();
        public Caliburn.Micro.BindableCollection<Treatment> Treatments
        {
            get { return _treatments;}
            set 
            { 
                _treatments = value;
                NotifyOfPropertyChange(() => Treatments);
            }
        }

        private Caliburn.Micro.BindableCollection<Appointment> _appointments;
        public Caliburn.Micro.BindableCollection<Appointment> Appointments
        {
            get { return _appointments; }
            set
            {
                _appointments = value;
                NotifyOfPropertyChange(() => Appointments);
            }
        }

        private Appointment _selectedAppointment;
        public Appointment SelectedAppointment
        {
            get { return _selectedAppointment; }
            set
            {
                _selectedAppointment = value;
                NotifyOfPropertyChange(() => SelectedAppointment);
            }
        }

        private Caliburn.Micro.BindableCollection<Employee> _practitioners;
        public Caliburn.Micro.BindableCollection<Employee> Practitioners
        {
            get { return _practitioners; }
            set
            {
                _practitioners = value;
                NotifyOfPropertyChange(() => Practitioners);
            }
        }

        /// <summary>
        /// Starts as a new TreatmentStatus instance rather than null.
        /// </summary>
        private TreatmentStatus _selectedStatus = new TreatmentStatus();
        public TreatmentStatus SelectedStatus
        {
            get { return _selectedStatus; }
            set
            {
                _selectedStatus = value;
                NotifyOfPropertyChange(() => SelectedStatus);
            }
        }

        /// <summary>
        /// Public backing field of Word; assigning it directly skips the change notification that
        /// the Word setter raises.
        /// </summary>
        public string _word;
        private System.Windows.Controls.ListView _statusListView;

        #endregion
        #region Controls
        private System.Windows.Controls.ListView _agendaListView;
        public System.Windows.Controls.ListView AgendaListView
        {
            get { return _agendaListView; }
            set
            {
                _agendaListView = value;
                NotifyOfPropertyChange(() => AgendaListView);
            }
        }


        /// <summary>
        /// Set in the constructor from DateManager.GetWeek(DateTime.Now);
        /// LoadApointmentsCurrentWeek reads its Monday and Sunday through the field.
        /// </summary>
        private Library.Classes.Week _week;
        public Library.Classes.Week Week
        {
            get { return _week; }
            set 
            { 
                _week = value;
                NotifyOfPropertyChange(() => Week);
            }
        }

        private SELRELIA.Library.Services.LiveUpdateService _liveUpdateService;
        public string Word
        {
            get { return _word; }
            set 
            { 
                _word = value;
                NotifyOfPropertyChange(() => Word);
            }
        }

        #endregion

        /// <summary>
        /// Becomes the owner of the patient dashboard dialog opened by OpenPatientDashboard.
        /// </summary>
        private readonly Window _ownerWindow;
        /// <summary>
        /// Captured by ListViewLoaded and used by WindowLoaded to reapply the agenda selection.
        /// </summary>
        private System.Windows.Controls.ListView _listView;


        #endregion

        #region Constructor
        /// <summary>
        /// Writes the backing fields directly, so no change notifications are raised for them here;
        /// only Week goes through its setter.
        /// </summary>
        public AppointmentsViewModel(PelleZo.User currentUser, 
                                       EndpointFactory endpointFactory,
                                       Clinic selectedClinic, SELRELIA.Library.Services.LiveUpdateService liveUpdateService, Window ownerWindow)
        {
            _currentUser = currentUser;
            _endpointFactory = endpointFactory;
            _selectedClinic = selectedClinic;
            _liveUpdateService = liveUpdateService;
            this._ownerWindow = ownerWindow;

            Week = DateManager.GetWeek(DateTime.Now);

            // Not awaited, so the constructor returns before the practitioners arrive and
            // Practitioners stays null until then; any failure is handled inside LoadBasicData.
            LoadBasicData();
        }

        #endregion

        #region Methods
        public async Task LoadBasicData()
        {
            try
            {
                // Queries by the clinic's IdCompany, so the list holds the practitioners of the
                // whole company, not just this clinic.
                var practitioners = await _endpointFactory.PractitionerEndpoint.GetAllPractitionersFromCompany(SelectedClinic.IdCompany);
                Practitioners = new Caliburn.Micro.BindableCollection<Employee>(practitioners);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ShowErrorView(ex);
            }
        }

        public void OpenPatientDashboard()
        {
            // With nothing selected the call does nothing.
            if(SelectedAppointment != null)
            {
                PatientDashboardView dialog = new PatientDashboardView();
                // Hands the dashboard the appointment's person, employee id and date, plus the
                // shared user, endpoints, clinic and live update service.
                PatientDashboardViewModel context = new PatientDashboardViewModel(_currentUser, 
                                                                           _endpointFactory, 
                                                                           SelectedClinic,
                                                                           SelectedAppointment.Person,
                                                                           "", _liveUpdateService, SelectedAppointment.IdEmployee,
                                                                           SelectedAppointment.Date);
                // Binding attaches the view model to the view before it is shown; ShowDialog then
                // blocks until the dashboard is closed.
                Caliburn.Micro.ViewModelBinder.Bind(context, dialog, null);
                dialog.Owner = _ownerWindow;
                dialog.ShowDialog();
            }
        }

        public async Task LoadApointmentsCurrentWeek()
        {
            try
            {
                // From is cut to midnight with .Date, while To passes the week's Sunday as stored.
                var request = new AppointmentsRequest()
                {
                    IdClinic = SelectedClinic.IdClinic,
                    From = _week.Monday.Date,
                    To = _week.Sunday,
                };

                var response = await _endpointFactory.AppointmentEndpoint.GetAll(request);

                // Replaces the whole collection, so bindings receive a new instance; if the call
                // throws, the previous list stays in place.
                Appointments = new Caliburn.Micro.BindableCollection<Appointment>(response);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ShowErrorView(ex);
            }
        }

        public async Task LoadApointmentsDay(DateTime date)
        {
            try
            {
                // From and To are the same midnight value, asking the endpoint for a single day.
                var request = new AppointmentsRequest()
                {
                    IdClinic = SelectedClinic.IdClinic,
                    From = date.Date,
                    To = date.Date,
                };

                var response = await _endpointFactory.AppointmentEndpoint.GetAll(request);

                // Filters again on the client by calendar day: an appointment at 15:30 on the
                // requested day passes because only the Date parts are compared.
                Appointments = new Caliburn.Micro.BindableCollection<Appointment>(response.Where(a => a.Date.Date == date.Date));
            }
            catch (Exception ex)
            {
                ExceptionHelper.ShowErrorView(ex);
            }
        }

        /// <summary>
        /// Stores the sender only if it is a ListView; any other sender leaves _listView null.
        /// Nothing is awaited, so the method completes synchronously.
        /// </summary>
        public async Task ListViewLoaded(object sender, EventArgs args)
        {
            try
            {
                _listView = sender as ListView;

            }
            catch (Exception ex)
            {
                ExceptionHelper.ShowErrorView(ex);
            }
        }

        /// <summary>
        /// Reads the Tag of the selected ListViewItem: "All" loads the current week, and any other
        /// tag is parsed as a date whose day is then loaded.
        /// </summary>
        public async Task ListViewAgenda_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Get the selected item from the ListView
                var selectedItem = (sender as ListView).SelectedItem;
                // No selection leaves the current Appointments untouched.
                if (selectedItem == null)
                {
                    return;
                }
                else
                {
                    // A selected item that is not a ListViewItem, or one without a Tag, throws
                    // here and the error is shown by the catch below.
                    var tag = (selectedItem as ListViewItem).Tag.ToString();
                    if(tag == "All")
                    {
                        await LoadApointmentsCurrentWeek();
                        return;
                    }
                    else
                    {
                        // DateTime.Parse uses the current culture; a tag it cannot read throws a
                        // FormatException, which is caught and shown.
                        DateTime date = DateTime.Parse(tag);
                        await LoadApointmentsDay(date);
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ShowErrorView(ex);
            }
        }

        /// <summary>
        /// Loads the appointments when the window is loaded. If the agenda list view is known,
        /// its current selection is applied again, otherwise the current week is loaded.
        /// </summary>
        public async Task WindowLoaded(object sender, EventArgs args)
        {
            try
            {
                // Before the agenda list has loaded there is no selection to reapply, so the week
                // is loaded instead.
                if(_listView == null)
                {
                    await LoadApointmentsCurrentWeek();
                    return;
                }
                // The event args are passed as null, which the handler does not read; its returned
                // task is not awaited, so errors in it are reported by its own catch.
                ListViewAgenda_PreviewMouseLeftButtonUp(_listView, null);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ShowErrorView(ex);
            }
        }

        #endregion
    }
}

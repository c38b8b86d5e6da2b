/*
 * Loads patients who qualify for a special recall, shows them in a filterable grid and lets the
 * user select them or open each one's dashboard. The constructor sets defaults and starts
 * LoadDataAsync without awaiting it. LoadDataAsync fills the dropdown lists and the shared text
 * placeholders, then calls GenerateRecalls, which queries the server using DateOn and
 * MonthForSpecial. PersonsOrig holds the full result and Persons the rows on display, which Filter
 * replaces. The view's load handlers store the DataGrid and Calendar controls, and methods that
 * use those controls need them stored first.
 */
using Caliburn.Micro;
using SELRELIA.CommonViews.Common;
using SELRELIA.Library.Api;
using SELRELIA.Library.Classes;
using SELRELIA.Library.Services;
using SELRELIA.Patients.Views;
using SELRELIA.Translations;
using PelleZo.ApiRequest;
using PelleZo.ApiResponse;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace SELRELIA.Patients.ViewModels
{
    public class RecallSpecialViewModel : Screen
    {
        /// <summary>
        /// Source of every server endpoint this screen calls. It is set once in the constructor.
        /// </summary>
        public EndpointFactory _endpointFactory;
        private DataGrid _dataGrid;
        /// <summary>
        /// Toggle state for SelectOrUnselect. Only that method changes it, so rows the user selects
        /// or clears by hand are not reflected here.
        /// </summary>
        private bool _allSelected;
        private DataGrid _dataCallGrid;
        private Clinic _clinic;
        private DateTime _DateOn;
        private int _DaysOfLastRecall;
        private int _MonthForSpecial;
        private BindableCollection<ClinicRecallType> _ClinicRecallTypes;
        private ClinicRecallType _SelectClinicRecallType;
        /// <summary>
        /// Full, unfiltered result of the last GenerateRecalls. Filter always starts again from
        /// this list.
        /// </summary>
        private BindableCollection<Person> _PersonsOrig;
        /// <summary>
        /// Rows on display. This is either PersonsOrig itself or a filtered subset of it.
        /// </summary>
        private BindableCollection<Person> _Persons;
        /// <summary>
        /// Set to a new empty collection by each GenerateRecalls and used by SelectionChanged for
        /// the selected count.
        /// </summary>
        private BindableCollection<Person> _SelectPersons;
        private Visibility _ButtonVisibility;
        private Visibility _FilterVisibility;
        /// <summary>
        /// Search text read by Filter through Word. A null value means no filtering.
        /// </summary>
        public string _word;
        private bool _isDarkMode;
        private bool _isSpecial;
        /// <summary>
        /// Row count shown in the view. GenerateRecalls and SelectionChanged set it, but Filter
        /// does not.
        /// </summary>
        private int _count;
        private Recall _selecteCallRecall;
        private BindableCollection<ClinicMHCategory> _ClinicMHCategories;
        private Calendar _CalendarDateOn;
        private bool _IsCalendarOpen;
        private Visibility _showBasicGrid;
        private readonly LiveUpdateService _liveUpdateService;
        private readonly Window _ownerWindow;

        public DataGrid DataGrid
        {
            get => _dataGrid;
            set
            {
                _dataGrid = value;
                NotifyOfPropertyChange(() => DataGrid);
            }
        }
        public DataGrid DataCallGrid
        {
            get => _dataCallGrid;
            set
            {
                _dataCallGrid = value;
                NotifyOfPropertyChange(() => DataCallGrid);
            }
        }
        public Clinic Clinic
        {
            get => _clinic;
            set
            {
                _clinic = value;
                NotifyOfPropertyChange(() => Clinic);
            }
        }
        public DateTime DateOn
        {
            get => _DateOn;
            set
            {
                _DateOn = value;
                NotifyOfPropertyChange(() => DateOn);
            }
        }
        public int DaysOfLastRecall
        {
            get => _DaysOfLastRecall;
            set
            {
                _DaysOfLastRecall = value;
                NotifyOfPropertyChange(() => DaysOfLastRecall);
            }
        }
        public int MonthForSpecial
        {
            get => _MonthForSpecial;
            set
            {
                _MonthForSpecial = value;
                NotifyOfPropertyChange(() => MonthForSpecial);
            }
        }
        public BindableCollection<ClinicRecallType> ClinicRecallTypes
        {
            get => _ClinicRecallTypes;
            set
            {
                _ClinicRecallTypes = value;
                NotifyOfPropertyChange(() => ClinicRecallTypes);
            }
        }
        public ClinicRecallType SelectClinicRecallType
        {
            get => _SelectClinicRecallType;
            set
            {
                _SelectClinicRecallType = value;
                NotifyOfPropertyChange(() => SelectClinicRecallType);
            }
        }
        public BindableCollection<Person> PersonsOrig
        {
            get => _PersonsOrig;
            set
            {
                _PersonsOrig = value;
                NotifyOfPropertyChange(() => PersonsOrig);
            }
        }
        public BindableCollection<Person> Persons
        {
            get => _Persons;
            set
            {
                _Persons = value;
                NotifyOfPropertyChange(() => Persons);
            }
        }
        public BindableCollection<Person> SelectPersons
        {
            get => _SelectPersons;
            set
            {
                _SelectPersons = value;
                NotifyOfPropertyChange(() => SelectPersons);
            }
        }
        public Visibility ButtonVisibility
        {
            get => _ButtonVisibility;
            set
            {
                _ButtonVisibility = value;
                NotifyOfPropertyChange(() => ButtonVisibility);
            }
        }
        public Visibility FilterVisibility
        {
            get => _FilterVisibility;
            set
            {
                _FilterVisibility = value;
                NotifyOfPropertyChange(() => FilterVisibility);
            }
        }
        public string Word
        {
            get => _word;
            set
            {
                _word = value;
                NotifyOfPropertyChange(() => Word);
            }
        }
        public bool IsDarkMode
        {
            get => _isDarkMode;
            set
            {
                _isDarkMode = value;
                NotifyOfPropertyChange(() => IsDarkMode);
            }
        }
        public bool IsSpecial
        {
            get => _isSpecial;
            set
            {
                _isSpecial = value;
                NotifyOfPropertyChange(() => IsSpecial);
            }
        }
        public int Count
        {
            get => _count;
            set
            {
                _count = value;
                NotifyOfPropertyChange(() => Count);
            }
        }

        public Recall SelecteCallRecall
        {
            get => _selecteCallRecall;
            set
            {
                _selecteCallRecall = value;
                NotifyOfPropertyChange(() => SelecteCallRecall);
            }
        }

        public BindableCollection<ClinicMHCategory> ClinicMHCategories
        {
            get => _ClinicMHCategories;
            set
            {
                _ClinicMHCategories = value;
                NotifyOfPropertyChange(() => ClinicMHCategories);
            }
        }
        public Calendar CalendarDateOn
        {
            get => _CalendarDateOn;
            set
            {
                _CalendarDateOn = value;
                NotifyOfPropertyChange(() => CalendarDateOn);
            }
        }
        public bool IsCalendarOpen
        {
            get => _IsCalendarOpen;
            set
            {
                _IsCalendarOpen = value;
                NotifyOfPropertyChange(() => IsCalendarOpen);
            }
        }
        public Visibility ShowBasicGrid
        {
            get => _showBasicGrid;
            set
            {
                _showBasicGrid = value;
                NotifyOfPropertyChange(() => ShowBasicGrid);
            }
        }

        /// <summary>
        /// The returned task of LoadDataAsync is not awaited, so the constructor returns before any
        /// data arrive. Errors are handled inside that method's try block.
        /// </summary>
        public RecallSpecialViewModel(EndpointFactory endpointFactory, Clinic clinic, LiveUpdateService service,
            Window ownerWindow)
        {
            _endpointFactory = endpointFactory;
            _liveUpdateService = service;
            _ownerWindow = ownerWindow;
            _clinic = clinic;
            DateOn = DateTime.Today;
            // Default minimum gap, in months, passed to the server as MinResendRecall.
            MonthForSpecial = 24;
            ButtonVisibility = Visibility.Hidden;
            FilterVisibility = Visibility.Hidden;
            // Written to the field directly, so no change notification is raised at construction.
            _isDarkMode = false;
            LoadDataAsync();
        }
        
        #region Methods
        /*
        * Method to load all Dropdown data needs for the Recalls 
        */
        public async Task LoadDataAsync()
        {
            try
            {
                // The two lookups run one after the other. If the clinic has no recall types,
                // SelectClinicRecallType becomes null.
                List<ClinicRecallType> RecallTypes = await _endpointFactory.RecallEndpoint.GetClinicRecallTypesByClinic(_clinic.IdClinic);
                ClinicRecallTypes = new BindableCollection<ClinicRecallType>(RecallTypes);
                SelectClinicRecallType = ClinicRecallTypes.FirstOrDefault();

                List<ClinicMHCategory> clinicMHCategories = await _endpointFactory.ClinicMHEndpoint.GetAllClinicMHCategoryByIdClinic(_clinic.IdClinic);
                ClinicMHCategories = new BindableCollection<ClinicMHCategory>(clinicMHCategories);
                // Placeholders are shared and fetched only while the shared list is empty, so
                // later screens reuse the first load. Language id 2 is used when the clinic has
                // none.
                if (SharedData.TextPlaceHolders.Count < 1)
                {
                    SharedData.TextPlaceHolders = (await _endpointFactory.MessagesEndPoint.GetTextPlaceHoldersTranslated(_clinic.IdLanugage.GetValueOrDefault(2))).ToList();
                }
                // Runs inside the same try block, so a failure to generate recalls is reported
                // with the same load error message.
                await GenerateRecalls();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ErrorHandling(ex, Resources.recallLoadSpecialDataError);
            }

        }

        public async Task GenerateRecalls()
        {
            
            // Asks for special recalls only, with no recall type filter and repeating recalls left
            // out. The date and month values come from the current bindings.
            RecallRequest request = new RecallRequest();
            request.IdClinic = _clinic.IdClinic;
            request.DateOn = DateOn;
            request.IdClinicRecallType = "";
            request.IsIncludeRepeating = false;
            request.IsIncludeSpecial = true;
            request.MinResendRecall = MonthForSpecial;
            List<Person> list = await _endpointFactory.PersonEndpoint.PotentialRecalls(request);
            PersonsOrig = new BindableCollection<Person>(list);
            // Persons is a separate collection built from PersonsOrig, so the displayed list can
            // be replaced without touching the full result.
            Persons = new BindableCollection<Person>(PersonsOrig);
            SelectPersons = new BindableCollection<Person>();
            // The buttons and the filter box show only when at least one patient came back.
            if (Persons.Count > 0)
            {
                ButtonVisibility = Visibility.Visible;
                FilterVisibility = Visibility.Visible;
            }
            else
            {
                ButtonVisibility = Visibility.Hidden;
                FilterVisibility = Visibility.Hidden;
            }
            Count = Persons.Count;
        }

        public void Close()
        {
            TryCloseAsync();
        }

        public void Filter()
        {
            if (Persons != null)
            {
                // With no search word, Persons is the PersonsOrig instance itself rather than a
                // new collection.
                Persons = PersonsOrig;
                if(Word != null)
                {
                    // The match is a case-sensitive substring search on first or last name. For
                    // example, "an" does not match "Anna", while an empty word matches everyone.
                    Persons = new BindableCollection<Person>(Persons.Where(x => x.FirstName.Contains(Word) || x.LastName.Contains(Word)));
                }
            }
            // Only the button visibility follows the filtered result; the filter box stays visible
            // so the user can change the word.
            if (Persons != null && Persons.Count > 0)
            {
                ButtonVisibility = Visibility.Visible;
            }
            else
            {
                ButtonVisibility = Visibility.Hidden;
            }
        }

        public void FocusTextBox(object sender, EventArgs args)
        {
            // Meant for a view event whose sender is the TextBox that should receive keyboard
            // focus.
            var textbox = sender as TextBox;
            textbox.Focus();
        }
        public void DataGridLoaded(DataGrid dg)
        {
            DataGrid = dg;
        }

        public void ReloadGrid()
        {
            // Refresh raises a reset notification so the bound grid redraws after row properties
            // change.
            _Persons.Refresh();
        }
        public void CallGridLoaded(DataGrid dataGrid)
        {
            DataCallGrid = dataGrid;
        }

        public void SelectOrUnselect()
        {
            // SelectAll and UnselectAll act on the grid stored by DataGridLoaded, so that handler
            // must have run first.
            if (!_allSelected)
            {
                DataGrid.SelectAll();
                _allSelected = true;
            }
            else
            {
                DataGrid.UnselectAll();
                _allSelected = false;
            }
        }
        public async Task OpenPatientDashboard(object sender)
        {
            // The sender is the Person bound to the clicked row. Fresh data are fetched by id
            // before the dashboard opens.
            Person senderPerson = (Person)sender;
            Person Person = await _endpointFactory.PersonEndpoint.GetPersonById(senderPerson.IdPerson);
            var dialog = new PatientDashboardView();
            var context = new PatientDashboardViewModel(SharedData.CurrentUser, _endpointFactory, SharedData.SelectedClinic, Person, "", _liveUpdateService, "", null);
            context.CameFromRecall = true;
            ViewModelBinder.Bind(context, dialog, null);
            dialog.Owner = _ownerWindow;
            // ShowDialog blocks until the dashboard closes, so the removal below runs only
            // afterwards.
            dialog.ShowDialog();

            Person = await _endpointFactory.PersonEndpoint.GetPersonById(senderPerson.IdPerson);
            // The patient is found in PersonsOrig by IdPerson rather than by reference. It is then
            // removed from both lists, so it leaves this screen whatever was done in the
            // dashboard.
            var personToBeRemoved = PersonsOrig.FirstOrDefault(r => r.IdPerson == senderPerson.IdPerson);
            PersonsOrig.Remove(personToBeRemoved);
            Persons.Remove(personToBeRemoved);
            _Persons.Refresh();
            _SelectPersons.Refresh();
        }
        public void SelectionChanged()
        {
            // When the basic grid is visible, Count shows all displayed rows; otherwise it shows
            // the selection. For example, with 12 rows and 3 selected, it shows 12 in the first
            // case and 3 in the second.
            Count = ShowBasicGrid == Visibility.Visible ? Persons.Count : SelectPersons.Count;
        }
        public void CalendarLoaded(object sender, EventArgs args)
        {
            // Stores the calendar control that SelectedDatesChanged reads.
            CalendarDateOn = sender as Calendar;
        }

        public void SelectedDatesChanged()
        {
            // Picking a date closes the popup.
            IsCalendarOpen = false;
            // The calendar must have been captured by CalendarLoaded. A cleared selection keeps
            // the date shown.
            DateOn = CalendarDateOn.SelectedDate ?? DateOn;
        }

        public void OpenCalendar()
        {
            // Each call flips the popup between open and closed.
            IsCalendarOpen = !IsCalendarOpen;
        }

        public void ResetCalendar()
        {
            // Only the date is reset. The patient list stays as it is until GenerateRecalls runs
            // again, because the DateOn setter does not query the server.
            DateOn = DateTime.Today;
            IsCalendarOpen = false;
        }

        #endregion
    }
}

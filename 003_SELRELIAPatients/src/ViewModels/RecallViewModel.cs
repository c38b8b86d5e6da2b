/*
 * Drives a recall screen for one clinic: it fetches the patients due for recall on a chosen date,
 * flags which contact details are usable, and lets the user work through a chosen subset by phone
 * call, printed letter, SMS or email. The constructor starts LoadDataAsync, which fills the recall
 * types, history categories and shared text placeholders and then calls GenerateRecalls to fetch
 * and validate the list. Three collections share the same Recall objects: RecallsOrig holds the
 * fetched list, Recalls the filtered view, and SelectRecalls the items copied in when an action
 * grid opens. Completing an action for an item removes it from the lists, after whatever server
 * update and medical history entry that action makes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Mail;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Caliburn.Micro;
using SELRELIA.CommonViews.Classes;
using SELRELIA.CommonViews.Common;
using SELRELIA.CommonViews.Message;
using SELRELIA.CommonViews.Views;
using SELRELIA.Library.Api;
using SELRELIA.Library.Classes;
using SELRELIA.Library.Services;
using SELRELIA.Patients.Views;
using SELRELIA.Translations;
using PelleZo.ApiRequest;
using PelleZo.ApiResponse;

namespace SELRELIA.Patients.ViewModels
{
    /// <summary>
    /// Derives from the Caliburn.Micro Screen, which supplies the NotifyOfPropertyChange used by
    /// every property below and the TryCloseAsync used by Close.
    /// </summary>
    public class RecallViewModel : Screen
    {
        /// <summary>
        /// True from construction until LoadDataAsync has filled the recall types; GenerateRecalls
        /// returns at once while it is set, because it reads SelectClinicRecallType, which is only
        /// chosen during loading.
        /// </summary>
        private bool _isLoading;
        /// <summary>
        /// Source of every server endpoint used here; it is also handed on to the patient dashboard
        /// and error views.
        /// </summary>
        public EndpointFactory _endpointFactory;
        /// <summary>
        /// Owner of the patient dashboard dialog, so the modal dashboard is tied to this window.
        /// </summary>
        private readonly Window _ownerWindow;

        //Properties --------------------------------
        private DataGrid _dataGrid;
        /// <summary>
        /// Set from the view through DataGridLoaded; SelectOrUnselect selects or clears its rows.
        /// </summary>
        public DataGrid DataGrid
        {
            get => _dataGrid;
            set
            {
                _dataGrid = value;
                NotifyOfPropertyChange(() => DataGrid);
            }
        }
        /// <summary>
        /// Remembers the state of the select-all control. GenerateRecalls reapplies it to freshly
        /// fetched items, and SelectOrUnselect flips it as well, so both kinds of selection share
        /// this one flag.
        /// </summary>
        private bool _allSelected;
        private DataGrid _dataCallGrid;
        public DataGrid DataCallGrid
        {
            get => _dataCallGrid;
            set
            {
                _dataCallGrid = value;
                NotifyOfPropertyChange(() => DataCallGrid);
            }
        }
        private Clinic _clinic;
        /// <summary>
        /// Clinic whose recalls are listed; its IdClinic goes into the requests and it fills
        /// placeholders in letters and messages.
        /// </summary>
        public Clinic Clinic
        {
            get => _clinic;
            set
            {
                _clinic = value;
                NotifyOfPropertyChange(() => Clinic);
            }
        }
        //Filters 
        private bool _IsCalendarOpen;
        /// <summary>
        /// Open state of the date picker popup; OpenCalendar toggles it, and a date choice or reset
        /// closes it.
        /// </summary>
        public bool IsCalendarOpen
        {
            get => _IsCalendarOpen;
            set
            {
                _IsCalendarOpen = value;
                NotifyOfPropertyChange(() => IsCalendarOpen);
            }
        }
        private DateTime _DateOn;
        /// <summary>
        /// Date the recall list is computed for; it starts at today. Setting it does not refetch by
        /// itself; SelectedDatesChanged calls GenerateRecalls after setting it.
        /// </summary>
        public DateTime DateOn
        {
            get => _DateOn;
            set
            {
                _DateOn = value;
                NotifyOfPropertyChange(() => DateOn);
            }
        }
        private int _DaysOfLastRecall;
        /// <summary>
        /// Sent as MinResendRecall in each recall request; it starts at the int default of 0.
        /// </summary>
        public int DaysOfLastRecall
        {
            get => _DaysOfLastRecall;
            set
            {
                _DaysOfLastRecall = value;
                NotifyOfPropertyChange(() => DaysOfLastRecall);
            }
        }
        private int _MonthForSpecial;
        public int MonthForSpecial
        {
            get => _MonthForSpecial;
            set
            {
                _MonthForSpecial = value;
                NotifyOfPropertyChange(() => MonthForSpecial);
            }
        }
        private BindableCollection<ClinicRecallType> _ClinicRecallTypes;

        /// <summary>
        /// Recall types of the clinic with an extra first entry standing for all types; the letter,
        /// SMS and email methods look up a recall's type here to find its message id.
        /// </summary>
        public BindableCollection<ClinicRecallType> ClinicRecallTypes
        {
            get => _ClinicRecallTypes;
            set
            {
                _ClinicRecallTypes = value;
                NotifyOfPropertyChange(() => ClinicRecallTypes);
            }
        }
        private ClinicRecallType _SelectClinicRecallType;
        /// <summary>
        /// Type filter for GenerateRecalls; its IdClinicRecallType is sent as it is, an empty
        /// string for the first entry.
        /// </summary>
        public ClinicRecallType SelectClinicRecallType
        {
            get => _SelectClinicRecallType;
            set
            {
                _SelectClinicRecallType = value;
                NotifyOfPropertyChange(() => SelectClinicRecallType);
            }
        }
        private BindableCollection<Recall> _RecallsOrig;
        /// <summary>
        /// Unfiltered list of the last fetch. Filter rebuilds Recalls from it, so actions remove
        /// handled items here too, otherwise they would come back on the next filter.
        /// </summary>
        public BindableCollection<Recall> RecallsOrig
        {
            get => _RecallsOrig;
            set
            {
                _RecallsOrig = value;
                NotifyOfPropertyChange(() => RecallsOrig);
            }
        }
        private BindableCollection<Recall> _Recalls;
        /// <summary>
        /// List shown in the basic grid, RecallsOrig narrowed by Word. When no word is set it is
        /// the very same collection instance as RecallsOrig, so a second Remove on that instance
        /// simply finds nothing.
        /// </summary>
        public BindableCollection<Recall> Recalls
        {
            get => _Recalls;
            set
            {
                _Recalls = value;
                NotifyOfPropertyChange(() => Recalls);
            }
        }
        private BindableCollection<Recall> _SelectRecalls;
        /// <summary>
        /// Items copied from Recalls when an action grid opens; the call, letter, SMS and email
        /// grids work on this list.
        /// </summary>
        public BindableCollection<Recall> SelectRecalls
        {
            get => _SelectRecalls;
            set
            {
                _SelectRecalls = value;
                NotifyOfPropertyChange(() => SelectRecalls);
            }
        }
        private Visibility _ButtonVisibility;
        /// <summary>
        /// Shows the action buttons; GenerateRecalls and Filter make them visible only when Recalls
        /// has items, and the action grids hide them.
        /// </summary>
        public Visibility ButtonVisibility
        {
            get => _ButtonVisibility;
            set
            {
                _ButtonVisibility = value;
                NotifyOfPropertyChange(() => ButtonVisibility);
            }
        }
        private Visibility _FilterVisibility;
        /// <summary>
        /// The filter controls are hidden while an action grid is open and shown again by Close.
        /// </summary>
        public Visibility FilterVisibility
        {
            get => _FilterVisibility;
            set
            {
                _FilterVisibility = value;
                NotifyOfPropertyChange(() => FilterVisibility);
            }
        }
        public string _word;
        /// <summary>
        /// Search text used by Filter; setting it does not filter by itself.
        /// </summary>
        public string Word
        {
            get => _word;
            set
            {
                _word = value;

                NotifyOfPropertyChange(() => Word);
            }
        }

        //Visibility ------------------------
        private bool _isDarkMode;
        public bool IsDarkMode
        {
            get => _isDarkMode;
            set
            {
                _isDarkMode = value;
                NotifyOfPropertyChange(() => IsDarkMode);
            }
        }
        private bool _isIncludeRepeating;
        /// <summary>
        /// Sent in the recall request as IsIncludeRepeating; it starts false.
        /// </summary>
        public bool IsIncludeRepeating
        {
            get => _isIncludeRepeating;
            set
            {
                _isIncludeRepeating = value;
                NotifyOfPropertyChange(() => IsIncludeRepeating);
            }
        }
        private Visibility _showBasicGrid;
        /// <summary>
        /// Close and SelectionChanged test this flag to tell the basic list from an open action
        /// grid.
        /// </summary>
        public Visibility ShowBasicGrid
        {
            get => _showBasicGrid;
            set
            {
                _showBasicGrid = value;
                NotifyOfPropertyChange(() => ShowBasicGrid);
            }
        }
        private Visibility _showCallGrid;
        public Visibility ShowCallGrid
        {
            get => _showCallGrid;
            set
            {
                _showCallGrid = value;
                NotifyOfPropertyChange(() => ShowCallGrid);
            }
        }
        private Visibility _showSMSGrid;
        public Visibility ShowSMSGrid
        {
            get => _showSMSGrid;
            set
            {
                _showSMSGrid = value;
                NotifyOfPropertyChange(() => ShowSMSGrid);
            }
        }
        private Visibility _showEmailGrid;
        public Visibility ShowEmailGrid
        {
            get => _showEmailGrid;
            set
            {
                _showEmailGrid = value;
                NotifyOfPropertyChange(() => ShowEmailGrid);
            }
        }
        private Visibility _showLetterGrid;
        public Visibility ShowLetterGrid
        {
            get => _showLetterGrid;
            set
            {
                _showLetterGrid = value;
                NotifyOfPropertyChange(() => ShowLetterGrid);
            }
        }
        private Visibility _showMainViewButton;
        /// <summary>
        /// Back button shown while an action grid is open; MainView returns through Close.
        /// </summary>
        public Visibility ShowMainViewButton
        {
            get => _showMainViewButton;
            set
            {
                _showMainViewButton = value;
                NotifyOfPropertyChange(() => ShowMainViewButton);
            }
        }
        private int _count;
        /// <summary>
        /// Number shown for the grid in view: Recalls in the basic grid, SelectRecalls in an action
        /// grid, as SelectionChanged computes it; the actions set it again after each removal.
        /// </summary>
        public int Count
        {
            get => _count;
            set
            {
                _count = value;
                NotifyOfPropertyChange(() => Count);
            }
        }
        private Recall _selecteCallRecall;
        public Recall SelecteCallRecall
        {
            get => _selecteCallRecall;
            set
            {
                _selecteCallRecall = value;
                NotifyOfPropertyChange(() => SelecteCallRecall);
            }
        }
        private BindableCollection<ClinicMHCategory> _ClinicMHCategories;
        /// <summary>
        /// History categories of the clinic; InsertMH takes the one with short name RC for the
        /// selected clinic.
        /// </summary>
        public BindableCollection<ClinicMHCategory> ClinicMHCategories
        {
            get => _ClinicMHCategories;
            set
            {
                _ClinicMHCategories = value;
                NotifyOfPropertyChange(() => ClinicMHCategories);
            }
        }
        private System.Windows.Controls.Calendar _CalendarDateOn;
        /// <summary>
        /// Calendar control handed over by CalendarLoaded; SelectedDatesChanged reads its selected
        /// date.
        /// </summary>
        public System.Windows.Controls.Calendar CalendarDateOn
        {
            get => _CalendarDateOn;
            set
            {
                _CalendarDateOn = value;
               NotifyOfPropertyChange(() => CalendarDateOn);
            }
        }
        /// <summary>
        /// Passed on to the patient dashboard opened from a recall.
        /// </summary>
        private LiveUpdateService _liveUpdateService;

        //Constructor ------------------------
        public RecallViewModel(EndpointFactory endpointFactory, Clinic clinic, LiveUpdateService service, Window ownerWindow)
        {
            _isLoading = true;
            _endpointFactory = endpointFactory;
            _liveUpdateService = service;
            _ownerWindow = ownerWindow;
            _clinic = clinic;
            DateOn = DateTime.Today;
            MonthForSpecial = 24;
            ButtonVisibility = Visibility.Collapsed;
            FilterVisibility = Visibility.Visible;
            // These two are set through their fields, so no change notification is raised for
            // them.
            _isIncludeRepeating = false;
            _isDarkMode = false;

            ShowBasicGrid = Visibility.Visible;
            ShowCallGrid = Visibility.Collapsed;
            ShowEmailGrid = Visibility.Collapsed;
            ShowLetterGrid = Visibility.Collapsed;
            ShowSMSGrid = Visibility.Collapsed;
            ShowMainViewButton = Visibility.Collapsed;

            // The returned task is not awaited, so loading may go on after the constructor
            // returns; LoadDataAsync catches and reports its own errors.
            LoadDataAsync();
        }

        //Methods  --------------------------
        public async Task LoadDataAsync()
        {
            try
            {
                //Types
                var types = await _endpointFactory.RecallEndpoint.GetClinicRecallTypesByClinic(_clinic.IdClinic);
                ClinicRecallTypes = new BindableCollection<ClinicRecallType>(types);
                // Entry for all types, with an empty id and the translated label, placed first and
                // selected so the first fetch asks with an empty type id.
                var allTypesPlaceholder = new ClinicRecallType() { IdClinicRecallType = "", Name = Resources.all, IsDentist = false };
                ClinicRecallTypes.Insert(0, allTypesPlaceholder);
                SelectClinicRecallType = ClinicRecallTypes.FirstOrDefault();

                //Category
                var cats = await _endpointFactory.ClinicMHEndpoint.GetAllClinicMHCategoryByIdClinic(_clinic.IdClinic);
                ClinicMHCategories = new BindableCollection<ClinicMHCategory>(cats);

                //Text place holders
                if (SharedData.TextPlaceHolders.Count < 1)
                {
                    List<TextPlaceHolder> listPH =
                        await _endpointFactory.MessagesEndPoint.GetTextPlaceHoldersTranslated(_clinic.IdLanugage ?? 2);
                    SharedData.TextPlaceHolders = new BindableCollection<TextPlaceHolder>(listPH)
                        .ToList();
                }

                _isLoading = false;
                await GenerateRecalls();
            }
            catch (Exception exe)
            {
                ExceptionHelper.ErrorHandling(exe, Resources.recallLoadDataError);
            }
        }
        /// <summary>
        /// Fetches the recalls for DateOn with the current filters, keeps the raw list in
        /// RecallsOrig, and sets Recalls to a new collection holding the same objects once
        /// CheckValidity has flagged them. It then empties SelectRecalls and resets the view to the
        /// basic grid, leaving any open action grid. If the select-all control was checked, the new
        /// items are selected as well.
        /// </summary>
        public async Task GenerateRecalls()
        {
            if (_isLoading) return;
            var rrequest = new RecallRequest()
            {
                IdClinic = _clinic.IdClinic,
                DateOn = DateOn,
                IdClinicRecallType = SelectClinicRecallType.IdClinicRecallType,
                IsIncludeRepeating = IsIncludeRepeating,
                IsIncludeSpecial = false,
                MinResendRecall = DaysOfLastRecall
            };
            var recalls = await _endpointFactory.RecallEndpoint.RecallsByDateOn(rrequest);
            RecallsOrig = new BindableCollection<Recall>(recalls);
            // CheckValidity changes the items in place and returns the same collection, so
            // RecallsOrig and Recalls hold the same flagged objects.
            Recalls = new BindableCollection<Recall>(CheckValidity(RecallsOrig));
            SelectRecalls = new BindableCollection<Recall>();

            if (Recalls.Count > 0)
                ButtonVisibility = Visibility.Visible;
            else
                ButtonVisibility = Visibility.Collapsed;

            ShowBasicGrid = Visibility.Visible;
            ShowCallGrid = Visibility.Collapsed;
            ShowSMSGrid = Visibility.Collapsed;
            ShowEmailGrid = Visibility.Collapsed;
            ShowLetterGrid = Visibility.Collapsed;
            ShowMainViewButton = Visibility.Collapsed;

            Count = Recalls.Count;
            if (_allSelected)
                SelectAllChecked();
        }
        /// <summary>
        /// From the basic grid this closes the screen; from an action grid it returns to the basic
        /// grid and shows the buttons and filter again. SelectRecalls keeps its items; the next
        /// action rebuilds it.
        /// </summary>
        public void Close()
        {
            if (ShowBasicGrid == Visibility.Visible)
                TryCloseAsync();
            else
            {
                ShowBasicGrid = Visibility.Visible;
                ShowCallGrid = Visibility.Collapsed;
                ShowSMSGrid = Visibility.Collapsed;
                ShowEmailGrid = Visibility.Collapsed;
                ShowLetterGrid = Visibility.Collapsed;
                ShowMainViewButton = Visibility.Collapsed;
                ButtonVisibility = Visibility.Visible;
                FilterVisibility = Visibility.Visible;
            }
        }
        /// <summary>
        /// Starts again from RecallsOrig each time, so a word narrows the full list, not the
        /// previous result. string.Contains is case-sensitive: the word "an" matches a first name
        /// "Jana" but not "Anja". An empty word matches every item, and a null word leaves Recalls
        /// as the RecallsOrig instance itself.
        /// </summary>
        public void Filter()
        {
            // Nothing is filtered before the first fetch has set Recalls.
            if (this.Recalls is not null)
            {
                Recalls = RecallsOrig;
                if (Word is not null)
                    Recalls = new BindableCollection<Recall>(Recalls.Where(x =>
                            x.PersonFirstName.Contains(Word) || x.PersonLastName.Contains(Word)));
            }
            if (Recalls is not null && Recalls.Count > 0)
                ButtonVisibility = Visibility.Visible;
            else ButtonVisibility = Visibility.Collapsed;
        }
        /// <summary>
        /// Gives keyboard focus to the TextBox that raised the event.
        /// </summary>
        public void FocusTextBox(object sender, EventArgs args)
        {
            (sender as TextBox).Focus();
        }
        public void DataGridLoaded(DataGrid dg)
        {
            DataGrid = dg;
        }
        /// <summary>
        /// Refresh on the BindableCollection raises a reset notification, so bound grids read the
        /// items again and show IsSelected values changed directly on them.
        /// </summary>
        public void ReloadGrid()
        {
            _Recalls.Refresh();
        }
        /// <summary>
        /// Marks every listed item selected and remembers that, so GenerateRecalls selects the next
        /// fetch too. Only items in Recalls are marked, so with a word filter on, items of
        /// RecallsOrig hidden by it keep their state.
        /// </summary>
        public void SelectAllChecked()
        {
            if (this.Recalls is not null)
            {
                foreach (var recle in Recalls)
                {
                    recle.IsSelected = true;
                }
                ReloadGrid();
            }
            _allSelected = true;
        }
        /// <summary>
        /// Clears IsSelected on every item in Recalls, refreshes the grid and forgets the
        /// select-all state.
        /// </summary>
        public void SelectAllUnchecked()
        {
            foreach (var recle in Recalls)
            {
                recle.IsSelected = false;
            }
            ReloadGrid();
            _allSelected = false;
        }
        public void CallGridLoaded(DataGrid dataGrid)
        {
            DataCallGrid = dataGrid;
        }
        /// <summary>
        /// Selects or clears all rows of the grid supplied by DataGridLoaded. It flips the same
        /// _allSelected flag as the checkbox handlers, but changes only the grid's row selection,
        /// not the items' IsSelected.
        /// </summary>
        public void SelectOrUnselect()
        {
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
        /// <summary>
        /// Sets PhoneNotValid, FormatedPhone, EmailNotValid and AddressNotValid on each recall and
        /// returns the same collection. Items are checked in parallel; each iteration writes only
        /// to its own recall and reads the shared country list. If any iteration throws,
        /// Parallel.ForEach rethrows after the loop wrapped in an AggregateException, which is
        /// reported before null is returned.
        /// </summary>
        public BindableCollection<Recall> CheckValidity(BindableCollection<Recall> recalls)
        {
            try
            {
                if (recalls is not null)
                {
                    Parallel.ForEach(recalls, recall =>
                    {
                        // The number is built as prefix plus the local number with its leading
                        // zeros stripped, so a prefix "+41" and a local "079..." become
                        // "+4179...". A missing PersonPhone1 leaves the prefix alone, which
                        // is not a valid number.
                        string phone = recall.PersonPrefixPhone1 + recall.PersonPhone1?.TrimStart('0');
                        // The country is found by matching the recall's prefix against each
                        // country's PhonePrefix; an unknown or missing prefix falls back to CH for
                        // the mobile check.
                        var country = SharedData.Countries.FirstOrDefault(x => x.PhonePrefix == recall.PersonPrefixPhone1);
                        string countryCode = country is not null ? country.Code2Letters : "CH";
                        // Only numbers that pass the mobile check for that country count as valid,
                        // and only valid numbers get a FormatedPhone in international form.
                        recall.PhoneNotValid = string.IsNullOrEmpty(phone) || !PhoneNumberUtils.CheckIfValidMobileNumberWithCountryCode(phone, countryCode);
                        if (recall.PhoneNotValid)
                            recall.FormatedPhone = "";
                        else
                            recall.FormatedPhone = PhoneNumberUtils.PhoneNumberConverterInternational(phone);
                        recall.EmailNotValid = !IsValidEmail(recall.PersonEmail);
                        // An address is usable only when both PersonAddress and PersonCity are
                        // filled; PrintLetterToAll skips recalls that fail this.
                        recall.AddressNotValid = string.IsNullOrEmpty(recall.PersonAddress) || string.IsNullOrEmpty(recall.PersonCity);
                    });
                }
                return recalls;
            }
            catch (Exception exe)
            {
                ExceptionHelper.ErrorHandling(exe, Resources.validityCheckError);
                return null;
            }
        }
        /// <summary>
        /// Copies the checked items of Recalls into SelectRecalls and swaps to the call grid.
        /// SelectionChanged must run after ShowBasicGrid is collapsed, so that Count shows the
        /// number copied.
        /// </summary>
        public void CallSelected()
        {
            SelectRecalls = new BindableCollection<Recall>(Recalls.Where(x => x.IsSelected));

            ShowBasicGrid = Visibility.Collapsed;
            ShowCallGrid = Visibility.Visible;
            ButtonVisibility = Visibility.Collapsed;
            FilterVisibility = Visibility.Collapsed;
            ShowMainViewButton = Visibility.Visible;
            SelectionChanged();
        }
        public void MainView()
        {
            Close();
        }
        /// <summary>
        /// Opens the patient dashboard for the recall's person as a modal dialog, then reloads the
        /// person after it closes and copies the fresh contact data into the matching recall of
        /// each list.
        /// </summary>
        public async Task OpenPatientDashboard(object sender)
        {
            var recall = (Recall)sender;
            var person = await _endpointFactory.PersonEndpoint.GetPersonById(recall.IdPerson);
            var view = new PatientDashboardView();
            // The dashboard gets the shared current user and selected clinic, empty strings and
            // null for its other arguments, and is told it came from the recall screen.
            var viewModel = new PatientDashboardViewModel(SharedData.CurrentUser, _endpointFactory, SharedData.SelectedClinic, person, "", _liveUpdateService, "", null);
            viewModel.CameFromRecall = true;
            viewModel.CameFromReminder = false;
            viewModel.CameFromWaitingList = false;
            ViewModelBinder.Bind(viewModel, view, null);
            view.Owner = _ownerWindow;
            // ShowDialog blocks until the dashboard is closed, so the reload below happens only
            // after the user has left it.
            view.ShowDialog();
            person = await _endpointFactory.PersonEndpoint.GetPersonById(recall.IdPerson);
            // Each list is searched by IdRecall and refreshed on its own; when two lists hold the
            // same object, the second update writes the same values again, and updateItem ignores
            // a list without the item.
            var itemToUpdate = RecallsOrig.FirstOrDefault(r => r.IdRecall == recall.IdRecall);
            updateItem(person, itemToUpdate);
            _RecallsOrig.Refresh();
            itemToUpdate = Recalls.FirstOrDefault(r => r.IdRecall == recall.IdRecall);
            updateItem(person, itemToUpdate);
            _Recalls.Refresh();
            itemToUpdate = SelectRecalls.FirstOrDefault(r => r.IdRecall == recall.IdRecall);
            updateItem(person, itemToUpdate);
            _SelectRecalls.Refresh();
        }
        /// <summary>
        /// Copies the email and the three phone pairs from the person into the recall and
        /// recomputes EmailNotValid and PhoneNotValid by the same rules as CheckValidity;
        /// FormatedPhone and AddressNotValid keep their earlier values.
        /// </summary>
        private void updateItem(Person p, Recall itemToUpdate)
        {
            if (itemToUpdate is not null)
            {
                string countryCode = "";
                string phoneNrPrefix = "";
                // The prefixed number and country are read from the person as the dashboard left
                // it, so the phone check uses the new values.
                phoneNrPrefix = p.PrefixPhone1 + p.Phone1?.TrimStart('0');
                string country = SharedData.Countries.Find(x => x.PhonePrefix == p.PrefixPhone1)?.Code2Letters;
                if (country == null)
                {
                    countryCode = "CH";
                }
                else
                {
                    countryCode = country;
                }
                itemToUpdate.PersonEmail = p.Email;
                itemToUpdate.PersonPrefixPhone1 = p.PrefixPhone1;
                itemToUpdate.PersonPhone1 = p.Phone1;
                itemToUpdate.PersonPrefixPhone2 = p.PrefixPhone2;
                itemToUpdate.PersonPhone2 = p.Phone2;
                itemToUpdate.PersonPrefixPhone3 = p.PrefixPhone3;
                itemToUpdate.PersonPhone3 = p.Phone3;
                itemToUpdate.EmailNotValid = !IsValidEmail(p.Email);
                itemToUpdate.PhoneNotValid = string.IsNullOrEmpty(phoneNrPrefix) || !PhoneNumberUtils.CheckIfValidMobileNumberWithCountryCode(phoneNrPrefix, countryCode);
            }
        }
        /// <summary>
        /// Records that the patient accepted on the phone: stamps today as last recall and phone
        /// date, saves the recall, writes a history entry and drops the item from all three lists.
        /// If a call throws, the error is reported and the steps after it are skipped, so the item
        /// stays listed.
        /// </summary>
        public async Task ButtonAccepted(Recall recall)
        {
            try
            {
                recall.LastRecallDate = DateTime.Today;
                recall.PhoneDate = DateTime.Today;

                // An id of exactly 11 characters is updated in place; any other id is saved as a
                // new recall with the fixed code and period values below, IsStopped false and an
                // empty type id.
                if (recall.IdRecall.Length == 11) //recall with 11 characters as Id are repeating recalls
                    await _endpointFactory.RecallEndpoint.UpdateRecall(recall);
                else
                {
                    recall.IdClinic = _clinic.IdClinic;
                    recall.IsStopped = Convert.ToBoolean(0);
                    recall.IdRecallCode = 2;
                    recall.IdRecallPeriod = 1;
                    recall.IdClinicRecallType = "";
                    await _endpointFactory.RecallEndpoint.InsertRecall(recall);

                }

                await InsertMH(recall, Resources.phoneRecallAccepted);

                //Remove item from list
                SelectRecalls.Remove(recall);
                Recalls.Remove(recall);
                RecallsOrig.Remove(recall);
                // Count is taken from SelectRecalls, the list of the open action grid.
                Count = SelectRecalls.Count;
            }
            catch (Exception exe)
            {
                ExceptionHelper.ErrorHandling(exe, Resources.acceptedRecallError);
            }
        }
        /// <summary>
        /// Writes a medical history entry for the recall's person, dated today, with the given
        /// text, no tooth number and the category whose short name is RC. The clinic comes from
        /// SharedData.SelectedClinic, not from _clinic, both for the entry and for picking the
        /// category.
        /// </summary>
        private async Task InsertMH(Recall item, string text)
        {
            MedicalHistory mh = new MedicalHistory
            {
                IdPerson = item.IdPerson,
                IdClinic = SharedData.SelectedClinic.IdClinic,
                Date = DateTime.Today,
                Text = text,
                ToothNo = "",
                IdClinicMHCategory = ClinicMHCategories?.FirstOrDefault(x => x.ShortName == "RC" && x.IdClinic == SharedData.SelectedClinic.IdClinic).IdClinicMHCategory
            };
            await _endpointFactory.ClinicMHEndpoint.InsertMedicalHistory(mh);
        }
        /// <summary>
        /// Records a refusal like ButtonAccepted, but also adds one to NoAppRecallNo and writes the
        /// history entry before saving, so a failed save leaves the entry in place while the item
        /// stays listed.
        /// </summary>
        public async Task ButtonNoAccepted(Recall recall)
        {
            try
            {
                recall.LastRecallDate = DateTime.Today;
                recall.PhoneDate = DateTime.Today;
                recall.NoAppRecallNo += 1;
                await InsertMH(recall, Resources.phoneRecallRejected);

                if (recall.IdRecall.Length == 11) //recall with 11 characters as Id are repeating recalls
                    await _endpointFactory.RecallEndpoint.UpdateRecall(recall);
                else
                {
                    recall.IdClinic = _clinic.IdClinic;
                    recall.IsStopped = Convert.ToBoolean(0);
                    recall.IdRecallCode = 2;
                    recall.IdRecallPeriod = 1;
                    recall.IdClinicRecallType = "";
                    await _endpointFactory.RecallEndpoint.InsertRecall(recall);
                }



                //Remove item from lists
                SelectRecalls.Remove(recall);
                Count = SelectRecalls.Count;
                Recalls.Remove(recall);
                RecallsOrig.Remove(recall);
            }
            catch (Exception exe)
            {
                ExceptionHelper.ErrorHandling(exe, Resources.recallRejectedError);
            }
        }
        /// <summary>
        /// Drops the item from the call list only; it stays in Recalls and RecallsOrig with
        /// IsSelected left as it is, so if still set the next CallSelected copies it in again.
        /// </summary>
        public void ButtonRemove(Recall item)
        {
            try
            {
                //Remove item from lists
                SelectRecalls.Remove(item);
                Count = SelectRecalls.Count;
            }
            catch (Exception exe)
            {
                // Errors here open an ErrorView dialog directly instead of going through
                // ExceptionHelper.
                ErrorView errorView = new ErrorView();
                CommonViews.ViewModels.ErrorViewModel errorViewModel = new CommonViews.ViewModels.ErrorViewModel(_endpointFactory, Resources.recallError, Resources.error, exe, null);
                ViewModelBinder.Bind(errorViewModel, errorView, null);
                errorView.ShowDialog();
            }
        }
        /// <summary>
        /// Records an unanswered call with a history entry only: the recall itself is not saved, so
        /// its dates and counter stay as they were, and the item leaves all three lists.
        /// </summary>
        public async Task ButtonNoAnswer(Recall item)
        {
            try
            {
                await InsertMH(item, Resources.noAnswer);
                //Remove item from lists
                SelectRecalls.Remove(item);
                Count = SelectRecalls.Count;
                Recalls.Remove(item);
                RecallsOrig.Remove(item);
            }
            catch (Exception exe)
            {
                ErrorView errorView = new ErrorView();
                CommonViews.ViewModels.ErrorViewModel errorViewModel = new CommonViews.ViewModels.ErrorViewModel(_endpointFactory, Resources.recallError, Resources.error, exe, null);
                ViewModelBinder.Bind(errorViewModel, errorView, null);
                errorView.ShowDialog();
            }
        }
        /// <summary>
        /// Same as CallSelected, but opens the letter grid.
        /// </summary>
        public void LetterSelected()
        {
            SelectRecalls = new BindableCollection<Recall>(Recalls.Where(x => x.IsSelected));

            ShowBasicGrid = Visibility.Collapsed;
            ShowLetterGrid = Visibility.Visible;
            ButtonVisibility = Visibility.Collapsed;
            FilterVisibility = Visibility.Collapsed;
            ShowMainViewButton = Visibility.Visible;
            SelectionChanged();
        }
        /// <summary>
        /// Builds the letter and hands it to PrintOrPreview; when no letter could be built or that
        /// call returns false, nothing is recorded and the item stays. Otherwise it stamps today as
        /// last recall and letter date, adds one to NoAppRecallNo, writes the history entry, saves
        /// and removes the item.
        /// </summary>
        public async Task PrintLetter(Recall recall)
        {
            var letter = await GetLetter(recall);
            if (letter == null || !PrintHelper.PrintOrPreview(new FlowDocument(letter), Resources.recallLetters, true))
                return;
            recall.LastRecallDate = DateTime.Today;
            recall.LetterDate = DateTime.Today;
            recall.NoAppRecallNo = recall.NoAppRecallNo + 1;
            await InsertMH(recall, Resources.recallLetterSent);
            await _endpointFactory.RecallEndpoint.UpdateRecall(recall);
            Recalls.Remove(recall);
            RecallsOrig.Remove(recall);
            SelectRecalls.Remove(recall);
            Count = SelectRecalls.Count;
        }
        public async Task PrintLetterToAll()
        {
            // Recalls with an invalid address get no letter and are neither updated nor removed;
            // they stay selected for handling another way. The letters print as one document, a
            // page each.
            var letters = new FlowDocument();
            foreach (Recall recall in SelectRecalls.Where(x => !x.AddressNotValid))
            {
                var letter = await GetLetter(recall);
                // One missing letter text or failed lookup stops the whole batch before anything
                // is printed or recorded.
                if (letter == null)
                    return;
                // Every letter after the first starts on a new page; the first sees an empty
                // document and gets no break.
                letter.BreakPageBefore = letters.Blocks.Count > 0;
                letters.Blocks.Add(letter);
            }
            if (letters.Blocks.Count == 0 || !PrintHelper.PrintOrPreview(letters, Resources.recallLetters, true))
                return;
            // Recording runs only after a successful print; the filter picks the same recalls as
            // the loop above.
            foreach (Recall recall in SelectRecalls.Where(x => !x.AddressNotValid))
            {
                recall.LastRecallDate = DateTime.Today;
                recall.LetterDate = DateTime.Today;
                recall.NoAppRecallNo = recall.NoAppRecallNo + 1;
                await InsertMH(recall, Resources.recallLetterSent);
                await _endpointFactory.RecallEndpoint.UpdateRecall(recall);
            }
            // The first two RemoveRange calls enumerate SelectRecalls lazily, which works because
            // it is not changed there; the last must copy with ToList first, since removing from
            // SelectRecalls while enumerating it would throw an InvalidOperationException.
            Recalls.RemoveRange(SelectRecalls.Where(x => !x.AddressNotValid));
            RecallsOrig.RemoveRange(SelectRecalls.Where(x => !x.AddressNotValid));
            SelectRecalls.RemoveRange(SelectRecalls.Where(x => !x.AddressNotValid).ToList());
            Count = SelectRecalls.Count;
        }
        /// <summary>
        /// The recall type's letter text with its placeholders filled for the recall's person, as
        /// SendSMS makes its text; null, after a notice, when the type has no letter text.
        /// </summary>
        private async Task<Paragraph> GetLetter(Recall recall)
        {
            try
            {
                // The letter message id comes from the recall's own type, not from the type
                // filter.
                var clinicRecallType = ClinicRecallTypes.FirstOrDefault(x => x.IdClinicRecallType == recall.IdClinicRecallType);
                var msg = await _endpointFactory.MessagesEndPoint.GetClinicMessageStandardTextById(clinicRecallType.IdMessageLetter);
                if (string.IsNullOrEmpty(msg.Text))
                {
                    NoMessageText(Resources.letter);
                    return null;
                }
                var person = await _endpointFactory.PersonEndpoint.GetPersonById(recall.IdPerson);
                // Placeholders are filled from this clinic and the freshly loaded person.
                return new Paragraph(new Run(PlaceHolderHelper.ReplacePlaceHolders(msg.Text, new List<object> { _clinic, person })));
            }
            catch (Exception exe)
            {
                ExceptionHelper.ErrorHandling(exe, Resources.recallError);
                return null;
            }
        }
        /// <summary>
        /// Same as CallSelected, but opens the SMS grid.
        /// </summary>
        public void SMSSelected()
        {
            SelectRecalls = new BindableCollection<Recall>(Recalls.Where(x => x.IsSelected));

            ShowBasicGrid = Visibility.Collapsed;
            ShowSMSGrid = Visibility.Visible;
            ButtonVisibility = Visibility.Collapsed;
            FilterVisibility = Visibility.Collapsed;
            ShowMainViewButton = Visibility.Visible;
            SelectionChanged();
        }
        /// <summary>
        /// Sends the message of the recall's type by SMS and records it. It returns false only when
        /// the type has no SMS text or an exception occurs, which stops SendSMSToAll. An empty
        /// number or a send that TrySendSms reports as failed still removes the item and returns
        /// true, but leaves the recall unsaved.
        /// </summary>
        public async Task<bool> SendSMS(Recall recall)
        {
            try
            {
                var ClinicRecallType = ClinicRecallTypes.FirstOrDefault(x => x.IdClinicRecallType == recall.IdClinicRecallType) as ClinicRecallType;
                string cmstId = ClinicRecallType.IdMessageSMS;

                // Message text and person are fetched at the same time; after WhenAll both tasks
                // are complete, so Result returns without blocking.
                var getMessageStandardTextTask = _endpointFactory.MessagesEndPoint.GetClinicMessageStandardTextById(cmstId);
                var getPersonTask = _endpointFactory.PersonEndpoint.GetPersonById(recall.IdPerson);

                await Task.WhenAll(getMessageStandardTextTask, getPersonTask);

                var msg = getMessageStandardTextTask.Result;
                var person = getPersonTask.Result;

                if (string.IsNullOrEmpty(msg.Text))
                {
                    NoMessageText("SMS");
                    return false;
                }

                var smsMessage = new SmsMessage();
                smsMessage.IdClinic = _clinic.IdClinic;
                smsMessage.Text = PlaceHolderHelper.ReplacePlaceHolders(msg.Text, new List<object> { _clinic, person });
                // The number is built as in CheckValidity, the prefix plus the local number
                // without leading zeros.
                smsMessage.To = recall.PersonPrefixPhone1 + recall.PersonPhone1.TrimStart('0');
                if (!string.IsNullOrEmpty(smsMessage.To))
                {
                    if (await MessageHelper.TrySendSms(_endpointFactory, person, smsMessage))
                    {
                        // These stamps use DateTime.Now, so they carry the time of sending, unlike
                        // the date-only stamps of the call and letter actions.
                        recall.LastRecallDate = DateTime.Now;
                        recall.SMSDate = DateTime.Now;
                        recall.NoAppRecallNo = recall.NoAppRecallNo + 1;
                        await InsertMH(recall, Resources.recallBySms);
                        await _endpointFactory.RecallEndpoint.UpdateRecall(recall);
                    }
                }
                //Remove item from lists
                SelectRecalls.Remove(recall);
                Recalls.Remove(recall);
                RecallsOrig.Remove(recall);
                IsDarkMode = false;
                Count = SelectRecalls.Count;
                return true;
            }
            catch (Exception exe)
            {
                ExceptionHelper.ErrorHandling(exe, Resources.recallBySmsSend);
                return false;
            }
        }
        /// <summary>
        /// Shows a short error notice naming the missing message kind between the two resource
        /// texts; used when a type has no text for the letter, SMS or email.
        /// </summary>
        private static void NoMessageText(string type)
        {
            DisplayInfoHelper.ShowShortInfoMessage(Resources.recallNo + " " + type + " " + Resources.recallNoErrorMsg, false, CommonViews.Common.InfoType.Error);
        }
        /// <summary>
        /// Sends to each selected recall with a valid phone, in order. The copy into
        /// tempSelectedRecalls is needed because SendSMS removes each item from SelectRecalls
        /// during the loop. The loop stops at the first false, leaving later items selected.
        /// </summary>
        public async Task SendSMSToAll()
        {
            try
            {
                BindableCollection<Recall> tempSelectedRecalls = new BindableCollection<Recall>(SelectRecalls.Where(x => !x.PhoneNotValid));

                foreach (var item in tempSelectedRecalls)
                {
                    if (!await SendSMS(item))
                        break;
                }
            }
            catch (Exception exe)
            {
                ExceptionHelper.ErrorHandling(exe, Resources.allRecallsBySms);
            }
        }
        /// <summary>
        /// Same as CallSelected, but opens the email grid.
        /// </summary>
        public void EmailSelected()
        {
            SelectRecalls = new BindableCollection<Recall>(Recalls.Where(x => x.IsSelected));

            ShowBasicGrid = Visibility.Collapsed;
            ShowEmailGrid = Visibility.Visible;
            ButtonVisibility = Visibility.Collapsed;
            FilterVisibility = Visibility.Collapsed;
            ShowMainViewButton = Visibility.Visible;
            SelectionChanged();
        }
        /// <summary>
        /// Email counterpart of SendSMS: the type's email text becomes the HTML body and its
        /// subject the subject, sent to the recall's stored address. On success it shows a
        /// confirmation naming the person and saves the dates and counter, without a history entry;
        /// like SendSMS it removes the item and returns true even when sending fails.
        /// </summary>
        public async Task<bool> SendEmail(Recall recall)
        {
            try
            {
                var ClinicRecallType = ClinicRecallTypes.FirstOrDefault(x => x.IdClinicRecallType == recall.IdClinicRecallType) as ClinicRecallType;
                string cmstId = ClinicRecallType.IdMessageEmail;

                var getMessageStandardTextTask = _endpointFactory.MessagesEndPoint.GetClinicMessageStandardTextById(cmstId);
                var getPersonTask = _endpointFactory.PersonEndpoint.GetPersonById(recall.IdPerson);

                await Task.WhenAll(getMessageStandardTextTask, getPersonTask);

                var msg = getMessageStandardTextTask.Result;
                var person = getPersonTask.Result;

                if (string.IsNullOrEmpty(msg.Text))
                {
                    NoMessageText(Resources.email);
                    return false;
                }

                var email = new EmailMessage();
                email.HTMLBody = PlaceHolderHelper.ReplacePlaceHolders(msg.Text,
                    new List<object> { _clinic, person });
                email.Subject = msg.Subject;
                email.IdClinic = _clinic.IdClinic;
                email.To = recall.PersonEmail;

                if (await MessageHelper.TrySendEmail(_endpointFactory, person, email))
                {
                    DisplayInfoHelper.ShowInfoMessage(Resources.emailSent, Resources.emailSentTo + " " + person.FirstName + " " + person.LastName);
                    recall.LastRecallDate = DateTime.Now;
                    recall.EmailDate = DateTime.Now;
                    recall.NoAppRecallNo = recall.NoAppRecallNo + 1;
                    await _endpointFactory.RecallEndpoint.UpdateRecall(recall);
                }
                Recalls.Remove(recall);
                RecallsOrig.Remove(recall);
                SelectRecalls.Remove(recall);
                Count = SelectRecalls.Count;
                return true;
            }
            catch (Exception exe)
            {
                ExceptionHelper.ErrorHandling(exe, Resources.recallByEmailSend);
                return false;
            }
        }
        /// <summary>
        /// Sends to each selected recall with a valid email through SendEmail, iterating a copy
        /// because SendEmail removes items from SelectRecalls. It does nothing on an empty
        /// selection, stops at the first false, and then sets Count from what remains.
        /// </summary>
        public async Task SendEmailToAll()
        {
            try
            {
                if (SelectRecalls.Count > 0)
                {
                    var tempSelectedRecalls = new BindableCollection<Recall>(SelectRecalls.Where(x => !x.EmailNotValid));
                    foreach (var emailRecall in tempSelectedRecalls)
                    {
                        if (!await SendEmail(emailRecall))
                            break;
                    }
                    Count = SelectRecalls.Count;
                }
            }
            catch (Exception exe)
            {
                ExceptionHelper.ErrorHandling(exe, Resources.allRecallsByEmail);
            }
        }
        /// <summary>
        /// A null or empty address is invalid; anything else counts as valid when the MailAddress
        /// constructor accepts it, and invalid when it throws FormatException.
        /// </summary>
        private bool IsValidEmail(string personEmail)
        {
            if (string.IsNullOrEmpty(personEmail))
            {
                return false;
            }
            try
            {
                var addr = new MailAddress(personEmail);
                return true;
            }
            catch (FormatException)
            {
                return false;
            }
        }
        /// <summary>
        /// Sets Count from the list of the grid in view: Recalls while the basic grid shows,
        /// SelectRecalls in any action grid.
        /// </summary>
        public void SelectionChanged()
        {
            Count = ShowBasicGrid == Visibility.Visible ? Recalls.Count : SelectRecalls.Count;
        }

        //Calendar -----
        public void CalendarLoaded(object sender, EventArgs args)
        {
            CalendarDateOn = sender as System.Windows.Controls.Calendar;
        }
        /// <summary>
        /// Closes the popup, takes the picked date and refetches the list. Being async void, it
        /// cannot pass errors to a caller, so the try block reports any failure of the fetch
        /// itself.
        /// </summary>
        public async void SelectedDatesChanged()
        {
            IsCalendarOpen = false;
            try
            {
                // A cleared selection keeps the date shown.
                DateOn = CalendarDateOn.SelectedDate ?? DateOn;
                await GenerateRecalls();
            }
            catch (Exception exe)
            {
                ExceptionHelper.ErrorHandling(exe, Resources.recallLoadDataError);
            }
        }
        /// <summary>
        /// Toggles the popup, so a second click closes it again.
        /// </summary>
        public void OpenCalendar()
        {
            IsCalendarOpen = !IsCalendarOpen;
        }
        public void ResetCalendar()
        {
            DateOn = DateTime.Today;
            IsCalendarOpen = false;
        }
    }
}

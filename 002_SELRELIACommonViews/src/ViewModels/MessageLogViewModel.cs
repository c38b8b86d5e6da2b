/*
 * Backs a message log screen: it fetches message logs from the messages endpoint with a shared
 * request object and exposes them as two bindable lists, the full result and a filtered copy. The
 * filter choices (date range, practitioner, message category and an optional patient) live in
 * notifying properties. FillLogRequest copies them into the request, and LoadMessages fetches
 * again and replaces both lists. FilterLogLocally instead rebuilds the filtered list in memory
 * from the full list, calling one FilterBy method per combination of active filters. Practitioner
 * and category lists start with a selected "All" entry, and opening a row shows it in a modal
 * send-message dialog.
 */
using Caliburn.Micro;
using SELRELIA.CommonViews.Common;
using SELRELIA.CommonViews.Views;
using SELRELIA.Library.Api;
using SELRELIA.Library.Classes;
using PelleZo.ApiRequest;
using PelleZo.ApiResponse;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;


namespace SELRELIA.CommonViews.ViewModels
{
    /// <summary>
    /// Inherits Caliburn.Micro's Screen, which provides the NotifyOfPropertyChange and
    /// TryCloseAsync calls used throughout.
    /// </summary>
    public class MessageLogViewModel : Screen
    {
        /// <summary>
        /// The two visibility fields are kept opposite: StartSelectPersonView and UnSelectPerson
        /// always set them as a pair.
        /// </summary>
        private Visibility _patientSelectedVisibility = Visibility.Collapsed;
        /// <summary>
        /// Left at the enum default, which for WPF Visibility is Visible, so the "no patient" state
        /// shows on first load.
        /// </summary>
        private Visibility _patientNotSelectedVisibility;
        /// <summary>
        /// Null means no patient filter; FillLogRequest then sends an empty person id and
        /// FilterLogLocally skips the patient test.
        /// </summary>
        private Person _selectedPatient;
        private Employee _selectedPractitioner;
        private MessageCategory _selectedMessageCategory;
        public BindableCollection<Employee> Practitioners { get; set; }

        public BindableCollection<MessageCategory> MessageCategories { get; set; }


        /// <summary>
        /// Every reload sends this request's current contents; FillLogRequest and
        /// SelectedDateRangeChanged write the selected filters into it before reloading.
        /// </summary>
        public MessageLogRequest _messageLogRequest;
        public EndpointFactory _endpointFactory;

        public BindableCollection<MessageLog> _messagesLog { get; set; }
        private DateTime _selectedDateFrom;
        private DateTime _selectedDateTo;
        public BindableCollection<MessageLog> _filteredMessagesLog { get; set; }
        public BindableCollection<MessageLog> MessagesLog
        {
            get => _messagesLog;
            set 
            {   
                _messagesLog = value;
                NotifyOfPropertyChange(() => MessagesLog); 
            }
        }
        public BindableCollection<MessageLog> FilteredMessagesLog
        {
            get => _filteredMessagesLog;
            set 
            {   
                _filteredMessagesLog = value;
                NotifyOfPropertyChange(() => FilteredMessagesLog); 
            }
        }
        public Employee SelectedPractitioner 
        {
            get => _selectedPractitioner;
            set 
            {   
                _selectedPractitioner = value;
                NotifyOfPropertyChange(() => SelectedPractitioner); 
            }
        }
        public MessageCategory SelectedMessageCategory
        {
            get => _selectedMessageCategory;
            set 
            {   
                _selectedMessageCategory = value;
                NotifyOfPropertyChange(() => SelectedMessageCategory); 
            }
        }
        public DateTime SelectedDateFrom { get => _selectedDateFrom;
            set
            {
                _selectedDateFrom = value;
                NotifyOfPropertyChange(() => SelectedDateFrom); 
            }
        }
        public DateTime SelectedDateTo { get=> _selectedDateTo;
            set
            {
                _selectedDateTo = value;
                NotifyOfPropertyChange(() => SelectedDateTo); 
            }
        }
        public Visibility PatientSelectedVisibility { 
            get => _patientSelectedVisibility;
            set
                {
                _patientSelectedVisibility = value;
                NotifyOfPropertyChange(() => PatientSelectedVisibility);
            }
        }
        public Visibility PatientNotSelectedVisibility { 
            get => _patientNotSelectedVisibility;
            set
                {
                _patientNotSelectedVisibility = value;
                NotifyOfPropertyChange(() => PatientNotSelectedVisibility);
            }
        }
        public Person? SelectedPatient {
            get => _selectedPatient;
            set
                {
                _selectedPatient = value;
                NotifyOfPropertyChange(() => SelectedPatient);
            }
        }
        public MessageLogViewModel(EndpointFactory endpointFactory, BindableCollection<MessageCategory> messageCategories,
            MessageLogRequest messageLogRequest)
        {
            _endpointFactory = endpointFactory;
            _messageLogRequest = messageLogRequest;
            // Both collections must exist before LoadMessages runs, because it calls Clear on them
            // before fetching.
            MessagesLog = new BindableCollection<MessageLog>();
            FilteredMessagesLog = new BindableCollection<MessageLog>();
            // Not awaited, so the constructor goes on while the fetch runs, and that fetch uses
            // the request as passed in, since the selected dates are set only below and are not
            // copied into it here.
            LoadMessages();
            FillMessageCategories(messageCategories); 
            FillPractitioners();
            SelectedDateTo = DateTime.Now;
            // Starts the range 30 days before now; because the filters compare dates only, this
            // covers 31 calendar days inclusive.
            SelectedDateFrom = SelectedDateTo.AddDays(-30);
        }
        public async Task LoadMessages()
        {
            try
            {
                 // Both lists are emptied before the fetch; if the fetch throws, they stay empty,
                 // since the new collections are never assigned.
                 MessagesLog.Clear();
                 FilteredMessagesLog.Clear();
                var messagesLog = await _endpointFactory.MessagesEndPoint.GetMessageLogs(_messageLogRequest);
                // Assigns new collections instead of refilling the old ones, so the setters raise
                // change notifications; both come from the same result, so the filtered list
                // starts equal to the full one.
                MessagesLog = new BindableCollection<MessageLog>(messagesLog);
                FilteredMessagesLog = new BindableCollection<MessageLog>(messagesLog);
            }
            catch (Exception ex)
            {
                // The error is handed to ExceptionHelper and not rethrown, so awaiting callers
                // carry on with empty lists.
                ExceptionHelper.ErrorHandling(ex, "Load messages");
            }
        }
 
        public void FillPractitioners()
        {
            var practitioners = new BindableCollection<Employee>();
            // The empty IdEmployee marks "All"; FillLogRequest sends it as the practitioner id,
            // and FilterLogLocally treats an empty id as no practitioner filter.
            practitioners.Add(new Employee() { ShortName = "All", IdEmployee = "" });
            foreach (var practitioner in SharedData.CompanyPractitioners)
            {
                practitioners.Add(practitioner);
            }
            Practitioners = practitioners;
            // The "All" entry was added first, so it becomes the default selection and is never
            // null here.
            SelectedPractitioner = Practitioners.FirstOrDefault();
        }
        public void FillMessageCategories(BindableCollection<MessageCategory> messageCategories)
        {
            var bindableCollection = new BindableCollection<MessageCategory>();
            // Id 0 marks "All"; it is sent unchanged as the category id, and FilterLogLocally treats 0
            // as no category filter.
            bindableCollection.Add(new MessageCategory() { Name = "All", IdMessageCategory = 0 });
            foreach (var messageCategory in messageCategories)
            {
                bindableCollection.Add(messageCategory);
            }
            MessageCategories = bindableCollection;
            // Selects the "All" entry added first, so the category filter starts off.
            SelectedMessageCategory = MessageCategories.FirstOrDefault();
        }

        /// <summary>
        /// Has an event-handler signature; any error from the person picker goes to
        /// ExceptionHelper.ShowErrorView.
        /// </summary>
        public async Task SelectPerson(object sender, EventArgs args)
        {
            try
            {
                await StartSelectPersonView();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ShowErrorView(ex);
            }
        }
        public async Task SelectedDateRangeChanged()
        {
            // Only the dates are written before this reload; the FilterLog call after it copies
            // every filter into the request and starts one more load.
            _messageLogRequest.dateFrom = SelectedDateFrom;
            _messageLogRequest.dateTo = SelectedDateTo;
            await LoadMessages();
            FilterLog();
        }
        private void FillLogRequest()
        {
            _messageLogRequest.dateFrom = SelectedDateFrom;
            _messageLogRequest.dateTo = SelectedDateTo;
            // Dereferences SelectedPractitioner and SelectedMessageCategory, so both must be
            // non-null; the Fill methods set them to "All" at construction.
            _messageLogRequest.idPractitoner = SelectedPractitioner.IdEmployee;
            _messageLogRequest.idMessageCategory = SelectedMessageCategory.IdMessageCategory;
            // With no patient selected, an empty string goes out as the person id.
            _messageLogRequest.idPerson = SelectedPatient?.IdPerson ?? string.Empty;
        }
        private async Task StartSelectPersonView()
        {
            try
            {
                // When the helper returns null, nothing changes: the current patient, the
                // visibility and the list all stay as they were.
                var person = PersonViewHelper.SelectPerson(_endpointFactory, 470, 130);
                if (person != null)
                {
                    SelectedPatient = person;
                    // SelectedPatient is set before FilterLog, so FillLogRequest sends this
                    // person's id.
                    FilterLog();
                    PatientSelectedVisibility = Visibility.Visible;
                    PatientNotSelectedVisibility = Visibility.Collapsed;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ShowErrorView(ex);
            }
        }
        public void UnSelectPerson()
        {
            // Reverses StartSelectPersonView; the patient is cleared before FilterLog, so the
            // reload goes out with an empty person id.
            PatientSelectedVisibility = Visibility.Collapsed;
            PatientNotSelectedVisibility = Visibility.Visible;
            SelectedPatient = null;
            FilterLog();
        }
        public void FilterLog()
        {
            FillLogRequest();
            // Not awaited, so FilterLog returns before the fetch finishes, and the lists are
            // replaced later, when LoadMessages resumes.
            LoadMessages();
        }
        public void FilterLogLocally()
        {
            // Clears and refills the existing instance rather than replacing it, so a view bound
            // to it sees the removals and additions.
            FilteredMessagesLog.Clear();
            // Three flags drive the choice: a patient is set, the practitioner id is non-empty,
            // and the category id is non-zero. The eight branches cover all eight combinations, so
            // exactly one runs. For example, a chosen patient with practitioner "All" and category
            // 3 gives true, false, true and runs FilterByPatientAndCategory.
            if (SelectedPatient == null && string.IsNullOrEmpty(SelectedPractitioner.IdEmployee) && SelectedMessageCategory.IdMessageCategory == 0)
            {
                FilterByDate();
            }
            else if (SelectedPatient != null && !string.IsNullOrEmpty(SelectedPractitioner.IdEmployee) && SelectedMessageCategory.IdMessageCategory != 0)
            {
                FilterByPractitionerPatientAndCategory();
            }
            else if (SelectedPatient != null && string.IsNullOrEmpty(SelectedPractitioner.IdEmployee) && SelectedMessageCategory.IdMessageCategory == 0)
            {
                FilterByPatient();
            }
            else if (SelectedPatient == null && !string.IsNullOrEmpty(SelectedPractitioner.IdEmployee) && SelectedMessageCategory.IdMessageCategory == 0)
            {
                FilterByPractitioner();
            }
            else if (SelectedPatient == null && string.IsNullOrEmpty(SelectedPractitioner.IdEmployee) && SelectedMessageCategory.IdMessageCategory != 0)
            {
                FilterByCategory();
            }
            else if (SelectedPatient != null && !string.IsNullOrEmpty(SelectedPractitioner.IdEmployee) && SelectedMessageCategory.IdMessageCategory == 0)
            {
                FilterByPractitionerAndPatient();
            }
            else if (SelectedPatient != null && string.IsNullOrEmpty(SelectedPractitioner.IdEmployee) && SelectedMessageCategory.IdMessageCategory != 0)
            {
                FilterByPatientAndCategory();
            }
            else if (SelectedPatient == null && !string.IsNullOrEmpty(SelectedPractitioner.IdEmployee) && SelectedMessageCategory.IdMessageCategory != 0)
            {
                FilterByPractitionerAndCategory();
            }


        }

     
        /// <summary>
        /// Every FilterBy method keeps items whose date, ignoring time, lies between SelectedDateFrom and
        /// SelectedDateTo inclusive at both ends; FilterByDate applies only that range.
        /// </summary>
        public void FilterByDate()
        {
            foreach (var item in MessagesLog)
            {
                // Comparing .Date drops the time, so an item at 23:59 on the same day as a
                // SelectedDateTo set at 09:00 is still kept; if SelectedDateFrom is later than
                // SelectedDateTo, nothing passes.
                if (item.Date.Date <= SelectedDateTo.Date)
                {
                    if (SelectedDateFrom.Date <= item.Date.Date)
                    {
                        
                            FilteredMessagesLog.Add(item);
                        
                    }
                }
            }
        }
        public void FilterByPractitionerPatientAndCategory()
        {
            foreach (var item in MessagesLog)
            {
                if (item.Date.Date <= SelectedDateTo.Date)
                {
                    if(SelectedDateFrom.Date <= item.Date.Date)
                    {
                        // Reads SelectedPatient.IdPerson without a null check; FilterLogLocally
                        // calls this only when a patient is set, and a direct call without one
                        // would throw.
                        if(item.IdPractitoner == SelectedPractitioner.IdEmployee &&
                            item.IdPerson == SelectedPatient.IdPerson &&
                            item.IdMessageCategory == SelectedMessageCategory.IdMessageCategory)
                        {
                            FilteredMessagesLog.Add(item);
                        }
                    }
                }
            }
        }
        public void FilterByPatient()
        {
            foreach (var item in MessagesLog)
            {
                if (item.Date.Date <= SelectedDateTo.Date)
                {
                    if (SelectedDateFrom.Date <= item.Date.Date)
                    {
                        // Like the other patient filters, this relies on FilterLogLocally having
                        // checked that SelectedPatient is not null.
                        if (item.IdPerson == SelectedPatient.IdPerson)
                        {
                            FilteredMessagesLog.Add(item);
                        }
                    }
                }
            }
        }
        public void FilterByPractitioner()
        {
            foreach (var item in MessagesLog)
            {
                if (item.Date.Date <= SelectedDateTo.Date)
                {
                    if (SelectedDateFrom.Date <= item.Date.Date)
                    {
                        // The ids are strings compared with ==, which is an exact, case-sensitive
                        // match.
                        if (item.IdPractitoner == SelectedPractitioner.IdEmployee)
                        {
                            FilteredMessagesLog.Add(item);
                        }
                    }
                }
            }
        }
        public void FilterByCategory()
        {
            foreach (var item in MessagesLog)
            {
                if (item.Date.Date <= SelectedDateTo.Date)
                {
                    if (SelectedDateFrom.Date <= item.Date.Date)
                    {
                        // Category ids are numbers; 0 never reaches here because FilterLogLocally
                        // treats it as "All".
                        if (item.IdMessageCategory == SelectedMessageCategory.IdMessageCategory)
                        {
                            FilteredMessagesLog.Add(item);
                        }
                    }
                }
            }
        }
        public void FilterByPractitionerAndPatient()
        {
            foreach (var item in MessagesLog)
            {
                if (item.Date.Date <= SelectedDateTo.Date)
                {
                    if (SelectedDateFrom.Date <= item.Date.Date)
                    {
                        // Both the practitioner and the patient must match; either one alone is
                        // not enough.
                        if (item.IdPractitoner == SelectedPractitioner.IdEmployee &&
                            item.IdPerson == SelectedPatient.IdPerson)
                        {
                            FilteredMessagesLog.Add(item);
                        }
                    }
                }
            }
        }
        public void FilterByPatientAndCategory()
        {
            foreach (var item in MessagesLog)
            {
                if (item.Date.Date <= SelectedDateTo.Date)
                {
                    if (SelectedDateFrom.Date <= item.Date.Date)
                    {
                        // Keeps only items that match both the patient and the category.
                        if (item.IdPerson == SelectedPatient.IdPerson &&
                            item.IdMessageCategory == SelectedMessageCategory.IdMessageCategory)
                        {
                            FilteredMessagesLog.Add(item);
                        }
                    }
                }
            }
        }
        public void FilterByPractitionerAndCategory()
        {
            foreach (var item in MessagesLog)
            {
                if (item.Date.Date <= SelectedDateTo.Date)
                {
                    if (SelectedDateFrom.Date <= item.Date.Date)
                    {
                        // Keeps only items that match both the practitioner and the category.
                        if (item.IdPractitoner == SelectedPractitioner.IdEmployee &&
                            item.IdMessageCategory == SelectedMessageCategory.IdMessageCategory)
                        {
                            FilteredMessagesLog.Add(item);
                        }
                    }
                }
            }
        }
        public async Task OpenSelectedMessage(DataGrid dg, System.Windows.Input.MouseButtonEventArgs args)
        {
            // The "as" cast gives null both for no selection and for a row that is not a
            // MessageLog, and either case returns without opening anything.
            var selected = dg.SelectedItem as MessageLog;
            if (selected == null)
            {
                return;
            }
            // The person can be null when no entry in SharedData.People has this id, and a null
            // person is passed on to the dialog.
            var person = SharedData.People.Where(p => p.IdPerson == selected.IdPerson).FirstOrDefault();
            var view = new SendMessageView();
            // The category id is passed to the dialog as a string.
            var viewModel = new SendMessageViewModel(_endpointFactory, person, selected.Text, selected.IdMessageCategory.ToString(), selected.Contact);
            // Caliburn's ViewModelBinder connects the view to the view model by hand, because the
            // view is created directly and not through the window manager.
            ViewModelBinder.Bind(viewModel, view, null);
            // ShowDialog is modal and blocks until the dialog closes.
            view.ShowDialog();
        }
        public void Close()
        {
            // Starts Caliburn's close of this screen without waiting for it to finish.
            this.TryCloseAsync();
        }

    }
}

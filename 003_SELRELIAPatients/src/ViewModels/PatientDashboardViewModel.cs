/*
 * Backs a patient dashboard window that shows one person's treatments, medical history lines,
 * appointments, critical anamnesis answers, and recall and reminder settings. It also opens
 * dialogs for invoices, documents, images, prescriptions and an external imaging program. The
 * constructor wires two child view models, one for medical history entry and one for treatment
 * editing, subscribes to live-update events for the company group and starts loading reference
 * data; WindowLoaded then loads the person, the medical history and the treatments. Live events
 * are matched against the current patient and applied to the local lists and to the treatment
 * editor. SharedData.treatmentChangedSelfSource is raised before this client's own deletes, so the
 * echoed event is not reported as an outside change, and the receiving handlers clear it.
 */
using Caliburn.Micro;
using SELRELIA.CommonViews.Common;
using SELRELIA.CommonViews.ViewModels;
using SELRELIA.CommonViews.Views;
using SELRELIA.DocumentManagementUI.ViewModels;
using SELRELIA.DocumentManagementUI.Views;
using SELRELIA.ImageViewer.Models;
using SELRELIA.ImageViewer.Views;
using SELRELIA.Library.Api;
using SELRELIA.Library.Classes;
using SELRELIA.Library.Services;
using SELRELIA.Library.Utils;
using SELRELIA.Patients.Common;
using SELRELIA.Patients.Views;
using SELRELIA.Translations;
using SELRELIA.Treatments.ViewModels;
using SELRELIA.Treatments.Views;
using PelleZo;
using PelleZo.ApiRequest;
using PelleZo.ApiResponse;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace SELRELIA.Patients.ViewModels
{
    /// <summary>
    /// Conductor with one active child: the constructor activates AddMedicalHistoryVM, while
    /// AddTreatmentVM is only held as a property and reached through its own methods.
    /// </summary>
    public class PatientDashboardViewModel : Conductor<IScreen>.Collection.OneActive
    {
        public AddTreatmentViewModel AddTreatmentVM { get; set; }
        public AddMedicalHistoryRecordViewModel AddMedicalHistoryVM { get; set; }
        public System.Windows.Forms.FormWindowState WindowState { get; set; }


        /// <summary>
        /// Full medical history list for the person, as last loaded from the server and then
        /// patched by live events. MHLines is rebuilt from it, either whole by ReloadMhLines or
        /// filtered by LoadMHLinesForSelectedTreatment, so edits must go into this list to survive
        /// the next rebuild.
        /// </summary>
        public List<MedicalHistory> mhList { get; set; }

        #region Declaration

        private System.Windows.Controls.Calendar _calendarREM;
        private User _currentUser;
        public EndpointFactory _endpointFactory = null;
        private Clinic _selectedClinic = null;
        private Treatment _selectedTreatment = null;
        private Invoice _selectedInvoice = null;
        private MedicalHistory _selectedMHRecord = null;
        /// <summary>
        /// The two pairs start with the "show all" control visible, which is the state meaning the
        /// history is filtered to the selected treatment. ShowAllMedicalyHistory and
        /// HideAllMedicalyHistory always swap both values of a pair together.
        /// </summary>
        private Visibility _showAllMedicalHistoryVisibility = Visibility.Visible;
        private Visibility _hideAllMedicalHistoryVisibility = Visibility.Collapsed;
        private Visibility _btnMHArrowDVis = System.Windows.Visibility.Collapsed;
        private Visibility _btnMHArrowUVis = System.Windows.Visibility.Visible;
        private Visibility _MHToolBoxVisibility = Visibility.Collapsed;
        public string _word;
        private Person _person = null;
        private BindableCollection<Treatment> _treatments = new BindableCollection<Treatment>();
        private BindableCollection<Appointment> _appointments;
        private BindableCollection<MedicalHistory> _MHLines;
        private BindableCollection<MedicalHistory> _allMHLines;
        private BindableCollection<MHCategory> _MHCategories;
        private BindableCollection<ClinicMHCategory> _clinicMHCategories;

        private int _selectedIndex = 0;
        private bool _isTreatmentSelected = false;
        /// <summary>
        /// Default layout spans. MHExtendButtonClick switches between this set (6, 2, 4) and the
        /// extended set (2, 3, 6), and it tells them apart only by testing whether MHRowSpan is 6.
        /// </summary>
        private int _MHRowSpan = 6;
        private int _TSColumnSpan = 2;
        private int _PLColumnSpan = 4;
        private string _gender;
        private bool _child = false;
        private Image _personImage = null;
        private List<AnamneseQuestion> _AnamneseQuestions;
        private BindableCollection<AnamneseAnswer> _AnamneseAnswers;
        private List<Document> _imagesList;

        public LiveUpdateService liveUpdateService;
        private Appointment appointment = null;
        private bool _isDarkMode = false;
        /// <summary>
        /// Raw stored offset; the PopUpHorizontalOffset200 getter returns it plus 200.
        /// </summary>
        private double _popUpHorizontalOffset200;

        /// <summary>
        /// Starts as an empty collection so the view has a list to bind to before LoadAnamnese
        /// replaces it.
        /// </summary>
        private BindableCollection<AnamneseFormItem> _AnamneseFormItems = new BindableCollection<AnamneseFormItem>();
        /// <summary>
        /// Pairs one anamnesis question with the person's stored answer, or with a new answer
        /// object that has not been saved when none exists.
        /// </summary>
        public class AnamneseFormItem
        {
            public AnamneseQuestion? AnamneseQuestion { get; set; }
            public AnamneseAnswer? AnamneseAnswer { get; set; }
        }

        /// <summary>
        /// Treatment to preselect once treatments load. The constructor keeps it only when the id
        /// is 11 characters long; left empty, LoadTreatmentsFromDB selects the first treatment in
        /// sorted order instead.
        /// </summary>
        private string IdTreatment = "";
        private bool _isFirst = true;
        /// <summary>
        /// Unsorted result of the last GetAllByPerson call; Treatments holds the sorted bindable
        /// copy.
        /// </summary>
        private List<Treatment> allTreatments;

        #endregion Declaration

        #region Properties
        private BindableCollection<Employee> _practitioners;
        /// <summary>
        /// Built once, when the instance is created, from the process working directory, so the
        /// resolved file depends on the directory the process was started in.
        /// </summary>
        private string _imgTSSource = Directory.GetCurrentDirectory() + "\\Images\\TS.jpg";
        private BindableCollection<TreatmentStatus> _treatmentStatusList;
        private SolidColorBrush _tabBackground = System.Windows.Media.Brushes.White;

        public string ImgTSSource
        {
            get
            {
                return _imgTSSource;
            }
            set
            {
                _imgTSSource = value;
            }

        }

        public BindableCollection<AnamneseFormItem> AnamneseFormItems
        {
            get { return _AnamneseFormItems; }
            set
            {
                _AnamneseFormItems = value;
                NotifyOfPropertyChange(() => AnamneseFormItems);
            }
        }
        public List<AnamneseQuestion> AnamneseQuestions
        {
            get { return _AnamneseQuestions; }
            set
            {
                _AnamneseQuestions = value;
                NotifyOfPropertyChange(() => AnamneseQuestions);
            }
        }

        public BindableCollection<AnamneseAnswer> AnamneseAnswers
        {
            get { return _AnamneseAnswers; }
            set
            {
                _AnamneseAnswers = value;
                NotifyOfPropertyChange(() => AnamneseAnswers);
            }
        }

        public List<Document> ImagesList
        {
            get { return _imagesList; }
            set
            {
                _imagesList = value;
                NotifyOfPropertyChange(() => ImagesList);
            }
        }

        public string Gender
        {
            get { return _gender; }
            set
            {
                _gender = value;
                NotifyOfPropertyChange(() => Gender);
            }
        }

        public bool Child
        {
            get { return _child; }
            set
            {
                _child = value;
                NotifyOfPropertyChange(() => Child);
            }
        }

        public Image PersonImage
        {
            get { return _personImage; }
            set
            {
                _personImage = value;
                NotifyOfPropertyChange(() => PersonImage);
            }
        }
        public SolidColorBrush TabBackground
        {
            get { return _tabBackground; }
            set
            {
                _tabBackground = value;
                NotifyOfPropertyChange(() => TabBackground);
            }
        }
        public bool IsTreatmentSelected
        {
            get { return _isTreatmentSelected; }
            set
            {
                _isTreatmentSelected = value;
                NotifyOfPropertyChange(() => IsTreatmentSelected);
            }
        }

        public Visibility BtnMHArrowDVis
        {
            get { return _btnMHArrowDVis; }
            set
            {
                _btnMHArrowDVis = value;
                NotifyOfPropertyChange(() => BtnMHArrowDVis);
            }
        }

        public Appointment SelectedAppointment
        {
            get { return appointment; }
            set
            {
                appointment = value;
                NotifyOfPropertyChange(() => SelectedAppointment);
            }
        }

        public bool IsDarkMode
        {
            get
            {
                return _isDarkMode;
            }

            set
            {
                _isDarkMode = value;
                NotifyOfPropertyChange(() => IsDarkMode);
            }
        }

        public event EventHandler<GoToAgendaParams> GoToAgendaEvent;

        public Visibility BtnMHArrowUVis
        {
            get { return _btnMHArrowUVis; }
            set
            {
                _btnMHArrowUVis = value;
                NotifyOfPropertyChange(() => BtnMHArrowUVis);
            }
        }

        public Visibility MHToolBoxVisibility
        {
            get { return _MHToolBoxVisibility; }
            set
            {
                _MHToolBoxVisibility = value;
                NotifyOfPropertyChange(() => MHToolBoxVisibility);
            }
        }

        public Visibility ShowAllMedicalHistoryVisibility
        {
            get { return _showAllMedicalHistoryVisibility; }
            set
            {
                _showAllMedicalHistoryVisibility = value;
                NotifyOfPropertyChange(() => ShowAllMedicalHistoryVisibility);
            }
        }

        public Visibility HideAllMedicalHistoryVisibility
        {
            get { return _hideAllMedicalHistoryVisibility; }
            set
            {
                _hideAllMedicalHistoryVisibility = value;
                NotifyOfPropertyChange(() => HideAllMedicalHistoryVisibility);
            }
        }

        public System.Windows.Controls.Calendar CalendarREM
        {
            get { return _calendarREM; }
            set
            {
                _calendarREM = value;

                NotifyOfPropertyChange(() => CalendarREM);
            }
        }
        /// <summary>
        /// The getter adds 200 to the stored value: setting 150 reads back as 350.
        /// </summary>
        public double PopUpHorizontalOffset200
        {
            get
            {
                return _popUpHorizontalOffset200 + 200;
            }
            set
            {
                _popUpHorizontalOffset200 = value;

                NotifyOfPropertyChange(() => PopUpHorizontalOffset200);
            }
        }

        public Person Person
        {
            get
            {
                return _person;
            }
            // Besides storing the person, the setter rebuilds PersonFullName as first name, last
            // name and short birth date joined by spaces, using the current culture's short date
            // format. A missing birthday leaves the date part empty. The value must not be null,
            // because the setter reads its fields before notifying.
            set
            {
                _person = value;
                string dateString = _person.Birthday != null ? _person.Birthday.Value.ToShortDateString() : "";
                PersonFullName = $"{_person.FirstName} {_person.LastName} {dateString}";

                NotifyOfPropertyChange(() => Person);
            }
        }

        public Clinic SelectedClinic
        {
            get { return _selectedClinic; }
            set
            {
                _selectedClinic = value;

                NotifyOfPropertyChange(() => SelectedClinic);
            }
        }

        public int MHRowSpan
        {
            get { return _MHRowSpan; }
            set
            {
                _MHRowSpan = value;

                NotifyOfPropertyChange(() => MHRowSpan);
            }
        }

        public int TSColumnSpan
        {
            get { return _TSColumnSpan; }
            set
            {
                _TSColumnSpan = value;

                NotifyOfPropertyChange(() => TSColumnSpan);
            }
        }

        public int PLColumnSpan
        {
            get { return _PLColumnSpan; }
            set
            {
                _PLColumnSpan = value;

                NotifyOfPropertyChange(() => PLColumnSpan);
            }
        }

        public Treatment SelectedTreatment
        {
            get
            {
                return _selectedTreatment;
            }
            set
            {
                _selectedTreatment = value;
                NotifyOfPropertyChange(() => SelectedTreatment);
            }
        }

        public Invoice SelectedInvoice
        {
            get
            {
                return _selectedInvoice;
            }
            set
            {
                _selectedInvoice = value;
                NotifyOfPropertyChange(() => SelectedInvoice);
            }
        }

        public BindableCollection<Treatment> Treatments
        {
            get
            {
                return _treatments;
            }
            set
            {
                _treatments = value;
                NotifyOfPropertyChange(() => Treatments);
            }
        }

        public BindableCollection<MedicalHistory> MHLines
        {
            get
            {
                return _MHLines;
            }
            set { _MHLines = value; NotifyOfPropertyChange(() => MHLines); }
        }

        public MedicalHistory SelectedMHRecord
        {
            get { return _selectedMHRecord; }
            set
            {
                _selectedMHRecord = value;
                NotifyOfPropertyChange(() => SelectedMHRecord);
            }
        }

        public BindableCollection<MedicalHistory> AllMHLines
        {
            get
            {
                return _allMHLines;
            }
            set
            {
                _allMHLines = value; NotifyOfPropertyChange(() => AllMHLines);
            }
        }

        public BindableCollection<MHCategory> MHCategories
        {
            get
            {
                return _MHCategories;
            }
            set
            {
                _MHCategories = value; NotifyOfPropertyChange(() => MHCategories);
            }
        }

        public BindableCollection<ClinicMHCategory> clinicMHCategories
        {
            get
            {
                return _clinicMHCategories;
            }
            set
            {
                _clinicMHCategories = value; NotifyOfPropertyChange(() => clinicMHCategories);
            }
        }

        public BindableCollection<Appointment> Appointments
        {
            get { return _appointments; }
            set { _appointments = value; NotifyOfPropertyChange(() => Appointments); }
        }

        public BindableCollection<Employee> Practitioners
        {
            get { return _practitioners; }
            set { _practitioners = value; NotifyOfPropertyChange(() => Practitioners); }
        }

        public BindableCollection<TreatmentStatus> TreatmentStatusList
        {
            get
            {
                return _treatmentStatusList;
            }
            set
            {
                _treatmentStatusList = value;
                NotifyOfPropertyChange(() => TreatmentStatusList);
            }
        }

        private TreatmentStatus _selectedStatus = new TreatmentStatus();
        public TreatmentStatus SelectedStatus
        {
            get
            {
                return _selectedStatus;
            }
            set
            {
                _selectedStatus = value;
                NotifyOfPropertyChange(() => SelectedStatus);
            }
        }

        public string Word
        {
            get { return _word; }
            set
            {
                _word = value;
                NotifyOfPropertyChange(() => Word);
            }
        }

        private string _personFullName;
        public string PersonFullName
        {
            get { return _personFullName; }
            set
            {
                _personFullName = value;
                NotifyOfPropertyChange(() => PersonFullName);
            }
        }

        /// <summary>
        /// Index of the active page: every path that opens the treatment editor sets it to 1, and
        /// CloseButtonClick, TreatmentTabUnloaded and a reset after an outside delete set it back
        /// to 0.
        /// </summary>
        public int SelectedIndex
        {
            get { return _selectedIndex; }
            set
            {
                _selectedIndex = value;
                NotifyOfPropertyChange(() => SelectedIndex);
            }
        }


        bool _cameFromRecall = false;
        public bool CameFromRecall
        {
            get => _cameFromRecall;
            set
            {
                _cameFromRecall = value;
                NotifyOfPropertyChange(() => CameFromRecall);
            }
        }

        bool _cameFromReminder = false;
        public bool CameFromReminder
        {
            get => _cameFromReminder;
            set
            {
                _cameFromReminder = value;
                NotifyOfPropertyChange(() => CameFromReminder);
            }
        }

        bool _cameFromWaitingList = false;
        public bool CameFromWaitingList
        {
            get => _cameFromWaitingList;
            set
            {
                _cameFromWaitingList = value;
                NotifyOfPropertyChange(() => CameFromWaitingList);
            }
        }

        /// <summary>
        /// Text label rather than a flag. LoadPerson writes "Recall Disabled" when the patient
        /// status is not Active, and ToggleIsRecallPatient writes either label.
        /// </summary>
        string _isRecallEnabled;
        public string IsRecallEnabled
        {
            get => _isRecallEnabled;
            set
            {
                _isRecallEnabled = value;
                NotifyOfPropertyChange(() => IsRecallEnabled);
            }
        }

        bool _isCalendarOpenREM = false;
        public bool IsCalendarOpenREM
        {
            get => _isCalendarOpenREM;
            set
            {
                _isCalendarOpenREM = value;
                NotifyOfPropertyChange(() => IsCalendarOpenREM);
            }
        }

        /// <summary>
        /// Set by TakeRecallData from the dentist recall; IsDHActive comes from the recall whose
        /// IsDentist is false.
        /// </summary>
        bool _isDENActive;
        public bool IsDENActive
        {
            get => _isDENActive;
            set
            {
                _isDENActive = value;
                NotifyOfPropertyChange(() => IsDENActive);
            }
        }

        bool _isDHActive;
        public bool IsDHActive
        {
            get => _isDHActive;
            set
            {
                _isDHActive = value;
                NotifyOfPropertyChange(() => IsDHActive);
            }
        }

        DateTime? _NextRecallDateDH = null;
        public DateTime? NextRecallDateDH
        {
            get => _NextRecallDateDH;
            set
            {
                _NextRecallDateDH = value;
                NotifyOfPropertyChange(() => NextRecallDateDH);
            }
        }

        DateTime? _NextRecallDateDEN = null;
        public DateTime? NextRecallDateDEN
        {
            get => _NextRecallDateDEN;
            set
            {
                _NextRecallDateDEN = value;
                NotifyOfPropertyChange(() => NextRecallDateDEN);
            }
        }

        /// <summary>
        /// Re-entry guard shared by TakeRecallData, ClearDateREM and SelectedDatesChangedREM. While
        /// it is true, the two reminder handlers return at once, so a calendar or selection change
        /// made by code does not ask the user again or write the person a second time.
        /// </summary>
        bool _isExecuting = false;
        DateTime? _reminderStop = null;
        public DateTime? ReminderStop
        {
            get => _reminderStop;

            set
            {
                _reminderStop = value;
                NotifyOfPropertyChange(() => ReminderStop);
            }
        }

        /// <summary>
        /// Filled by LoadBasicData. TakeRecallData looks up the selected periods in it, so it has
        /// to be loaded before recall data is taken, or that lookup throws and ends in
        /// TakeRecallData's catch.
        /// </summary>
        private BindableCollection<RecallPeriod> _RecallPeriods;
        public BindableCollection<RecallPeriod> RecallPeriods
        {
            get
            {
                return _RecallPeriods;
            }
            set
            {
                _RecallPeriods = value; NotifyOfPropertyChange(() => RecallPeriods);
            }
        }

        RecallPeriod _selectRecallPeriodDEN = null;
        public RecallPeriod SelectRecallPeriodDEN
        {
            get
            {
                return _selectRecallPeriodDEN;
            }
            set
            {
                _selectRecallPeriodDEN = value;
                NotifyOfPropertyChange(() => SelectRecallPeriodDEN);
            }
        }

        RecallPeriod _selectRecallPeriodDH = null;
        public RecallPeriod SelectRecallPeriodDH
        {
            get
            {
                return _selectRecallPeriodDH;
            }
            set
            {
                _selectRecallPeriodDH = value;
                NotifyOfPropertyChange(() => SelectRecallPeriodDH);
            }
        }
        #endregion Properties

        /// <summary>
        /// Filled at the end of LoadBasicData and handed to ParametersViewModel; it stays null
        /// until that call has returned.
        /// </summary>
        public List<CreditCheckStatus> CreditCheckStatuses { get; set; }

        #region Constructor
        /// <summary>
        /// Order matters here: Person is set before the child view models are built, so
        /// AddMedicalHistoryVM.Person and SetGender see it. ConnectSignalREvents,
        /// ActivateItemAsync, LoadBasicData and LoadAnamnese return tasks that are not awaited, so
        /// they continue after the constructor returns. Practitioners is still null when
        /// AddTreatmentVM receives it, because LoadBasicData fills the property later.
        /// </summary>
        public PatientDashboardViewModel(User currentUser, EndpointFactory endpointFactory, Clinic selectedClinic, Person person, string idTreatment, LiveUpdateService liveUpdateSrvc, string idEmployeeFromAppointment = "", DateTime? appointmentDate = null)
        {
            _currentUser = currentUser;
            liveUpdateService = liveUpdateSrvc;
            ConnectSignalREvents();
            _endpointFactory = endpointFactory;
            _selectedClinic = selectedClinic;
            Person = person;
            // idTreatment must not be null. Only an 11-character id is kept; any other length
            // leaves IdTreatment empty.
            if (idTreatment.Length == 11)
                IdTreatment = idTreatment;

            WindowState = System.Windows.Forms.FormWindowState.Maximized;


            AddMedicalHistoryVM = new AddMedicalHistoryRecordViewModel(_endpointFactory, appointmentDate);
            AddMedicalHistoryVM.SetXVisibility();
            AddMedicalHistoryVM.Person = Person;
            ActivateItemAsync(AddMedicalHistoryVM);
            AddMedicalHistoryVM.MhToolBoxClosed += MhToolBoxClosed;
            // Presets the history entry's practitioner from the employee of the appointment that
            // opened the dashboard; the default is an empty string.
            AddMedicalHistoryVM.TreatmentPractitionerChanged(idEmployeeFromAppointment);

            AddTreatmentVM = new AddTreatmentViewModel(_endpointFactory, _selectedClinic, _selectedTreatment, Practitioners, SharedData.CalculationsManager, idEmployeeFromAppointment, appointmentDate);
            // Leaving the treatment tab resets SelectedIndex and the tab brush through
            // TreatmentTabUnloaded.
            AddTreatmentVM.TreatmentTabUnloadedEvent += TreatmentTabUnloaded;

            SetGender();
            // GetAge returns -1 when there is no birthday, so the >= 0 test keeps an unknown age
            // from counting as a child. An age of 17 gives true and 18 gives false.
            Child = GetAge() < 18 && GetAge() >= 0;
            LoadBasicData();
            LoadAnamnese();
        }
        #endregion Constructor

        /// <summary>
        /// The group name is "Com" followed by the company id: an IdCompany of 7 gives "Com7". Live
        /// events arrive per group, which is why each handler still checks the patient id.
        /// </summary>
        public async Task SetGroup()
        {
            await liveUpdateService.JoinGroup("Com" + _currentUser.IdCompany);
        }

        public async Task RemoveGroup()
        {
            await liveUpdateService.JoinGroup("Com" + _currentUser.IdCompany);
        }

        #region Events
        /// <summary>
        /// The group join is awaited before the handlers are attached, so the events are hooked up
        /// only after JoinGroup completes. The service holds a reference to this instance through
        /// the handlers until DisconnectSignalREvents removes them; the window's Closed event,
        /// GoToAgenda and CloseButtonClick call it.
        /// </summary>
        public async Task ConnectSignalREvents()
        {
            await SetGroup();
            liveUpdateService.TreatmentInserted += LiveUpdateService_TreatmentInserted;
            liveUpdateService.TreatmentModified += LiveUpdateService_TreatmentModified;
            liveUpdateService.TreatmentDeleted += LiveUpdateService_TreatmentDeleted;
            liveUpdateService.TreatmentAndInvoiceModified += LiveUpdateService_TreatmentAndInvoiceModified;

            liveUpdateService.MedicalHistoryInserted += LiveUpdateService_MedicalHistoryInserted;
            liveUpdateService.MedicalHistoryModified += LiveUpdateService_MedicalHistoryModified;
            liveUpdateService.MedicalHistoryDeleted += LiveUpdateService_MedicalHistoryDeleted;

            SharedData.ReloadPerson += SharedData_ReloadPerson;
        }

        public async Task DisconnectSignalREvents()
        {
            await RemoveGroup();
            liveUpdateService.TreatmentInserted -= LiveUpdateService_TreatmentInserted;
            liveUpdateService.TreatmentModified -= LiveUpdateService_TreatmentModified;
            liveUpdateService.TreatmentDeleted -= LiveUpdateService_TreatmentDeleted;
            liveUpdateService.TreatmentAndInvoiceModified -= LiveUpdateService_TreatmentAndInvoiceModified;

            liveUpdateService.MedicalHistoryInserted -= LiveUpdateService_MedicalHistoryInserted;
            liveUpdateService.MedicalHistoryModified -= LiveUpdateService_MedicalHistoryModified;
            liveUpdateService.MedicalHistoryDeleted -= LiveUpdateService_MedicalHistoryDeleted;

            SharedData.ReloadPerson -= SharedData_ReloadPerson;
        }

        protected override void OnViewAttached(object view, object context)
        {
            base.OnViewAttached(view, context);
            // A window view gets a Closed handler that disconnects the live events; the returned
            // task is not awaited.
            if (view is Window window)
                window.Closed += (s, e) => DisconnectSignalREvents();
        }

        /// <summary>
        /// Ordinal string comparison of ids; Person must be set.
        /// </summary>
        private bool IsCurrentPatient(string idPatient)
        {
            return Person.IdPerson == idPatient ? true : false;
        }

        /// <summary>
        /// Returns false when the treatment editor holds no treatment or the id is empty, so events
        /// for an empty id never reach the editor. A null id throws on Length.
        /// </summary>
        private bool IsCurrentTreatment(string idTreatment)
        {
            return AddTreatmentVM.Treatment != null && idTreatment.Length > 0 ?
                (AddTreatmentVM.Treatment.IdTreatment == idTreatment ? true : false) : false;
        }

        /// <summary>
        /// As an async void event handler, nothing upstream can observe its failures, so the try
        /// block reports them itself. The bookings dialog, if open, is told first, then the list is
        /// patched, and only then does the editor receive the change, if it shows this treatment.
        /// </summary>
        private async void LiveUpdateService_TreatmentModified(string group, Treatment treatment)
        {
            try
            {
                if (IsCurrentPatient(treatment.IdPerson))
                {
                    bookingVM?.TretmentChanged(treatment);
                    await UpdateTreatmentInCollection(treatment);
                    if (IsCurrentTreatment(treatment.IdTreatment))
                        await AddTreatmentVM.TreatmentModified(treatment);
                }
            }
            catch(Exception ex)
            {
                ExceptionHelper.ErrorHandling(ex, "Treatment modification error");
            }
        }

        private async void LiveUpdateService_TreatmentAndInvoiceModified(string group, Treatment treatment, Invoice invoice)
        {
            try
            {
                // The patient match uses the invoice's person id, while the list and editor
                // updates use the treatment and the invoice.
                if (IsCurrentPatient(invoice.IdPerson))
                {
                    bookingVM?.TretmentAndInvoiceChanged(invoice);
                    await UpdateTreatmentInCollection(treatment);
                    if (IsCurrentTreatment(treatment.IdTreatment))
                        await AddTreatmentVM.TreatmentAndInvoiceModified(invoice);
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ErrorHandling(ex, "Treatment modification error");
            }
        }

        /// <summary>
        /// New treatments for this patient are put at the top of the list;
        /// InsertTreatmentToCollection also loads their invoices.
        /// </summary>
        private async void LiveUpdateService_TreatmentInserted(string group, Treatment treatment)
        {
            try
            {
                if (IsCurrentPatient(treatment.IdPerson))
                {
                    await InsertTreatmentToCollection(treatment);
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ErrorHandling(ex, "Treatment inserting error");
            }
        }

        private async void LiveUpdateService_TreatmentDeleted(string group, Treatment treatment)
        {
            try
            {
                if (IsCurrentPatient(treatment.IdPerson))
                {
                    await RemoveTreatmentFromCollection(treatment);
                }

                // Runs for every deletion event, whether or not the patient matched, so the
                // self-source flag set by this client's own delete is consumed here.
                RemoveTreatmentFromAddTreatmentView(treatment);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ErrorHandling(ex, "Treatment deleting error");
            }
        }

        /// <summary>
        /// When the flag is not set, the delete came from elsewhere: the user is told, and if the
        /// editor shows that treatment it is cleared and the view returns to page 0. When the flag
        /// is set, the event echoes this client's own delete, so the only action is clearing the
        /// flag for the next change.
        /// </summary>
        private void RemoveTreatmentFromAddTreatmentView(Treatment treatment)
        {
            if (!SharedData.treatmentChangedSelfSource)
            {
                DisplayInfoHelper.ShowShortInfoMessage(Resources.treatmentDeletedByExternalSource, true);
                if (AddTreatmentVM.Treatment?.IdTreatment == treatment.IdTreatment)
                {
                    ResetTreatmentData();
                    SelectedIndex = 0;
                }
            }
            else
            {
                SharedData.treatmentChangedSelfSource = false;
            }
        }

        /// <summary>
        /// Adds the line to the shared history list, and if the line belongs to the treatment shown
        /// in the editor, passes it on to the editor as well.
        /// </summary>
        private async void LiveUpdateService_MedicalHistoryInserted(string group, MedicalHistory mh)
        {
            try
            {
                if (IsCurrentPatient(mh.IdPerson))
                {
                    InsertMedicalHistoryToCollection(mh);
                    if (IsCurrentTreatment(mh.IdTreatment))
                    {
                        await AddTreatmentVM.MedicalHistoryInserted(mh);
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ErrorHandling(ex, "Medical history inserting error");
            }
        }

        /// <summary>
        /// Replaces the matching line in mhList and then updates the editor when the line belongs
        /// to its treatment.
        /// </summary>
        private async void LiveUpdateService_MedicalHistoryModified(string group, MedicalHistory mh)
        {
            try
            {
                if (IsCurrentPatient(mh.IdPerson))
                {
                    await UpdateMedicalHistoryInCollection(mh);
                    if (IsCurrentTreatment(mh.IdTreatment))
                    {
                        await AddTreatmentVM.MedicalHistoryUpdated(mh);
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ErrorHandling(ex, "Medical history modification error");
            }
        }

        /// <summary>
        /// The history list is patched first; the editor is told only when the deleted line belongs
        /// to the treatment it shows.
        /// </summary>
        private async void LiveUpdateService_MedicalHistoryDeleted(string group, MedicalHistory mh)
        {
            try
            {
                if (IsCurrentPatient(mh.IdPerson))
                {
                    await RemoveMedicalHistoryFromCollection(mh);
                    if (IsCurrentTreatment(mh.IdTreatment))
                    {
                        await AddTreatmentVM.MedicalHistoryDeleted(mh);
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ErrorHandling(ex, "Medical history deleting error");
            }
        }

        /// <summary>
        /// Loads the clinic's questions ordered by Position and the person's answers, pairs them by
        /// question id, and keeps only critical questions answered yes. A question with two answers
        /// makes SingleOrDefault throw, which ends in the catch and leaves AnamneseFormItems
        /// unchanged. The clinic and endpoints come from SharedData here, not from this instance's
        /// fields.
        /// </summary>
        public async Task LoadAnamnese()
        {
            try
            {
                var questionsList = await SharedData.EndpointFactory.AnamneseEndpoint.GetAllByIdClinic(SharedData.SelectedClinic.IdClinic);
                var allQuestions = questionsList.OrderBy(q => q.Position).ToList();
                var answersList = await SharedData.EndpointFactory.AnamneseEndpoint.GetAllByIdPerson(Person.IdPerson);
                var allAnswers = new BindableCollection<AnamneseAnswer>(answersList);
                var formItems = allQuestions.Select(q =>
                {
                    var item = new AnamneseFormItem { AnamneseQuestion = q };
                    item.AnamneseAnswer = allAnswers.SingleOrDefault(a => a.IdAnamneseQuestion == q.IdAnamneseQuestion);
                    // A placeholder answer is created for an unanswered question, carrying the
                    // person and question ids.
                    if (item.AnamneseAnswer == null)
                        item.AnamneseAnswer = new AnamneseAnswer
                        {
                            IdPerson = Person.IdPerson,
                            IdAnamneseQuestion = q.IdAnamneseQuestion
                        };
                    return item;
                }).Where(item => item.AnamneseQuestion.IsCritical && item.AnamneseAnswer?.YesNo == true).ToList();
                AnamneseFormItems = new BindableCollection<AnamneseFormItem>(formItems);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ErrorHandling(ex, "LoadQuestions");
            }
        }
        #endregion Event Handling

        /// <summary>
        /// Rebuilds the label from scratch each time, so calling it again does not repeat the
        /// prefix. A null IdGender or an unlisted value leaves only the "sex: " prefix.
        /// </summary>
        private void SetGender()
        {
            Gender = Resources.sex + ": ";
            if (Person?.IdGender != null)
            {
                Gender += Person.IdGender switch
                {
                    (int)Library.Constants.Gender.Male => Resources.genderM,
                    (int)Library.Constants.Gender.Female => Resources.genderF,
                    (int)Library.Constants.Gender.Divers => Resources.genderD,
                    _ => string.Empty
                };
            }
        }

        /// <summary>
        /// Counts completed years on the local clock. For a birth date in month 8 on day 15,
        /// checked in month 5 on day 10 with a year difference of 14, the birthday has not come
        /// yet, so 14 becomes 13. In the birth month itself, only the day decides. It returns -1
        /// without a birthday; Person must be set.
        /// </summary>
        public int GetAge()
        {
            int age = -1;

            if (Person.Birthday.HasValue)
            {
                DateTime birthDate = Person.Birthday.Value;
                DateTime currentDate = DateTime.Now;

                // Calculate age
                age = currentDate.Year - birthDate.Year;

                // If current month-day hasn't occurred yet this year, reduce age by 1
                if (currentDate.Month < birthDate.Month ||
                    (currentDate.Month == birthDate.Month && currentDate.Day < birthDate.Day))
                {
                    age--;
                }
            }

            return age;
        }

        /// <summary>
        /// Replaces the shown person only when the reloaded person has the same id, which also
        /// refreshes PersonFullName through the setter.
        /// </summary>
        private void SharedData_ReloadPerson(List<Person> people, Person person)
        {
            if (Person != null && Person.IdPerson == person.IdPerson)
                Person = person;
        }
        #region Methods
        /// <summary>
        /// Replaces mhList with the extended list for the person; nothing is shown until
        /// ReloadMhLines or LoadMHLinesForSelectedTreatment rebuilds MHLines.
        /// </summary>
        public async Task LoadMhLinesFromDB()
        {
            mhList = await _endpointFactory.ClinicMHEndpoint.GetAllByPersonExtendedByTreatmentLines(Person.IdPerson);
        }

        /// <summary>
        /// The three loads are started without being awaited, so they overlap and LoadData
        /// completes once all three have been started, not when they finish.
        /// </summary>
        public async Task LoadData()
        {
            LoadPerson();
            LoadMHOnStart();
            LoadTreatmentsFromDB();
        }

        /// <summary>
        /// Reloads the person with recalculated amounts through the Person setter, then starts
        /// loading the recall data and the photo without awaiting them. The reminder stop date is
        /// copied from the person. The recall label is set only for a non-active status and is
        /// otherwise left as it was.
        /// </summary>
        private async Task LoadPerson()
        {
            try
            {
                Person = await _endpointFactory.PersonEndpoint.GetByIdRecalculatedAmounts(Person.IdPerson);

                if (Person != null)
                {
                    TakeRecallData();

                    LoadPatientImageAsync();

                    if (Person.IdPatientStatus != (int)Library.Constants.PatientRecallStatus.Active)
                    {
                        IsRecallEnabled = "Recall Disabled";
                    }

                    ReminderStop = Person.StopReminderUntil;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ErrorHandling(ex, "Load Person");
            }
        }

        /// <summary>
        /// The history is loaded first and then shown whole, so the dashboard starts in the
        /// unfiltered view.
        /// </summary>
        private async Task LoadMHOnStart()
        {
            await LoadMhLinesFromDB();
            ShowAllMedicalyHistory();
        }

        private async Task LoadTreatmentsFromDB()
        {
            try
            {
                allTreatments = await _endpointFactory.TreatmentEndpoint.GetAllByPerson(Person.IdPerson);
                // Sorted by status id ascending, then newest creation date first. With status ids
                // 2, 1 and 1, the two status-1 treatments come first, the newer of them on top.
                Treatments = new BindableCollection<Treatment>(allTreatments.OrderBy(t => t.IdTreatmentStatus).ThenByDescending(t => t.CreationDate));

                if (Treatments.Any())
                {
                    // With a preset id, the match is selected, or null when this patient has no
                    // such treatment. An empty list leaves the previous selection as it was.
                    if (!string.IsNullOrEmpty(IdTreatment) && IdTreatment.Length == 11)
                    {
                        SelectedTreatment = Treatments.Where(tr => tr.IdTreatment == IdTreatment).FirstOrDefault();
                    }
                    else
                    {
                        SelectedTreatment = Treatments.First();
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ErrorHandling(ex, "Load treatments");
            }
        }

        /// <summary>
        /// The photo is fixed at 63 by 63. If loading fails, an empty Image of the same size is
        /// set, so the view still has an element to show.
        /// </summary>
        private async Task LoadPatientImageAsync()
        {
            try
            {
                PersonImage = await ImageManager.GetImageForPatientAsync(Person, _endpointFactory);
                if (PersonImage != null)
                {
                    PersonImage.Width = 63;
                    PersonImage.Height = 63;
                }
            }
            catch (Exception)
            {
                PersonImage = new Image();
                PersonImage.Width = 63;
                PersonImage.Height = 63;
            }
        }

        /// <summary>
        /// The dialog view is created directly, so it is bound to its view model by hand. The photo
        /// is reloaded only when the dialog returns true.
        /// </summary>
        public async Task OpenImageWindow(object sender, EventArgs args)
        {
            var viewModel = new PatientImageViewModel(Person, PersonImage);
            var view = new PatientImageView();

            // Manually bind the ViewModel to the View
            ViewModelBinder.Bind(viewModel, view, null);

            // Show as a dialog
            if (view.ShowDialog() == true)
            {
                await LoadPatientImageAsync();
            }
        }

        /// <summary>
        /// _isExecuting is held true while recall values are written. This keeps the reminder
        /// handlers, which check it, from acting on selection changes caused here. If an exception
        /// occurs, the flag is cleared as well.
        /// </summary>
        private async Task TakeRecallData()
        {
            try
            {
                _isExecuting = true;
                var recalls = new BindableCollection<Recall>(await _endpointFactory.RecallEndpoint.GetRecallsByPerson(Person.IdPerson));

                // Recall activity: a dentist recall with IsStopped false gives true. With no
                // dentist recall, the null falls back to true through ??, which makes the flag
                // false. The DH flag follows the same rule for the non-dentist recall.
                IsDENActive = !(recalls.FirstOrDefault(x => x.IsDentist)?.IsStopped ?? true);
                IsDHActive = !(recalls.FirstOrDefault(x => !x.IsDentist)?.IsStopped ?? true);

                if (IsDENActive)
                {
                    var recall = recalls.FirstOrDefault(x => x.IsDentist);
                    NextRecallDateDEN = recall?.NextRecallDate;
                    // recall is not null here, because IsDENActive is true only when a dentist
                    // recall exists. RecallPeriods must already be loaded.
                    SelectRecallPeriodDEN = RecallPeriods.FirstOrDefault(x => x.IdRecallPeriod == recall.IdRecallPeriod);
                }
                else
                {
                    NextRecallDateDEN = null;
                    SelectRecallPeriodDEN = null;
                }

                if (IsDHActive)
                {
                    var recall = recalls.FirstOrDefault(x => !x.IsDentist);
                    NextRecallDateDH = recall?.NextRecallDate;
                    SelectRecallPeriodDH = RecallPeriods.FirstOrDefault(x => x.IdRecallPeriod == recall.IdRecallPeriod);
                }
                else
                {
                    NextRecallDateDH = null;
                    SelectRecallPeriodDH = null;
                }

                _isExecuting = false;
            }
            catch (Exception ex)
            {
                _isExecuting = false;
                ExceptionHelper.ErrorHandling(ex, "Load recall data");
            }
        }

        /// <summary>
        /// Loads the reference data this dashboard needs. The language id falls back to 1 when the
        /// clinic has none. Practitioners is copied from SharedData.CompanyPractitioners right
        /// after LoadActivePractitioners is called. The status, appointment and category loads are
        /// not awaited, while the credit check statuses are awaited at the end.
        /// </summary>
        public async Task LoadBasicData()
        {
            try
            {
                SharedData.LoadPrices(_endpointFactory);
                SharedData.LoadArticles(_endpointFactory, SharedData.SelectedClinic.IdLanugage.GetValueOrDefault(1), SharedData.SelectedClinic.IdClinic);
                SharedData.LoadActivePractitioners(_endpointFactory, SharedData.SelectedClinic.IdClinic);
                Practitioners = new BindableCollection<Employee>(SharedData.CompanyPractitioners);
                var recallPeriods = await _endpointFactory.RecallEndpoint.GetRecallPeriodTranslated(2);
                RecallPeriods = new BindableCollection<RecallPeriod>(recallPeriods);

                LoadTreatmentStatuses();
                LoadAppointments();
                LoadMHCategories();

                CreditCheckStatuses = await _endpointFactory.PersonEndpoint.GetAllCreditCheckStatuses();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ShowErrorView(ex);
            }
        }

        /// <summary>
        /// InsertTreatmentToCollection looks up a new treatment's status in this list, so the list
        /// has to be filled before live inserts arrive.
        /// </summary>
        private async Task LoadTreatmentStatuses()
        {
            try
            {
                TreatmentStatusList = new BindableCollection<TreatmentStatus>(SharedData.TreatmentStatuses);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ShowErrorView(ex);
            }
        }

        /// <summary>
        /// Appointments are ordered newest date first.
        /// </summary>
        private async Task LoadAppointments()
        {
            try
            {
                var foundAppointments = await _endpointFactory.AppointmentEndpoint.GetByPerson(Person.IdPerson);
                Appointments = new BindableCollection<Appointment>(foundAppointments.OrderByDescending(a => a.Date));
            }
            catch (Exception ex)
            {
                ExceptionHelper.ShowErrorView(ex);
            }
        }

        /// <summary>
        /// The clinic's history categories are kept here and also handed to the treatment editor,
        /// so both use the same set.
        /// </summary>
        private async Task LoadMHCategories()
        {
            try
            {
                var categories = await _endpointFactory.ClinicMHEndpoint.GetAllClinicMHCategoryByIdClinic(SelectedClinic.IdClinic);
                clinicMHCategories = new BindableCollection<ClinicMHCategory>(categories);
                AddTreatmentVM.InitMhCategories(clinicMHCategories);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ShowErrorView(ex);
            }
        }

        /// <summary>
        /// LoadData is not awaited, so this try covers only starting the loads; failures inside
        /// them go to each loader's own catch.
        /// </summary>
        public async Task WindowLoaded(object sender, EventArgs args)
        {
            try
            {
                LoadData();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ShowErrorView(ex);
            }
        }

        /// <summary>
        /// Hands the person and the selected appointment to the agenda listener, then drops the
        /// live subscriptions and closes the dashboard.
        /// </summary>
        public void GoToAgenda()
        {
            GoToAgendaEvent?.Invoke(this, new GoToAgendaParams(Person, SelectedAppointment));

            DisconnectSignalREvents();

            TryCloseAsync();
        }

        /// <summary>
        /// Any MHRowSpan other than 6 falls into the else branch and restores the default layout.
        /// </summary>
        public void MHExtendButtonClick()
        {
            if (_MHRowSpan == 6)
            {
                BtnMHArrowDVis = System.Windows.Visibility.Visible;
                BtnMHArrowUVis = System.Windows.Visibility.Collapsed;
                MHRowSpan = 2;
                TSColumnSpan = 3;
                PLColumnSpan = 6;
            }
            else
            {
                BtnMHArrowDVis = System.Windows.Visibility.Collapsed;
                BtnMHArrowUVis = System.Windows.Visibility.Visible;
                MHRowSpan = 6;
                TSColumnSpan = 2;
                PLColumnSpan = 4;
            }
        }

        /// <summary>
        /// A new entry always starts from the full history view, with the editor switched to adding
        /// before the toolbox is shown.
        /// </summary>
        public void NewMHClick()
        {
            ShowAllMedicalyHistory();
            AddMedicalHistoryVM.SetAddingNew();
            MHToolBoxVisibility = System.Windows.Visibility.Visible;
        }

        public void ShowHideMhToolBox()
        {
            if (MHToolBoxVisibility == System.Windows.Visibility.Visible)
            {
                MHToolBoxVisibility = System.Windows.Visibility.Collapsed;
            }
            else
            {
                MHToolBoxVisibility = System.Windows.Visibility.Visible;
            }
        }

        public void EditMHClick()
        {
            MHToolBoxVisibility = System.Windows.Visibility.Visible;
        }

        /// <summary>
        /// Does nothing while no treatment is selected or the editor view has not loaded. The
        /// returned task of InitView is not awaited here, so the page switches at once. The source
        /// and event arguments are not read.
        /// </summary>
        public async Task EditTreatmentButtonClick(Object source, MouseButtonEventArgs e)
        {
            if (SelectedTreatment == null)
                return;

            if (!AddTreatmentVM.IsWindowLoaded)
                return;

            AddTreatmentVM.InitView(SelectedTreatment, Person, SelectedTreatment.IsCostEstimate);
            IsTreatmentSelected = true;
            SelectedIndex = 1;
        }

        /// <summary>
        /// Set while a double-click is being handled, so a second double-click during the awaited
        /// dialog is ignored.
        /// </summary>
        private bool isHandlingDoubleClick = false;
        private BookingsViewModel bookingVM;

        /// <summary>
        /// Walks up from the clicked element to its DataGridRow, finds the grid that owns the row,
        /// and routes by the grid's Name: "Invoices" opens the invoice and "Treatments" opens the
        /// treatment editor. Grids with any other name do nothing.
        /// </summary>
        public async void DataGrid_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (isHandlingDoubleClick)
                return;

            var source = e.OriginalSource as FrameworkElement;
            if (source == null)
                return;

            var rowItem = VisualUpwardSearch<System.Windows.Controls.DataGridRow>(source);
            if (rowItem == null)
                return;

            var dataGrid = ItemsControl.ItemsControlFromItemContainer(rowItem) as System.Windows.Controls.DataGrid;
            if (dataGrid == null)
                return;

            isHandlingDoubleClick = true;

            if (dataGrid.Name == "Invoices")
            {
                await EditInvoiceButtonClick(dataGrid, e);
            }
            else if (dataGrid.Name == "Treatments")
            {
                await EditTreatmentButtonClick(dataGrid, e);
            }

            isHandlingDoubleClick = false;
        }

        /// <summary>
        /// Returns the source itself when it is already a T, or null once the top of the visual
        /// tree is reached without a match.
        /// </summary>
        private static T VisualUpwardSearch<T>(DependencyObject source) where T : DependencyObject
        {
            while (source != null && !(source is T))
                source = VisualTreeHelper.GetParent(source);

            return source as T;
        }

        /// <summary>
        /// The event is marked handled so the double-click does not travel on. The source must be a
        /// DataGrid; its selected item is used only when it is an Invoice.
        /// </summary>
        public async Task EditInvoiceButtonClick(Object source, MouseButtonEventArgs e)
        {
            try
            {
                e.Handled = true;

                Invoice invoice = (source as System.Windows.Controls.DataGrid).SelectedItem as Invoice;
                if (invoice == null)
                    return;

                await OpenSelectedInvoiceView(null, invoice);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ErrorHandling(ex, "Edit invoice");
            }
        }

        /// <summary>
        /// For buttons inside a row template: the invoice is the button's DataContext.
        /// </summary>
        public async Task OpenSelectedInvoice(Object source)
        {
            try
            {
                var invoice = (source as System.Windows.Controls.Button).DataContext as Invoice;
                if (invoice == null)
                    return;

                await OpenSelectedInvoiceView(null, invoice);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ErrorHandling(ex, "Edit invoice");
            }
        }

        /// <summary>
        /// On the treatment page, the first close only returns to page 0; a close from page 0
        /// disconnects the live events and closes the window.
        /// </summary>
        public async Task CloseButtonClick()
        {
            if (SelectedIndex == 1)
            {
                SelectedIndex = 0;
            }
            else
            {
                await DisconnectSignalREvents();
                TryCloseAsync(false);
            }
        }

        public async Task SendMessage()
        {
            var messageView = new SendMessageView();
            messageView.Owner = GetView() as PatientDashboardView;

            // The two empty strings are passed as given, and the phone number is built from the
            // stored prefix and the first phone number.
            var smsVM = new SendMessageViewModel(_endpointFactory, Person, "", "", Phone.CreateFullPhoneNumber(Person.PrefixPhone1, Person.Phone1));

            ViewModelBinder.Bind(smsVM, messageView, null);
            messageView.ShowDialog();
        }

        public async Task SendEmail()
        {
            var messageView = new SendMessageView();
            messageView.Owner = GetView() as PatientDashboardView;

            var smsVM = new SendMessageViewModel(_endpointFactory, Person, Enums.MessageCategory.Individual, true, null, false);

            ViewModelBinder.Bind(smsVM, messageView, null);
            messageView.ShowDialog();
        }

        /// <summary>
        /// Reloads the person before editing so the dialog starts from server values. After OK, the
        /// child flag and the gender label are recomputed from Person.
        /// </summary>
        public async void EditPatient()
        {
            try
            {
                Person = await _endpointFactory.PersonEndpoint.GetByIdRecalculatedAmounts(Person.IdPerson);

                AddNewPatientView addPatientView = new AddNewPatientView();
                var vm = new AddNewPatientViewModel(_endpointFactory, Person, "");

                ViewModelBinder.Bind(vm, addPatientView, null);
                if (addPatientView.ShowDialog() == true)
                {
                    Child = GetAge() < 18 && GetAge() >= 0;
                    SetGender();
                }

            }
            catch (Exception ex)
            {
                ExceptionHelper.ShowErrorView(ex);
            }
        }

        /// <summary>
        /// Asks the server whether the person may be deleted before asking the user. Only a
        /// confirmed delete closes the dashboard; otherwise an info message explains why nothing
        /// happened.
        /// </summary>
        public async void DeletePatient()
        {
            try
            {
                Person = await _endpointFactory.PersonEndpoint.GetByIdRecalculatedAmounts(Person.IdPerson);
                var canDelete = await _endpointFactory.PersonEndpoint.CanDelete(Person.IdPerson);
                if (canDelete)
                {
                    var actionConfirmation = new ActionConfirmationView();
                    ActionConfirmationViewModel actionConfirmationVM = new ActionConfirmationViewModel(
                        Resources.deletingPatient,
                        Resources.deletePatientQuestion);

                    ViewModelBinder.Bind(actionConfirmationVM, actionConfirmation, null);

                    if (actionConfirmation.ShowDialog() == true)
                    {
                        await _endpointFactory.PersonEndpoint.DeletePerson(Person);
                        TryCloseAsync();
                    }
                }
                else
                {
                    DisplayInfoHelper.ShowShortInfoMessage(Resources.unableDeletePatient, true);
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ShowErrorView(ex);
            }
        }

        /// <summary>
        /// Switches to the unfiltered view: the pair of controls is swapped and MHLines gets every
        /// line of mhList.
        /// </summary>
        public void ShowAllMedicalyHistory()
        {
            ShowAllMedicalHistoryVisibility = System.Windows.Visibility.Collapsed;
            HideAllMedicalHistoryVisibility = System.Windows.Visibility.Visible;
            ReloadMhLines();
        }

        public void ReloadMhLines()
        {
            // When mhList is still null, MHLines is left as it was.
            if (mhList != null)
            {
                MHLines = new BindableCollection<MedicalHistory>(mhList.FillDateString());
            }
        }

        /// <summary>
        /// Switches to the view filtered by the selected treatment.
        /// </summary>
        public void HideAllMedicalyHistory()
        {
            HideAllMedicalHistoryVisibility = System.Windows.Visibility.Collapsed;
            ShowAllMedicalHistoryVisibility = System.Windows.Visibility.Visible;

            LoadMHLinesForSelectedTreatment();
        }

        /// <summary>
        /// Refilters only in the filtered view; in the full view, changing the treatment does not
        /// change the lines shown.
        /// </summary>
        public void TreatmentSelectionChanged()
        {
            if (mhList != null && ShowAllMedicalHistoryVisibility == System.Windows.Visibility.Visible)
            {
                LoadMHLinesForSelectedTreatment();
            }
        }

        public void LoadMHLinesForSelectedTreatment()
        {
            if (mhList != null && SelectedTreatment != null)
            {
                // A line belongs to the selected treatment either by its treatment id or by a date
                // inside the treatment's range. The end date is inclusive through the whole day:
                // for DateTo 2024-05-10 the bound is before 2024-05-11 00:00. DateFrom must have a
                // value here; without DateTo the range has no end.
                MHLines = new BindableCollection<MedicalHistory>((mhList.FillDateString()).Where(h => h.IdTreatment == SelectedTreatment.IdTreatment ||
                    (h.Date >= SelectedTreatment.DateFrom.Value.Date && (!SelectedTreatment.DateTo.HasValue || h.Date < SelectedTreatment.DateTo.Value.Date.AddDays(1)))));
            }
        }

        /// <summary>
        /// mhList is made non-null first so the later reload steps have a list. LoadData starts its
        /// loads without them finishing, so the refresh below works on mhList as it stands when
        /// LoadData returns.
        /// </summary>
        public async Task MedicalHistoryRecordAdded(object sender, MedicalHistory mh)
        {
            if (mhList == null)
                mhList = new List<MedicalHistory>();

            await LoadData();

            if (ShowAllMedicalHistoryVisibility == Visibility.Visible)
                LoadMHLinesForSelectedTreatment();
            else
                ReloadMhLines();
        }

        /// <summary>
        /// The flag is set before the delete so the echoed MedicalHistoryDeleted event is not
        /// reported as an outside change. mhList is patched only when that event arrives, not here.
        /// </summary>
        public async Task DeleteMhRecord()
        {
            try
            {
                if (SelectedMHRecord != null && MHDeleteHelper.MHeDeletionUserConfirmation())
                {
                    SharedData.treatmentChangedSelfSource = true;
                    await _endpointFactory.ClinicMHEndpoint.DeleteMedicalHistory(SelectedMHRecord);
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ShowErrorView(ex);
            }
        }

        /// <summary>
        /// Lines whose category short name is "AD" are not opened for editing, and the toolbox is
        /// closed for them. Lines without a category do nothing.
        /// </summary>
        public void EditMhRecord()
        {
            if (SelectedMHRecord == null)
                return;

            if (SelectedMHRecord?.MHCategory != null && !SelectedMHRecord.MHCategory.ShortName.Equals("AD"))
            {
                MHToolBoxVisibility = System.Windows.Visibility.Visible;
                AddMedicalHistoryVM.SetEdit(SelectedMHRecord);
            }
            else if (SelectedMHRecord.MHCategory?.ShortName.Equals("AD") == true)
            {
                MHToolBoxVisibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Called by the history editor when it closes. The toggle collapses the open toolbox, and
        /// the view then switches to the lines of the selected treatment.
        /// </summary>
        public void MhToolBoxClosed(bool opt)
        {
            ShowHideMhToolBox();
            HideAllMedicalyHistory();
        }

        /// <summary>
        /// Opens an empty treatment in the editor with the patient as acceptor.
        /// NewCostEstimateClick differs only in passing true for the cost-estimate flag.
        /// </summary>
        public async Task NewTreatmentClick(Object source, EventArgs args)
        {
            try
            {
                if (!AddTreatmentVM.IsWindowLoaded)
                    return;

                await AddTreatmentVM.InitView(null, Person, false);
                AddTreatmentVM.SetAcceptor(Person);
                SelectedIndex = 1;
                IsTreatmentSelected = true;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ShowErrorView(ex);
            }
        }

        public async Task NewCostEstimateClick(Object source, EventArgs args)
        {
            try
            {
                if (!AddTreatmentVM.IsWindowLoaded)
                    return;

                await AddTreatmentVM.InitView(null, Person, true);
                AddTreatmentVM.SetAcceptor(Person);
                SelectedIndex = 1;
                IsTreatmentSelected = true;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ShowErrorView(ex);
            }
        }

        /// <summary>
        /// Selects the list's own instance with the same id, or null when this patient's list has
        /// no such treatment.
        /// </summary>
        public void SetTreatment(Treatment t)
        {
            SelectedTreatment = Treatments.Where(tr => tr.IdTreatment == t.IdTreatment).FirstOrDefault();
        }

        public void TreatmentTabUnloaded(object sender, EventArgs args)
        {
            SelectedIndex = 0;
            SetTabBackground(Brushes.White);
        }

        /// <summary>
        /// Takes the brush from the view's "brTreatmentHeader" resource; the view must be a
        /// PatientDashboardView.
        /// </summary>
        public void PatientDashboardUnloaded(Object source, EventArgs args)
        {
            var b = (GetView() as PatientDashboardView).Resources["brTreatmentHeader"] as SolidColorBrush;
            SetTabBackground(b);
        }

        public void SetTabBackground(SolidColorBrush brush)
        {
            TabBackground = brush;
        }

        /// <summary>
        /// Finds the treatment by id and replaces it in place. A missing Status is filled from the
        /// shared status list. When the replaced treatment is the selected one, the editor receives
        /// the new values first, then the list entry and the selection are swapped. A treatment not
        /// in the list is inserted instead and false is returned. SelectedTreatment must be set
        /// when a match is found.
        /// </summary>
        private async Task<bool> UpdateTreatmentInCollection(Treatment t)
        {
            bool found = false;
            for (int i = 0; i < Treatments.Count; i++)
            {
                if (Treatments[i].IdTreatment == t.IdTreatment)
                {
                    found = true;
                    if (t.Status == null)
                        t.Status = SharedData.TreatmentStatuses.Where(s => s.IdTreatmentStatus == t.IdTreatmentStatus).FirstOrDefault();

                    // The warning appears unless this client marked the change as its own; this
                    // method does not clear the flag.
                    if (!SharedData.treatmentChangedSelfSource)
                    {
                        DisplayInfoHelper.ShowShortInfoMessage(Resources.treatmentModifiedByOutsideSource, true, InfoType.Error);
                    }

                    if (SelectedTreatment.IdTreatment == Treatments[i].IdTreatment)
                    {
                        await AddTreatmentVM.SaveTreatmentValue(t);

                        Treatments[i] = t;
                        SelectedTreatment = t;

                        // Refresh raises a reset so bound grids redraw the replaced entry.
                        Treatments.Refresh();
                    }
                    else
                    {
                        Treatments[i] = t;
                        Treatments.Refresh();
                    }
                    break;
                }
            }
            if (!found)
            {
                await InsertTreatmentToCollection(t);
            }

            return found;
        }

        /// <summary>
        /// Searches every treatment's invoice list and stops both loops at the first invoice with
        /// the same id. If that invoice is selected, the selection moves to the new object too.
        /// Every treatment's Invoices must be non-null.
        /// </summary>
        private async Task ReplaceInvoiceInTreatment(Invoice inv)
        {
            bool found = false;
            for (int i = 0; i < Treatments.Count; i++)
            {
                for (int j = 0; j < Treatments[i].Invoices.Count; j++)
                {
                    if (Treatments[i].Invoices[j].IdInvoice == inv.IdInvoice)
                    {
                        found = true;
                        if (SelectedInvoice?.IdInvoice == inv.IdInvoice)
                        {
                            Treatments[i].Invoices[j] = inv;
                            SelectedInvoice = inv;
                        }
                        else
                        {
                            Treatments[i].Invoices[j] = inv;
                        }
                        break;
                    }
                }
                if (found)
                    break;
            }
        }

        /// <summary>
        /// Warns about outside changes unless the self-source flag is set, then swaps the invoice
        /// in place.
        /// </summary>
        private async Task ReloadTreatments(Invoice inv)
        {
            if (!SharedData.treatmentChangedSelfSource)
            {
                DisplayInfoHelper.ShowShortInfoMessage(Resources.invoiceModifiedByOutsideSource, true, InfoType.Error);
            }

            await ReplaceInvoiceInTreatment(inv);
        }

        /// <summary>
        /// Inserted at index 0, so the newest arrival is shown first regardless of the list's sort
        /// order. Its status comes from TreatmentStatusList and its invoices from the server. It
        /// becomes the selection only if the editor already holds that treatment id.
        /// </summary>
        private async Task InsertTreatmentToCollection(Treatment t)
        {
            Treatments.Insert(0, t);
            t.Status = TreatmentStatusList.Where(s => s.IdTreatmentStatus == t.IdTreatmentStatus).FirstOrDefault();
            var treatmentForModify = Treatments[0];
            var invoices = await GetInvoicesForTreatment(t.IdTreatment);
            treatmentForModify.Invoices = invoices;

            if (IsCurrentTreatment(t.IdTreatment))
            {
                SelectedTreatment = Treatments[0];
            }
        }

        private async Task RemoveTreatmentFromCollection(Treatment t)
        {
            // Remove receives null when no entry has the id and then changes nothing.
            Treatments.Remove(Treatments.Where(tr => tr.IdTreatment == t.IdTreatment).FirstOrDefault());

            // If no treatment is selected after the removal, the first remaining one is selected,
            // or null when the list is empty. The history is then reloaded from the server and
            // filtered by the new selection.
            if (SelectedTreatment == null)
            {
                SelectedTreatment = Treatments.FirstOrDefault();
            }

            await LoadMhLinesFromDB();
            LoadMHLinesForSelectedTreatment();
        }

        private async Task<List<Invoice>> GetInvoicesForTreatment(string idTreatment)
        {
            return await _endpointFactory.InvoiceEndpoint.GetInvoicesForTreatment(idTreatment);
        }

        /// <summary>
        /// mhList must be loaded. A line not in the list is ignored. A found line is replaced at
        /// the same index, becomes the selected line, and the full list is shown again.
        /// </summary>
        private async Task UpdateMedicalHistoryInCollection(MedicalHistory mh)
        {
            var found = mhList.Where(m => m.IdMedicalHistory == mh.IdMedicalHistory).FirstOrDefault();

            if (found != null)
            {
                if (SharedData.treatmentChangedSelfSource)
                    SharedData.treatmentChangedSelfSource = false;

                if (mh?.IdMedicalHistory == found.IdMedicalHistory)
                {
                    mhList[mhList.IndexOf(found)] = mh;
                    SelectedMHRecord = mh;
                    ReloadMhLines();
                }
                else
                {
                    mhList[mhList.IndexOf(found)] = mh;
                    ReloadMhLines();
                }
            }
        }

        /// <summary>
        /// Warns unless the insert was this client's own, in which case the flag is cleared
        /// instead. The line goes to the top of mhList, and the full list is shown again; mhList
        /// must not be null.
        /// </summary>
        private void InsertMedicalHistoryToCollection(MedicalHistory mh)
        {
            if (!SharedData.treatmentChangedSelfSource)
                DisplayInfoHelper.ShowShortInfoMessage(Resources.MHInsertedByOutsideSource, true, InfoType.Error);
            else
                SharedData.treatmentChangedSelfSource = false;

            mhList.Insert(0, mh);
            ReloadMhLines();
        }

        /// <summary>
        /// The history editor is reset if it was editing the deleted line, and the dashboard
        /// selection is cleared if it pointed at it, before the line is removed from mhList and the
        /// full list is shown.
        /// </summary>
        private async Task RemoveMedicalHistoryFromCollection(MedicalHistory mh)
        {
            if (!SharedData.treatmentChangedSelfSource)
                DisplayInfoHelper.ShowShortInfoMessage(Resources.MHInsertedByOutsideSource, true, InfoType.Error);
            else
                SharedData.treatmentChangedSelfSource = false;

            if (AddMedicalHistoryVM.SelectedMHRecord?.IdMedicalHistory == mh.IdMedicalHistory)
            {
                AddMedicalHistoryVM.SetAddingNew();
            }

            if (SelectedMHRecord?.IdMedicalHistory == mh.IdMedicalHistory)
            {
                SelectedMHRecord = null;
            }

            mhList.Remove(mhList.Where(m => m.IdMedicalHistory == mh.IdMedicalHistory).FirstOrDefault());
            ReloadMhLines();
        }
        #endregion Methods

        /// <summary>
        /// A null source counts as focused, so callers with no source always pass. Otherwise it
        /// takes the focused element in the view's focus scope. Without child checking, it compares
        /// that element to the grid directly. With child checking, it walks up the visual parents
        /// and returns true if the grid is among them.
        /// </summary>
        public bool HasFocus(object source, bool aCheckChildren)
        {
            if (source == null)
                return true;

            DataGrid obj = source as DataGrid;
            DependencyObject dependencyObject = System.Windows.Input.FocusManager.GetFocusedElement(GetView() as DependencyObject) as DependencyObject;

            if (!aCheckChildren)
                return dependencyObject == obj;

            while (dependencyObject != null)
            {
                if (dependencyObject == obj)
                    return true;

                dependencyObject = VisualTreeHelper.GetParent(dependencyObject);
            }

            return false;
        }

        /// <summary>
        /// Only when the dialog returns true is the edited person saved; the person is then fetched
        /// again by id and replaces the shown one through the Person setter.
        /// </summary>
        public async void OpenParameters()
        {
            ParametersView parameter = new ParametersView();

            ParametersViewModel vm = new ParametersViewModel(_endpointFactory, Person, _selectedClinic, CreditCheckStatuses);

            ViewModelBinder.Bind(vm, parameter, null);
            if (parameter.ShowDialog() == true)
            {
                await _endpointFactory.PersonEndpoint.UpdatePerson(vm.Person);
                var person = await _endpointFactory.PersonEndpoint.GetPersonById(Person.IdPerson);
                Person = person;
                DisplayInfoHelper.ShowShortInfoMessage(Resources.parametersChanged, true, InfoType.Success);
            }
        }

        /// <summary>
        /// Opens the patient's documents for the selected clinic as a modal dialog.
        /// </summary>
        public void OpenDocuments()
        {
            DocumentView dView = new DocumentView();
            DocumentViewModel vm = new DocumentViewModel(_endpointFactory, _selectedClinic, Person);
            ViewModelBinder.Bind(vm, dView, null);

            dView.ShowDialog();
        }

        /// <summary>
        /// Fetches the patient's medical documents for the shared clinic. An empty or null result
        /// shows a message instead of opening the preview.
        /// </summary>
        public async void OpenImages()
        {
            try
            {
                ImagesList = await _endpointFactory.DocumentEndpoint.GetForRequest(new DocumentRequest
                {
                    IdClinic = SharedData.SelectedClinic.IdClinic,
                    IdPerson = Person.IdPerson,
                    IdCategory = (int)Enums.DocumentCategory.PatientMedical
                });

                if (ImagesList == null || ImagesList.Count == 0)
                {
                    DisplayInfoHelper.ShowShortInfoMessage(Resources.noMedicalImagesToDisplay, true, InfoType.Error);
                    return;
                }

                PreviewImagesView imagesView = new PreviewImagesView();
                PreviewImagesViewModel vm = new PreviewImagesViewModel(_endpointFactory, ImagesList);
                ViewModelBinder.Bind(vm, imagesView, null);

                imagesView.ShowDialog();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ShowErrorView(ex);
            }
        }


        /// <summary>
        /// Exchanges patient data with an external imaging program through VDDS INI files. A
        /// patient file named after the person id is written to a fixed folder, the program chosen
        /// from the system INI is started with that file, and a monitor reports back the images it
        /// produced.
        /// </summary>
        public void OpenDigital()
        {
            string exportFile = @"C:\VDDS\PVS\DataExchange\patient_" + Person.IdPerson + ".ini";

            Dictionary<string, string> availableBVS = GetAvailableBVS();
            if (availableBVS == null || availableBVS.Count == 0)
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    DisplayInfoHelper.ShowInfoMessage("VDDS-Fehler", "Keine VDDS-kompatible Bildsoftware gefunden.", true, InfoType.Error);
                });
                return;
            }

            // Takes the first entry the dictionary enumerates, so with several programs installed
            // no choice is offered.
            string selectedBVS = availableBVS.First().Key;

            // An IdSalutation of 2 writes "Mr." and any other value, null included, writes "Mrs.";
            // any gender other than male, null included, writes "F".
            var salutation = Person.IdSalutation == 2 ? "Mr." : "Mrs.";
            var gender = (Person.IdGender == (int)Library.Constants.Gender.Male) ? "M" : "F";
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("[PATIENT]");
            sb.AppendLine("PVS=BrimeLor");
            sb.AppendLine($"BVS={selectedBVS}");
            sb.AppendLine("FROMPVS=BrimeLor");
            sb.AppendLine($"PATID={Person.IdPerson}");
            sb.AppendLine($"SALUTATION={salutation}");
            sb.AppendLine($"LASTNAME={Person.LastName}");
            sb.AppendLine($"FIRSTNAME={Person.FirstName}");
            sb.AppendLine($"GENDER={gender}");
            // The birthday is written as year, month and day digits; a missing birthday leaves the
            // value empty.
            sb.AppendLine($"BIRTHDAY={Person.Birthday:yyyyMMdd}");
            sb.AppendLine("MAKEMMOS=1");
            sb.AppendLine("THUMBNAILS=1");
            sb.AppendLine("THUMBNAILSX=320");
            sb.AppendLine("THUMBNAILSY=200");

            // The folder is created if needed, and an existing file for the same person is
            // overwritten.
            Directory.CreateDirectory(Path.GetDirectoryName(exportFile));
            File.WriteAllText(exportFile, sb.ToString());

            // Check EXE existence
            string exePath = GetBvsExecutablePath(selectedBVS);

            // When no executable is found, the patient file is still written and the monitor below
            // is still created; only the launch is skipped and an error is shown.
            if (!string.IsNullOrEmpty(exePath) && File.Exists(exePath))
            {
                var psiOpen = new ProcessStartInfo
                {
                    FileName = exePath,
                    Arguments = $"\"{exportFile}\"",
                    UseShellExecute = true
                };
                Process.Start(psiOpen);
            }
            else
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    DisplayInfoHelper.ShowInfoMessage("VDDS-Fehler", "Software-Exe-Datei nicht gefunden.", true, InfoType.Error);
                });
            }

            var vddsMonitor = new VddsResponseMonitor(exportFile);

            // Called with the path of the response file. Messages go through the dispatcher so
            // they run on the UI thread, whichever thread calls back.
            vddsMonitor.OnReady = (string path) =>
            {
                try
                {
                    string[] lines = System.IO.File.ReadAllLines(path);
                    var images = new List<(string FilePath, byte[] ImageData, byte[] Thumbnail, string Comment)>();

                    int mmoCount = 0;

                    // Parse COUNT inside the [MMOS] section
                    for (int i = 0; i < lines.Length; i++)
                    {
                        // Reads COUNT only inside the [MMOS] section: a "COUNT=2" line there gives
                        // 2. The search stops at the next section header, and a missing or
                        // unreadable value leaves 0.
                        if (lines[i].Trim().Equals("[MMOS]", StringComparison.OrdinalIgnoreCase))
                        {
                            for (int j = i + 1; j < lines.Length; j++)
                            {
                                if (lines[j].StartsWith("[")) break; // New section
                                if (lines[j].StartsWith("COUNT=", StringComparison.OrdinalIgnoreCase))
                                {
                                    // "COUNT=" with nothing after it gives an empty string, which
                                    // TryParse turns into 0.
                                    int.TryParse(lines[j].Split('=')[1].Trim(), out mmoCount);
                                    break;
                                }
                            }
                            break;
                        }
                    }

                    // A count of 0 ends the import with an info message, and the MMO sections are
                    // not read.
                    if (mmoCount == 0)
                    {
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            DisplayInfoHelper.ShowInfoMessage("VDDS-Antwort", "Keine Bilder wurden erstellt oder importiert.", true, InfoType.Info);
                        });
                        return;
                    }

                    // Collects every line that starts with "[MMO". The [MMOS] header matches too,
                    // but its block has no FILENAME, so File.Exists on the empty name is false and
                    // it adds no image.
                    var mmoIndices = lines.Select((line, index) => new { line, index })
                                          .Where(x => x.line.StartsWith("[MMO", StringComparison.OrdinalIgnoreCase))
                                          .Select(x => x.index)
                                          .ToList();

                    foreach (int startIdx in mmoIndices)
                    {
                        string filename = "";
                        string comment = "";

                        for (int k = startIdx + 1; k < lines.Length; k++)
                        {
                            if (lines[k].StartsWith("[")) break;
                            // Splitting into at most two parts keeps any '=' inside a value; key
                            // names are compared in upper case.
                            var parts = lines[k].Split(new[] { '=' }, 2);
                            if (parts.Length >= 2)
                            {
                                string param = parts[0].Trim().ToUpper();
                                string val = parts[1].Trim();
                                if (param == "FILENAME") filename = val;
                                else if (param == "COMMENT") comment = val;
                            }
                        }

                        // Entries whose file does not exist are skipped, so the final count can be
                        // lower than COUNT.
                        if (File.Exists(filename))
                        {
                            byte[] imageBytes = File.ReadAllBytes(filename);
                            byte[] thumbBytes = null;

                            // Check for thumbnail (_thumb.jpg or _tn.jpg)
                            string thumbPath = Path.Combine(Path.GetDirectoryName(filename), Path.GetFileNameWithoutExtension(filename) + "_thumb.jpg");
                            string altThumbPath = Path.Combine(Path.GetDirectoryName(filename), Path.GetFileNameWithoutExtension(filename) + "_tn.jpg");

                            // The _thumb.jpg name wins when both exist; with neither, the
                            // thumbnail stays null.
                            if (File.Exists(thumbPath)) thumbBytes = File.ReadAllBytes(thumbPath);
                            else if (File.Exists(altThumbPath)) thumbBytes = File.ReadAllBytes(altThumbPath);

                            images.Add((filename, imageBytes, thumbBytes, comment));
                        }
                    }

                    // Only the number of images collected is reported.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        DisplayInfoHelper.ShowInfoMessage("Import Erfolgreich", $"Es wurden {images.Count} Bild(er) importiert.", true, InfoType.Info);
                    });
                }
                catch (Exception ex)
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        ExceptionHelper.ShowErrorView(ex);
                    });
                }
            };

            // Errors from the monitor are shown as a modal info dialog on the UI thread.
            vddsMonitor.OnError = (string msg) =>
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    var msgError = new InfoView();
                    var iw = new InfoViewModel("VDDS Fehler", msg);
                    ViewModelBinder.Bind(iw, msgError, null);
                    msgError.ShowDialog();
                });
            };
        }

        /// <summary>
        /// Parses the system VDDS INI into sections, then collects the imaging programs under two
        /// layouts. The result maps section name to program name and is empty when the file is
        /// missing.
        /// </summary>
        public static Dictionary<string, string> GetAvailableBVS()
        {
            string vddsFile = @"C:\Windows\VDDS_MMI.INI";
            if (!System.IO.File.Exists(vddsFile)) return new Dictionary<string, string>();

            string[] lines = System.IO.File.ReadAllLines(vddsFile);
            string currentSection = "";
            var sections = new Dictionary<string, Dictionary<string, string>>();

            foreach (var line in lines)
            {
                // A header must start with '[' and end with ']' exactly, since the line is not
                // trimmed first. Lines before the first header are ignored.
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    currentSection = line.Trim('[', ']');
                    if (!sections.ContainsKey(currentSection))
                        sections[currentSection] = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                }
                else if (line.Contains("=") && !string.IsNullOrEmpty(currentSection))
                {
                    var parts = line.Split(new[] { '=' }, 2);
                    // Keys are matched without regard to case within a section, and a repeated key
                    // keeps its last value. Section names are matched case-sensitively.
                    if (parts.Length == 2) sections[currentSection][parts[0].Trim()] = parts[1].Trim();
                }
            }

            var list = new Dictionary<string, string>();

            // Method 1: Look for BVS_X sections with an AppName
            foreach (var section in sections.Where(s => s.Key.StartsWith("BVS_")))
            {
                // Example: a section [BVS_1] with AppName=Viewer adds BVS_1 mapped to Viewer.
                if (section.Value.TryGetValue("AppName", out string appName))
                {
                    list[section.Key] = appName;
                }
            }

            // Method 2: Look for Name1, Name2, etc. in the [BVS] section
            if (sections.TryGetValue("BVS", out var bvsSection))
            {
                // Example: [BVS] holding Name1=XRAY and a section [XRAY] holding Name=Viewer adds
                // XRAY mapped to Viewer. The "Name" prefix test on the key is case-sensitive, and
                // a key already added by the first layout is overwritten.
                foreach (var entry in bvsSection.Where(e => e.Key.StartsWith("Name")))
                {
                    string bvsKey = entry.Value;
                    if (sections.TryGetValue(bvsKey, out var targetSection))
                    {
                        if (targetSection.TryGetValue("Name", out string appName))
                        {
                            list[bvsKey] = appName;
                        }
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// Scans the INI line by line for the given section and collects three keys from it. It
        /// returns null when the file, the section or the needed keys are missing.
        /// </summary>
        public static string GetBvsExecutablePath(string bvsKey)
        {
            string vddsFile = @"C:\Windows\VDDS_MMI.INI";
            if (!File.Exists(vddsFile)) return null;

            string[] lines = System.IO.File.ReadAllLines(vddsFile);
            bool inSection = false;
            string path = null;
            string exeName = null;
            string fullImportPath = null;

            foreach (var line in lines)
            {
                // The header comparison trims the line and ignores case; the key lines inside the
                // section are not trimmed, so an indented key is not found.
                if (line.Trim().Equals($"[{bvsKey}]", StringComparison.OrdinalIgnoreCase))
                {
                    inSection = true;
                    continue;
                }
                if (inSection)
                {
                    if (line.StartsWith("[") && line.EndsWith("]")) break;
                    // The Substring offsets equal the lengths of the prefixes they strip: 5, 10
                    // and 13 characters.
                    if (line.StartsWith("Path=", StringComparison.OrdinalIgnoreCase)) path = line.Substring(5).Trim();
                    if (line.StartsWith("ImportEXE=", StringComparison.OrdinalIgnoreCase)) exeName = line.Substring(10).Trim();
                    if (line.StartsWith("PATDATIMPORT=", StringComparison.OrdinalIgnoreCase)) fullImportPath = line.Substring(13).Trim();
                }
            }

            // Priority: PATDATIMPORT is more specific
            if (!string.IsNullOrEmpty(fullImportPath)) return fullImportPath;
            // Example: Path set to a folder and ImportEXE=import.exe give that folder combined
            // with import.exe. With only one of the two keys present, null is returned.
            if (!string.IsNullOrEmpty(path) && !string.IsNullOrEmpty(exeName)) return Path.Combine(path, exeName);
            return null;
        }

        public async Task OpenRezept()
        {
            try
            {
                // The medicament is asked for first; a cancelled or empty entry prints nothing.
                var medicamentView = new AddEditOneWordView();
                var medicamentVM = new AddEditOneWordViewModel(_endpointFactory, _selectedClinic, null, Resources.medicament);
                ViewModelBinder.Bind(medicamentVM, medicamentView, null);
                // IsDarkMode is true only while the input dialog is open.
                IsDarkMode = true;
                var entered = medicamentView.ShowDialog() == true && !string.IsNullOrWhiteSpace(medicamentVM.ChangingString);
                IsDarkMode = false;
                if (!entered)
                    return;
                // The practitioner of the dashboard's medical history, else the employee signed
                // in to the advanced mode.
                DocumentRequest request = new DocumentRequest()
                {
                    IdPerson = Person.IdPerson, //Patient identifier
                    IdClinic = Person.IdClinic, //Clinic identifier
                    IdEmployee = AddMedicalHistoryVM.SelectedPractitioner?.IdEmployee ?? SharedData.AdvanceMode?.IdEmployee,
                    MedicamentName = medicamentVM.ChangingString
                };
                // When the server sends no file name, a time-stamped one is made up.
                var (pdfBytes, fileName) = await _endpointFactory.DocumentEndpoint.GetRezept(request);
                if (string.IsNullOrEmpty(fileName))
                {
                    fileName = $"Rezept_{DateTime.Now:yyyyMMdd_HHmmss}.pdf";
                }

                // Written to the temp folder, so a later file with the same name replaces it. The
                // shell then opens it with the default PDF program.
                string filePath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), fileName);
                await File.WriteAllBytesAsync(filePath, pdfBytes);

                // Open the PDF with the default system viewer
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(filePath)
                {
                    UseShellExecute = true
                });
            }
            catch (Exception ex)
            {
                ExceptionHelper.ShowErrorView(ex);
            }
        }
        /// <summary>
        /// Builds a PDF for one invoice of the patient and opens it with the system viewer.
        /// </summary>
        public async Task OpenInvoice()
        {
            try
            {
                var invoicesRequest = new InvoicesRequest()
                {
                    IdPerson = Person.IdPerson, //Patient identifier
                    IdClinic = Person.IdClinic, //Clinic identifier
                    IdEmployee = null,
                    IdTreatment = null
                };

                var invoices = await _endpointFactory.InvoiceEndpoint.GetInvoicesByRequest(invoicesRequest);
                // Takes the last invoice in the order the endpoint returns them. With no invoices,
                // invoice is null and reading its IdInvoice throws, which ends in the error view.
                var invoice = invoices.LastOrDefault();
                DocumentRequest request = new DocumentRequest()
                {
                    IdClinic = Person.IdClinic, //Clinic identifier
                    IdInvoice = invoice.IdInvoice,
                };
                var (pdfBytes, fileName) = await _endpointFactory.DocumentEndpoint.CreateInvoicePDF(request);
                if (string.IsNullOrEmpty(fileName))
                {
                    fileName = $"Invoice_{DateTime.Now:yyyyMMdd_HHmmss}.pdf";
                }

                string filePath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), fileName);
                await File.WriteAllBytesAsync(filePath, pdfBytes);

                // Open the PDF with the default system viewer
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(filePath)
                {
                    UseShellExecute = true
                });
            }
            catch (Exception ex)
            {
                ExceptionHelper.ShowErrorView(ex);
            }
        }

        /// <summary>
        /// The history editor's treatment id is updated first, so new lines go to the newly
        /// selected treatment. The save prompts run only when the source grid holds focus and the
        /// editor has a treatment. A modified treatment in edit mode is saved on confirmation or
        /// dropped from the editor. An unsaved new treatment is saved on confirmation or deleted on
        /// the server and cleared.
        /// </summary>
        public async Task SelectedTreatmentChanged(object source = null, EventArgs args = null)
        {
            if (SelectedTreatment != null)
                AddMedicalHistoryVM.IdTreatment = SelectedTreatment.IdTreatment;

            try
            {
                // A null source counts as focused, so a call with no arguments always reaches the
                // prompts.
                if (HasFocus(source, true) && AddTreatmentVM.Treatment != null)
                {
                    if (AddTreatmentVM.mode == AddTreatmentViewModel.Mode.Edit)
                    {
                        if (AddTreatmentVM.IsTreatmentModified())
                        {
                            if (TreatmentHelper.TreatmentModifyUserConfirmation())
                            {
                                await AddTreatmentVM.SaveTreatment();
                                return;
                            }
                            else
                            {
                                AddTreatmentVM.Treatment = null;
                            }
                        }
                    }
                    else if (AddTreatmentVM.mode == AddTreatmentViewModel.Mode.New && AddTreatmentVM.savingState == AddTreatmentViewModel.SavingState.Unsaved)
                    {
                        if (TreatmentHelper.TreatmentAddNewUserConfirmation())
                        {
                            await AddTreatmentVM.SaveTreatment();
                            return;
                        }
                        else
                        {
                            await _endpointFactory.TreatmentEndpoint.DeleteTreatment(AddTreatmentVM.Treatment);
                            // The flag is set after the delete call returns, and the echoed
                            // deletion event clears it.
                            SharedData.treatmentChangedSelfSource = true;
                            ResetTreatmentData();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ShowErrorView(ex);
            }
        }

        /// <summary>
        /// Empties the editor and marks no treatment as selected; SelectedIndex is left to the
        /// caller.
        /// </summary>
        public void ResetTreatmentData()
        {
            AddTreatmentVM.Clear();
            IsTreatmentSelected = false;
        }

        /// <summary>
        /// Leaves early unless a treatment is selected and the sending grid has focus. It also
        /// leaves when the editor view is not loaded while the treatment page is open or the editor
        /// is in edit mode. An unsaved new treatment with the overview page showing leads to the
        /// selected treatment being opened in the editor.
        /// </summary>
        public async Task OnPersonTabSelected(object sender, SelectionChangedEventArgs e)
        {
            if (SelectedTreatment == null)
                return;

            var source = sender as DataGrid;

            if (source?.IsFocused != true)
                return;

            if (!AddTreatmentVM.IsWindowLoaded && source != null && (SelectedIndex == 1 || AddTreatmentVM.mode == AddTreatmentViewModel.Mode.Edit))
                return;

            try
            {
                if (source != null && AddTreatmentVM.mode == AddTreatmentViewModel.Mode.New && AddTreatmentVM.savingState == AddTreatmentViewModel.SavingState.Unsaved && SelectedIndex != 1)
                {
                    // SelectedTreatment is passed as the source and null as the event arguments;
                    // EditTreatmentButtonClick reads neither.
                    await EditTreatmentButtonClick(SelectedTreatment, null);
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ShowErrorView(ex);
            }
        }

        /// <summary>
        /// bookingVM is kept only while the modal dialog is open, so live treatment events can
        /// forward changes to it. It is cleared once ShowDialog returns, and the live handlers
        /// reach it through ?. so they skip it after that.
        /// </summary>
        public void OpenBookings()
        {
            try
            {
                var bookingView = new BookingsView();
                bookingVM = new BookingsViewModel(Person, _endpointFactory, liveUpdateService);

                ViewModelBinder.Bind(bookingVM, bookingView, null);
                bookingVM.OpenedInvoiceView += async (s, m) => await OpenSelectedInvoiceView(s, m);

                bookingView.ShowDialog();
                bookingVM = null;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ErrorHandling(ex, "Bookings view");
            }
        }

        /// <summary>
        /// The treatment is looked up by the invoice's treatment id in this patient's list; when it
        /// is not found, the invoice opens without an article catalog.
        /// </summary>
        public async Task OpenSelectedInvoiceView(object source, Invoice invoice)
        {
            try
            {
                var treatment = this.Treatments.Where(t => t.IdTreatment == invoice.IdTreatment).FirstOrDefault();
                await EditInvoice(invoice, treatment);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ErrorHandling(ex, "Open invoice view");
            }
        }

        public async Task EditInvoice(Invoice invoice, Treatment treatment)
        {
            // The invoice's extended treatment lines are fetched before the dialog opens.
            List<TreatmentLine> lines = await _endpointFactory.TreatmentEndpoint.GetInvoiceTreatmentLinesExtended(invoice);
            // The catalog comes from the treatment the invoice belongs to.
            var articleCatalog = SharedData.ArticleCatalogs.Where(c => c.IdArticleCatalog == treatment?.IdArticleCatalog).FirstOrDefault();
            InvoiceView iw = new InvoiceView();
            // The view's language follows the current culture, so dates and numbers in bindings
            // format the same way as elsewhere in the program.
            iw.Language = System.Windows.Markup.XmlLanguage.GetLanguage(System.Globalization.CultureInfo.CurrentCulture.Name);

            InvoiceViewModel vm = new InvoiceViewModel(_endpointFactory, invoice,
                new BindableCollection<TreatmentLine>(lines), articleCatalog);
            ViewModelBinder.Bind(vm, iw, null);
            iw.Owner = GetView() as PatientDashboardView;
            iw.ShowDialog();
        }

        /// <summary>
        /// After the recall settings dialog closes, the recall data is read again so the dashboard
        /// shows the saved values.
        /// </summary>
        public async Task OpenRecalls()
        {
            try
            {
                IsDarkMode = true;
                RecallPatientSettingsView view = new RecallPatientSettingsView();
                RecallPatientSettingsViewModel vm = new RecallPatientSettingsViewModel(_endpointFactory, Person, _selectedClinic.IdClinic);
                ViewModelBinder.Bind(vm, view, null);
                view.ShowDialog();
                IsDarkMode = false;

                await TakeRecallData();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ErrorHandling(ex, "Bookings view");
            }
        }

        /// <summary>
        /// Treatments with any invoice are refused with a message. Before a confirmed delete, the
        /// flag is set so the echoed deletion is not reported as external; on failure the flag is
        /// reset.
        /// </summary>
        public async Task DeleteTreatmentIfNoInvoice()
        {
            try
            {
                if (SelectedTreatment == null)
                    return;

                if (SelectedTreatment.Invoices?.Any() == true)
                {
                    DisplayInfoHelper.ShowShortInfoMessage(Resources.unableDeleteTreatment, true, InfoType.Error);
                    return;
                }

                if (TreatmentHelper.TreatmentDeleteUserConfirmation())
                {
                    SharedData.treatmentChangedSelfSource = true;
                    await _endpointFactory.TreatmentEndpoint.DeleteTreatment(SelectedTreatment);
                }
            }
            catch (Exception ex)
            {
                SharedData.treatmentChangedSelfSource = false;
                ExceptionHelper.ShowErrorView(ex);
            }
        }

        /// <summary>
        /// Sets the label from the person's current status. For an active patient, it also opens
        /// the recall settings without awaiting them, then sends the person's recall settings to
        /// the server.
        /// </summary>
        public async Task ToggleIsRecallPatient()
        {
            if (Person.IdPatientStatus == (int)Library.Constants.PatientRecallStatus.Active)
            {
                IsRecallEnabled = "Recall Enabled";
                OpenRecalls();
            }
            else
            {
                IsRecallEnabled = "Recall Disabled";
            }
            // The result is stored in the field rather than the property, so no change
            // notification or PersonFullName rebuild happens.
            _person = await _endpointFactory.PersonEndpoint.UpdateRecallSettings(_person);
        }

        public void OpenCalendarREM()
        {
            IsCalendarOpenREM = !IsCalendarOpenREM;
        }

        /// <summary>
        /// The guard stays set while the calendar date is cleared, so the resulting
        /// SelectedDatesChangedREM call returns at once instead of asking again. CalendarREM must
        /// have been captured by CalendarLoadedREM before this runs.
        /// </summary>
        public async Task ClearDateREM()
        {
            if (_isExecuting)
                return;

            _isExecuting = true;
            if (ReminderHelper.ReminderClearStopUserConfirmation())
            {
                Person.StopReminderUntil = null;
                CalendarREM.SelectedDate = null;

                await _endpointFactory.PersonEndpoint.UpdatePerson(Person);
                ReminderStop = null;
            }
            _isExecuting = false;
        }

        public void CalendarLoadedREM(object sender, EventArgs args)
        {
            CalendarREM = sender as System.Windows.Controls.Calendar;
        }

        /// <summary>
        /// Runs when the calendar selection changes, unless code is changing it under the guard. A
        /// confirmed date is saved to the person. A declined one restores the displayed date from
        /// the person and closes the calendar.
        /// </summary>
        public async Task SelectedDatesChangedREM()
        {
            if (_isExecuting)
                return;

            _isExecuting = true;

            if (ReminderHelper.ReminderSetToStopUserConfirmation())
            {
                IsCalendarOpenREM = false;

                Person.StopReminderUntil = CalendarREM.SelectedDate;
                await _endpointFactory.PersonEndpoint.UpdatePerson(Person);
                ReminderStop = Person.StopReminderUntil;
            }
            else
            {
                ReminderStop = Person.StopReminderUntil;
                IsCalendarOpenREM = false;
            }

            _isExecuting = false;
        }

        /// <summary>
        /// After the answers dialog returns true, the critical-answer list is reloaded; its task is
        /// not awaited.
        /// </summary>
        public void AnamneseButtonClick()
        {
            var vm = new AddEditAnameseAnswersViewModel(Person);

            var view = new AddEditAnameseAnswersView();
            ViewModelBinder.Bind(vm, view, null);
            if (view.ShowDialog() == true)
            {
                LoadAnamnese();
            }
        }
    }
}

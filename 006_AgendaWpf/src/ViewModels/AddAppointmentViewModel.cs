/*
 * Runs the dialog for creating or editing one clinic appointment, as a Caliburn.Micro Screen whose
 * bindable properties raise change notifications. The constructor picks the mode: with no
 * appointment it seeds the date, a start time, an end one hour later and a 60-minute duration;
 * with one it keeps the remark and date text and listens for live changes to that appointment.
 * When the window loads, the appointment types for the selected practitioner are fetched, and in
 * edit mode the stored type, date and times are applied through the same setters the user drives.
 * Start and end times are snapped to the nearest quarter hour, and choosing a type or duration
 * recomputes the end from the start. Save checks the required fields, copies the view state into
 * the Appointment, inserts or updates it through the endpoint factory, and then may send a
 * confirmation SMS and print an appointment card. The person-reload and live-update subscriptions
 * are removed when the hosting window closes.
 */
using Caliburn.Micro;
using SELRELIA.CommonViews.Common;
using SELRELIA.CommonViews.Message;
using SELRELIA.CommonViews.ViewModels;
using SELRELIA.CommonViews.Views;
using SELRELIA.Library.Api;
using SELRELIA.Library.Classes;
using SELRELIA.Library.Services;
using SELRELIA.Library.Utils;
using SELRELIA.Translations;
using PelleZo.ApiResponse;
using MaterialDesignThemes.Wpf;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using AgendaWpf.Views;
using ColourManager;
using Microsoft.IdentityModel.Tokens;
using Employee = PelleZo.ApiResponse.Employee;
using InfoType = SELRELIA.CommonViews.Common.InfoType;
using Clipboard = System.Windows.Clipboard;


namespace AgendaWpf.ViewModels
{
    /// <summary>
    /// Most properties below only wrap a backing field and raise NotifyOfPropertyChange. The ones
    /// with side effects are SelectedPractitioner, Person, AppointmentType, SelectedDate, the time
    /// and time-string properties, DateString and DateBorder.
    /// </summary>
    public class AddAppointmentViewModel : Screen
    {
        
        private double _popUpHorizontalOffset = 100;
        private string _remark = "";
        private bool _isCalendarOpen;
        /// <summary>
        /// Both checkboxes start as true, but SetSelectedPerson clears them whenever a person is
        /// set. A dialog opened with a patient therefore starts with SMS and card unchecked.
        /// </summary>
        private bool _isAppCardChecked = true;
        private bool _isSMSChecked = true;
        /// <summary>
        /// Holds the id of the practitioner passed to the constructor, or stays empty when none was
        /// given. Later changes of SelectedPractitioner do not update it.
        /// </summary>
        public string IdEmployee = "";

        public List<PersonContact> PersonContacts { get; set; }
        public List<Room> Rooms { get; set; }
        public List<Employee> Practitioners { get; set; }
        public Clinic Clinic { get; set; }
        /// <summary>
        /// Seeded once from SharedData.Countries when the view model is created.
        /// </summary>
        private BindableCollection<Country> _countries = new BindableCollection<Country>(SharedData.Countries);
        public BindableCollection<Country> Countries
        {
            get => _countries;
            set
            {
                _countries = value;
                NotifyOfPropertyChange(() => Countries);
            }
        }
        
        public bool IsPersonSelected
        {
            get => _isPersonSelected;
            set
            {
                _isPersonSelected = value;
                NotifyOfPropertyChange(() => IsPersonSelected);
            }
        }
        
        public bool IsPracticionerSelected
        {
            get => _isPracticionerSelected;
            set
            {
                _isPracticionerSelected = value;
                NotifyOfPropertyChange(() => IsPracticionerSelected);
            }
        }

        public bool IsSMSAllowed
        {
            get => _isSMSAllowed;
            set
            {
                _isSMSAllowed = value;
                NotifyOfPropertyChange(() => IsSMSAllowed);
            }
        }

        public bool IsAppCardChecked
        {
            get => _isAppCardChecked;
            set
            {
                _isAppCardChecked = value;
                NotifyOfPropertyChange(() => IsAppCardChecked);
            }
        }

        public bool IsSMSChecked
        {
            get => _isSMSChecked;
            set
            {
                _isSMSChecked = value;
                NotifyOfPropertyChange(() => IsSMSChecked);
            }
        }
        
        public Image PractImage
        {
            get => _practImage;
            set
            {
                _practImage = value;
                NotifyOfPropertyChange(() => PractImage);
            }
        }

        public Image PersonImage
        {
            get => _personImage;
            set
            {
                _personImage = value;
                NotifyOfPropertyChange(() => PersonImage);
            }
        }

        public bool IsPractitionerView
        {
            get => _isPractitionerView;
            set
            {
                _isPractitionerView = value;
                NotifyOfPropertyChange(() => IsPractitionerView);
            }
        }
        
        private Room _selectedRoom;
        public Room SelectedRoom
        {
            get => _selectedRoom;
            set
            {
                _selectedRoom = value;
                NotifyOfPropertyChange(() => SelectedRoom);
            }
        }

        // Practitioner 
        private Employee _selectedPractitioner;
        /// <summary>
        /// A non-null practitioner loads their image from the local folder and starts reloading the
        /// appointment types. A null only clears IsPracticionerSelected and keeps the previous
        /// image and type list.
        /// </summary>
        public Employee SelectedPractitioner
        {
            get => _selectedPractitioner;
            set
            {
                _selectedPractitioner = value;
                if (_selectedPractitioner != null)
                {
                    PractImage = SELRELIA.CommonViews.Common.ImageManager.GetPractitionerImageFromLocalFolder(value);
                    // Started without await, so the setter returns before the types arrive. Errors
                    // are reported inside PractitionerChangedAsync.
                    PractitionerChangedAsync();
                }
                NotifyOfPropertyChange(() => SelectedPractitioner);
                IsPracticionerSelected = value != null;
            }
        }

        public Appointment Appointment
        {
            get => _appointment;
            set
            {
                _appointment = value;
                NotifyOfPropertyChange(() => Appointment);
            }
        }

        /// <summary>
        /// Collects the appointments returned by inserts made in this dialog; it starts empty.
        /// </summary>
        public List<Appointment> Appointments { get; set; }

        public int Duration
        {
            get => _duration;
            set
            {
                _duration = value;
                NotifyOfPropertyChange(() => Duration);
            }
        }

        public string Remark
        {
            get => _remark;
            set
            {
                _remark = value;
                NotifyOfPropertyChange(() => Remark);
            }
        }

        public BindableCollection<ClinicAppointmentType> AppointmentTypes
        {
            get => _appointmentTypes ;
            set
            {
                _appointmentTypes = value;
                NotifyOfPropertyChange(() => AppointmentTypes);
            }
        }

        /// <summary>
        /// Snapshot of SharedData.People taken when the window loads; it is null before that.
        /// </summary>
        public List<Person> People { get; private set; }

        public Person Person
        {
            get => _person;
            set
            {
                _person = value;
                NotifyOfPropertyChange(() => Person);
                // Revalidates because a missing person counts as a validation error.
                Validate();
            }
        }
        

        /// <summary>
        /// Null values are ignored, so clearing the selection keeps the previous type, colour and
        /// duration. A type with Duration 20 and a start of 10:00 gives an end of 10:20, which the
        /// SelectedTimeTo setter rounds to 10:15.
        /// </summary>
        public ClinicAppointmentType AppointmentType
        {
            get => _appointmentType;
            set
            {
                if (value != null)
                {
                    _appointmentType = value;
                    NotifyOfPropertyChange(() => AppointmentType);
                    // Convert Colour to the "#RRGGBB" format
                    AppointmentTypeColour = "#" + RGBManager.IntToHexString((int)_appointmentType.Colour);
                    Duration = _appointmentType.Duration;
                    SelectedTimeTo = SelectedTime.AddMinutes(Duration);
                }
            }
        }

        private string _appointmentTypeColour;
        public string AppointmentTypeColour
        {
            get => _appointmentTypeColour;
            set
            {
                _appointmentTypeColour = value;
                NotifyOfPropertyChange(() => AppointmentTypeColour);
            }
        }
        public bool IsCalendarOpen
        {
            get => _isCalendarOpen;
            set
            {
                _isCalendarOpen = value;
                NotifyOfPropertyChange(() => IsCalendarOpen);
            }
        }

        public bool StaysOpen
        {
            get => _staysOpen;
            set
            {
                _staysOpen = value;
                NotifyOfPropertyChange(() => StaysOpen);
            }
        }

        /// <summary>
        /// Also notifies DateString but does not rewrite its text, so DateString keeps whatever was
        /// typed or set.
        /// </summary>
        public DateTime SelectedDate
        {
            get => _selectedDate;
            set
            {
                _selectedDate = value;
                NotifyOfPropertyChange(() => SelectedDate);
                NotifyOfPropertyChange(() => DateString);
            }
        }
        
        private bool _hasValidationErrors;

        public bool HasValidationErrors
        {
            get => _hasValidationErrors;
            private set
            {
                _hasValidationErrors = value;
                NotifyOfPropertyChange(() => HasValidationErrors);
            }
        }

        /// <summary>
        /// Equal start and end pass this check. CheckData rejects them later, because it needs the
        /// start strictly before the end.
        /// </summary>
        private void Validate()
        {
            bool isNotValid = SelectedTimeTo < SelectedTime || Person == null;
            HasValidationErrors = isNotValid;
        }

        /// <summary>
        /// Every assignment is snapped to a quarter hour and sets timeChanged, which the clock
        /// handler reads to decide whether to close after a minute is picked.
        /// </summary>
        public DateTime SelectedTime
        {
            get => _selectedTime;
            set
            {
                _selectedTime = RoundTimeTo15(value);
                timeChanged = true;
                NotifyOfPropertyChange(() => SelectedTime);
                NotifyOfPropertyChange(() => SelectedTimeString);
                Validate();
            }
        }

        public DateTime SelectedTimeTo
        {
            get => _selectedTimeTo;
            set
            {
                _selectedTimeTo = RoundTimeTo15(value);
                timeChanged = true;
                NotifyOfPropertyChange(() => SelectedTimeTo);
                NotifyOfPropertyChange(() => SelectedTimeToString);
                Validate();
            }
        }

        /// <summary>
        /// Text that does not parse as HH:mm, such as "abc", leaves SelectedTime as it was. The
        /// notifications still fire, so the box shows the last valid time again. The format has no
        /// date part, so TryParseExact fills in today's date, and 10:07 becomes 10:00 after
        /// rounding.
        /// </summary>
        public string SelectedTimeString
        {
            get => _selectedTime.ToString("HH:mm");
            set
            {
                
                if (DateTime.TryParseExact(value, "HH:mm", null, System.Globalization.DateTimeStyles.None, out var parsedTime))
                {
                    SelectedTime = parsedTime; 
                }

                NotifyOfPropertyChange(() => SelectedTimeString);
                NotifyOfPropertyChange(() => SelectedTime);
            }
        }
        
        /// <summary>
        /// Same parsing and redraw rules as SelectedTimeString, applied to the end time.
        /// </summary>
        public string SelectedTimeToString
        {
            get => _selectedTimeTo.ToString("HH:mm");
            set
            {
                // Try parsing the string into DateTime using a specific format
                if (DateTime.TryParseExact(value, "HH:mm", null, System.Globalization.DateTimeStyles.None, out var parsedTime))
                {
                    SelectedTimeTo = parsedTime; 
                }
                
                NotifyOfPropertyChange(() => SelectedTimeToString);
                NotifyOfPropertyChange(() => SelectedTimeTo);
            }
        }

        public double PopUpHorizontalOffset
        {
            get => _popUpHorizontalOffset;
            set
            {
                _popUpHorizontalOffset = value;
                NotifyOfPropertyChange(() => PopUpHorizontalOffset);
            }
        }
        
        public PhoneNumber SelectedPhone
        {
            get => _selectedPhone;
            set
            {
                _selectedPhone = value;
                NotifyOfPropertyChange(()=>SelectedPhone);
            }
        }

        /// <summary>
        /// Only text of length 8 or 10 is parsed, against dd.MM.yyyy in the invariant culture.
        /// Length below 8, or exactly 9, turns the border red, and longer text leaves the border as
        /// it was. A valid date writes _selectedDate directly, without raising SelectedDate
        /// notifications.
        /// </summary>
        public string DateString
        {
            get => _dateString;
            set
            {
                _dateString = value;
                if (!value.IsNullOrEmpty())
                    if (value.Length == 8 || value.Length == 10)
                    {
                        // The DateString getter returns the value just stored, so this parses the
                        // new text. Assigning DateBorder also updates IsBorderRed, which the next
                        // line reads.
                        DateBorder = DateTime.TryParseExact(DateString, "dd.MM.yyyy", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out var parsedDate)? new SolidColorBrush(Colors.LightBlue): new SolidColorBrush(Colors.Red);
                        // When parsing fails, the border turns red and _selectedDate keeps the
                        // last date that parsed.
                        if (!IsBorderRed) _selectedDate = parsedDate;
                    }
                if (value != null && (value.Length < 8 || value.Length == 9)) { DateBorder = new SolidColorBrush(Colors.Red); }

                
                NotifyOfPropertyChange(() => DateString);
                // Validate does not look at the date, so this only refreshes HasValidationErrors
                // from the times and the person.
                Validate();
            }
        }

        public bool IsBorderRed
        {
            get => _isBorderRed;
            set
            {
                _isBorderRed = value;
                NotifyOfPropertyChange(() => IsBorderRed);
            }
        }
        /// <summary>
        /// Any colour other than light blue counts as an error and sets IsBorderRed. The value must
        /// not be null, because its Color is read.
        /// </summary>
        public SolidColorBrush DateBorder
        {
            get => _dateBorder;
            set
            {
                _dateBorder = value;
                if(value.Color == new SolidColorBrush(Colors.LightBlue).Color) { IsBorderRed = false; }
                else { IsBorderRed = true;}
                NotifyOfPropertyChange(() => DateBorder);
                NotifyOfPropertyChange(() => IsBorderRed);
            }
        }

        /// <summary>
        /// Holds the Calendar control captured by CalendarLoaded, which SelectedDatesChanged reads.
        /// </summary>
        public Calendar CalendarDateOn
        {
            get => _CalendarDateOn;
            set
            {
                _CalendarDateOn = value;
                NotifyOfPropertyChange(() => CalendarDateOn);
            }
        }

        private bool _staysOpen;
        private DateTime _selectedDate;
        private DateTime _selectedTime;
        private Person _person;
        private ClinicAppointmentType _appointmentType;
        /// <summary>
        /// Endpoint access for appointment types, rooms, appointment insert and update, and person
        /// reads and writes. It is also handed to the image, person-picker, SMS and card helpers.
        /// </summary>
        private readonly EndpointFactory _endpointFactory;
        /// <summary>
        /// The room passed to the constructor. FillAppointment writes a room id only when this is
        /// non-null, and takes that id from SelectedRoom.
        /// </summary>
        private readonly Room _room;
        private BindableCollection<ClinicAppointmentType> _appointmentTypes;
        private BindableCollection<Room> _rooms;
        private Appointment _appointment;
        private int _duration;
        /// <summary>
        /// True only when the constructor received no appointment. It selects insert over update,
        /// and decides whether stored values are loaded back into the view.
        /// </summary>
        private bool _isNew;
        private bool _isPersonSelected;
        private bool _isPracticionerSelected;
        private bool _isSMSAllowed;
        private Image _practImage;
        private DateTime _selectedTimeTo;
        private bool _isPractitionerView;
        private Image _personImage;
        /// <summary>
        /// Starts false. SaveAppointmentAsync sets it before an update, so ShowMessage ignores the
        /// change event that this dialog's own save causes.
        /// </summary>
        private bool _triggerSource;
        private string _selectedPrefixx;
        /// <summary>
        /// Set by every start or end time assignment and cleared whenever a time popup is toggled.
        /// It tells the clock handler whether a time was picked since the popup opened.
        /// </summary>
        private bool timeChanged;
        private PhoneNumber _selectedPhone;
        /// <summary>
        /// Phone numbers of the selected person, taken in SetSelectedPerson. It is null until a
        /// person is set, and SmsChecked then has nothing to choose from.
        /// </summary>
        private List<PhoneNumber> phones;
        private string _dateString;
        private bool _isBorderRed;
        private SolidColorBrush _dateBorder;
        private Calendar _CalendarDateOn;
        /// <summary>
        /// Stored only for edits and null for new appointments, which is why the window's close
        /// handler checks it before unsubscribing.
        /// </summary>
        private LiveUpdateService _liveUpdateService;

        /// <summary>
        /// Everything except the ReloadPerson subscription runs inside the try, so a failure shows
        /// the error view and leaves the later properties unset. Clinic and the endpoint factory
        /// are assigned before SelectedPractitioner, because that setter starts loading appointment
        /// types with them.
        /// </summary>
        public AddAppointmentViewModel(List<Employee> practs, List<Room> rooms, DateTime selectedDate, DateTime selectedTime,
            Employee practitioner, EndpointFactory endpointFactory, Clinic clinic, Appointment appointment, Room room,
            Person patient, bool isPractView, LiveUpdateService liveUpdateService)
        {
            try
            {
                _endpointFactory = endpointFactory;
                // Contains no await of its own and does not await the image load it starts, so it
                // finishes before the next line runs.
                SetSelectedPerson(patient);
                Rooms = rooms;
                Clinic = clinic;
                Appointment = appointment;
                _room = room;
                SelectedRoom = room;
                Appointments = new List<Appointment>();
                Practitioners = new List<Employee>();

                IsPractitionerView = isPractView;
                Practitioners = practs;

                if (practitioner != null)
                {
                    IdEmployee = practitioner.IdEmployee;
                    // Takes the matching entry from the supplied list rather than the passed
                    // object, so the selection is an item of Practitioners. With no match, no
                    // practitioner is selected.
                    SelectedPractitioner = Practitioners.Where(p => p.IdEmployee == practitioner.IdEmployee)
                        .FirstOrDefault();
                }

                if (appointment == null) // new appointment
                {
                    _isNew = true;
                    // The start is rounded, and the end is the unrounded start plus one hour, then
                    // rounded. For 10:07 that gives 10:00 to 11:00; for 10:09 it gives 10:15 to
                    // 11:15. Duration is fixed at 60 either way.
                    SelectedDate = selectedDate.Date;
                    DateString = SelectedDate.ToString("dd.MM.yyyy");
                    DateBorder = DateString != null ? new SolidColorBrush(Colors.LightBlue) : new SolidColorBrush(Colors.Red);
                    SelectedTime = selectedTime;
                    SelectedTimeTo = selectedTime.AddHours(1);
                    Duration = 60;
                    // A blank Appointment gives FillAppointment an object to write into.
                    Appointment = new Appointment();
                }
                else // edit of existing appointment
                {
                    // SelectedDate and the times are not set here. The DateString setter parses
                    // the stored date into _selectedDate, and the rest is applied by
                    // LoadDataOnWindowLoaded.
                    Remark = Appointment.Remark;
                    DateString = Appointment.Date.ToString("dd.MM.yyyy");
                    DateBorder = DateString != null ? new SolidColorBrush(Colors.LightBlue) : new SolidColorBrush(Colors.Red);
                    _liveUpdateService = liveUpdateService;
                    // Only existing appointments listen for live changes. With _triggerSource
                    // false, a change made elsewhere closes the dialog through ShowMessage.
                    SignalR(_liveUpdateService);
                    _triggerSource = false;
                }
            }
            catch (Exception e)
            {
                ExceptionHelper.ShowErrorView(e);
            }
            // Subscribed outside the try, so person reloads still arrive if setup failed. The
            // window's Closed handler removes it.
            SharedData.ReloadPerson += SharedData_ReloadPerson;

        }

        /// <summary>
        /// Only attaches the handler. It contains no await, so it completes before the constructor
        /// continues.
        /// </summary>
        public async Task SignalR(LiveUpdateService liveUpdateService)
        {
            liveUpdateService.AppointmentChanged += LiveUpdateService_AppointmentChanged;
        }

        protected override void OnViewAttached(object view, object context)
        {
            base.OnViewAttached(view, context);
            // The dialog is shown with ShowDialog, not activated, so its window closing is what
            // ends it.
            if (view is Window window)
            {
                window.Closed += (sender, e) =>
                {
                    if (_liveUpdateService != null)
                        _liveUpdateService.AppointmentChanged -= LiveUpdateService_AppointmentChanged;
                    SharedData.ReloadPerson -= SharedData_ReloadPerson;
                };
            }
        }

        /// <summary>
        /// Events can carry any changed appointment. Only one with the same IdAppointment as the
        /// edited appointment reaches ShowMessage.
        /// </summary>
        private void LiveUpdateService_AppointmentChanged(string group, Appointment app)
        {
            if (app.IdAppointment == Appointment.IdAppointment)
            { 
                ShowMessage();
            }

        }

        /// <summary>
        /// When the change did not come from this dialog's own save, a modal info dialog tells the
        /// user. This screen then closes with a false result, without saving.
        /// </summary>
        public void ShowMessage()
        {

            if (!_triggerSource)
            {
                var infoModel = new InfoViewModel("Editing Appointment", "Appointment is updated or deleted in the mean time. If you want to continue editing must again enter this window!");
                var infoView = new InfoView();

                ViewModelBinder.Bind(infoModel, infoView, null);
                infoView.ShowDialog();

                TryCloseAsync(false);
            }

        }

        /// <summary>
        /// Handles two independent cases. A reload of the patient already shown replaces Person
        /// with the fresh object. While a patient dialog opened from here is pending, the reloaded
        /// person becomes the selection through SetSelectedPerson, which also resets the phone and
        /// the SMS and card checks. The flag is cleared after the first such reload.
        /// </summary>
        private void SharedData_ReloadPerson(List<Person> people, Person person)
        {
            if (Person != null)
            {
                if (Person.IdPerson == person.IdPerson)  
                    Person = person;
            }
            if (isAddingOrEditingPatient)
            {
                SetSelectedPerson(person);
                isAddingOrEditingPatient = false;
            }
        }

        /// <summary>
        /// Types must load before the stored type can be matched by IdClinicAppointmentType. An id
        /// missing from the active, practitioner-specific list leaves AppointmentType unchanged,
        /// because its setter ignores null.
        /// </summary>
        public async Task LoadDataOnWindowLoaded()
        {
            try
            {
                await LoadAppointmentTypesForPractitionerAsync();

                if (!_isNew)
                {
                    if (AppointmentTypes != null)
                        AppointmentType =
                            AppointmentTypes.Where(a => a.IdClinicAppointmentType ==
                                                        Appointment.IdClinicAppointmentType).FirstOrDefault();

                    SelectedDate = Appointment.Date;

                    // The stored times go through the rounding setters, and Duration is computed
                    // from the rounded values. A stored 09:00 to 09:50 is shown as 09:00 to 09:45,
                    // with Duration 45.
                    SelectedTime = Appointment.TimeFrom;
                    SelectedTimeTo = Appointment.TimeTo;

                    Duration = GetDuration(SelectedTime, SelectedTimeTo);

                    
                    await LoadPatientImageAsync();
                }

                // load persons
                People = SharedData.People;
                
                var rooms = await _endpointFactory.ClinicEndpoint.RoomsByClinic(Clinic.IdClinic);
                _rooms = new BindableCollection<Room>(rooms);
            }
            catch (Exception e)
            {
                ExceptionHelper.ShowErrorView(e);
            }
        }

        /// <summary>
        /// Reloads the type list for the current practitioner. In edit mode it then selects the
        /// appointment's stored type if the new list has it; otherwise the previous type stays
        /// selected.
        /// </summary>
        public async Task PractitionerChangedAsync()
        {
            try
            {
                await LoadAppointmentTypesForPractitionerAsync();

                if (!_isNew && AppointmentTypes != null)
                    AppointmentType =
                        AppointmentTypes.Where(a => a.IdClinicAppointmentType ==
                                                    Appointment.IdClinicAppointmentType).FirstOrDefault();
            }
            catch (Exception e)
            {
                ExceptionHelper.ShowErrorView(e);
            }
        }

        /// <summary>
        /// Does nothing without a practitioner and leaves any earlier list in place. Only active
        /// types are kept, sorted by name.
        /// </summary>
        private async Task LoadAppointmentTypesForPractitionerAsync()
        {
            if (SelectedPractitioner != null)
            {
                var types =
                    await _endpointFactory.ClinicEndpoint.GetClinicAppTypesForPractitoner(SelectedPractitioner.IdEmployee, Clinic.IdClinic);

                AppointmentTypes = new BindableCollection<ClinicAppointmentType>(types.Where(a => a.IsActive)
                    .OrderBy(ap => ap.Name).ToList());
            }
        }
        /// <summary>
        /// Event-handler form of LoadDataOnWindowLoaded; the sender and arguments are not used.
        /// </summary>
        public async Task WindowLoadedAsync(object sender, EventArgs args)
        {
            await LoadDataOnWindowLoaded();
        }
        /// <summary>
        /// Applies the stored type, date, times and image as LoadDataOnWindowLoaded does. It does
        /// not load the type list, people or rooms, so AppointmentTypes must already be filled for
        /// the type to be found.
        /// </summary>
        public async Task LoadDataAsync()
        {
            try
            {
                if (!_isNew)
                {
                    if (AppointmentTypes != null)
                    {
                        AppointmentType =
                            AppointmentTypes.FirstOrDefault(a => a.IdClinicAppointmentType ==
                                                                 Appointment.IdClinicAppointmentType);
                    }

                    SelectedDate = Appointment.Date;

                    SelectedTime = Appointment.TimeFrom;
                    SelectedTimeTo = Appointment.TimeTo;

                    Duration = GetDuration(SelectedTime, SelectedTimeTo);


                    
                    await LoadPatientImageAsync();
                }
            }
            catch (Exception e)
            {
                ExceptionHelper.ShowErrorView(e);
            }
        }

        /// <summary>
        /// Marks a person as selected before loading. Any exception replaces the picture with an
        /// empty Image of the same 100 by 100 size, while a null result from the helper leaves
        /// PersonImage null.
        /// </summary>
        private async Task LoadPatientImageAsync()
        {
            IsPersonSelected = true;
            try
            {
                PersonImage = await SELRELIA.CommonViews.Common.ImageManager.GetImageForPatientAsync(Person, _endpointFactory);

                if (PersonImage != null)
                {

                    PersonImage.Width = 100;
                    PersonImage.Height = 100;   
                }
            }
            catch (Exception)
            {
                PersonImage = new Image();
                PersonImage.Width = 100;
                PersonImage.Height = 100;
            }
        }
        bool _isOpenFrom;
        public bool IsOpenFrom
        {
            get => _isOpenFrom;
            set
            {
                _isOpenFrom = value;
                NotifyOfPropertyChange(() => IsOpenFrom);
            }
        }

        bool _isOpenTo;
        public bool IsOpenTo
        {
            get => _isOpenTo;
            set
            {
                _isOpenTo = value;
                NotifyOfPropertyChange(() => IsOpenTo);
            }
        }

        bool _isPopupFromOpen;
        public bool IsPopupFromOpen
        {
            get => _isPopupFromOpen;
            set
            {
                _isPopupFromOpen = value;
                NotifyOfPropertyChange(() => IsPopupFromOpen);
            }
        }

        bool _isPopupToOpen;
        public bool IsPopupToOpen
        {
            get => _isPopupToOpen;
            set
            {
                _isPopupToOpen = value;
                NotifyOfPropertyChange(() => IsPopupToOpen);
            }
        }

        /// <summary>
        /// Accepts only "From" or "To"; any other string closes nothing.
        /// </summary>
        public void ClosePopup(string popupType)
        {
            if (popupType == "From")
            {
                IsPopupFromOpen = false;
            }
            else if (popupType == "To")
            {
                IsPopupToOpen = false;
            }
        }

        /// <summary>
        /// Clearing timeChanged on each toggle means the clock closes only after a time is set
        /// while it is open.
        /// </summary>
        public void TogglePopupFrom()
        {
            timeChanged = false;
            IsPopupFromOpen = !IsPopupFromOpen;
        }
        public void TogglePopupTo()
        {
            timeChanged = false;
            IsPopupToOpen = !IsPopupToOpen;
        }

        bool _isClockOpen;
        public bool IsClockOpen
        {
            get => _isClockOpen;
            set
            {
                _isClockOpen = value;
                NotifyOfPropertyChange(() => IsClockOpen);
            }
        }

        /// <summary>
        /// Also resets the minute-selection field directly, so no IsSelectingMinutes notification
        /// is raised.
        /// </summary>
        public void ToggleClockPopup()
        {
            timeChanged = false;
            IsClockOpen = !IsClockOpen;
            _isSelectingMinutes = false;
        }

        bool _isSelectingMinutes;
        public bool IsSelectingMinutes
        {
            get => _isSelectingMinutes;
            set
            {
                _isSelectingMinutes = value;
                NotifyOfPropertyChange(() => IsSelectingMinutes);
            }
        }

        bool _isClockToOpen;
        public bool IsClockToOpen
        {
            get => _isClockToOpen;
            set
            {
                _isClockToOpen = value;
                NotifyOfPropertyChange(() => IsClockToOpen);
            }
        }

        /// <summary>
        /// Unlike ToggleClockPopup, this leaves the minute-selection state alone.
        /// </summary>
        public void ToggleClockToPopup()
        {
            IsClockToOpen = !IsClockToOpen;
            timeChanged = false;
        }

        public void OpenCalendar(object sender, MouseButtonEventArgs e)
        {
            IsCalendarOpen = !IsCalendarOpen;
        }
        /// <summary>
        /// StaysOpen is true only between this event and MouseLeave, while the pointer is over the
        /// element raising them.
        /// </summary>
        public void MouseEnter(object sender, MouseEventArgs args)
        {
            StaysOpen = true;
        }

        public void MouseLeave(object sender, MouseEventArgs args)
        {
            StaysOpen = false;
        }

        public void SelectedDatesChanged(object sender, EventArgs args)
        {
            IsCalendarOpen = false;
        }

        /// <summary>
        /// Closes with a false result; nothing is saved.
        /// </summary>
        public void Close(object sender, MouseEventArgs args)
        {
            TryCloseAsync(false);
        }

        //Duration
        public int GetDuration(DateTime from, DateTime to)
        {
            var timeSpan = to - from;
            return (int)timeSpan.TotalMinutes;
        }

        /// <summary>
        /// Needs both text boxes captured first by OnTextBoxFromLoaded and OnTextBoxToLoaded. A
        /// zero or negative length, including equal times, marks both boxes red.
        /// </summary>
        public void SelectedTimeChanged(object sender, EventArgs args)
        {
            Duration = GetDuration(SelectedTime, SelectedTimeTo);
            if (Duration <= 0)
            {
                _textboxFrom.BorderBrush = Brushes.Red;
                _textboxTo.BorderBrush = Brushes.Red;
            }
            else
            {
                _textboxFrom.BorderBrush = Brushes.LightBlue;
                _textboxTo.BorderBrush = Brushes.LightBlue;
            }
        }

        TextBox _textboxFrom;

        /// <summary>
        /// Keeps the sender only if it is a TextBox; anything else stores null.
        /// </summary>
        public void OnTextBoxFromLoaded(object sender)
        {
            _textboxFrom = sender as TextBox;
        }

        TextBox _textboxTo;

        public void OnTextBoxToLoaded(object sender)
        {
            _textboxTo = sender as TextBox;
        }

        /// <summary>
        /// Closes both clock popups only once the clock shows minutes and a time has been set since
        /// the popup was toggled. Picking the hour alone keeps the popup open.
        /// </summary>
        public void ClockPicker_MouseLeftButtonDown(object sender, EventArgs args)
        {
            if ((sender as Clock).DisplayMode == ClockDisplayMode.Minutes && timeChanged)
            {
                IsClockOpen = false;
                IsClockToOpen = false;
                timeChanged = false;
            }
        }

        /// <summary>
        /// The end is rebuilt from the start and only the end is rounded. A 10:00 start with
        /// Duration 50 ends at 10:45, while Duration itself stays 50.
        /// </summary>
        public void DurationChanged(object sender, EventArgs args)
        {
            SelectedTimeTo = SelectedTime.AddMinutes(Duration);
        }

        /// <summary>
        /// Same recalculation as the AppointmentType setter, using the type currently selected.
        /// </summary>
        public void SelectedTreatmentChanged(object sender, EventArgs args)
        {
            Duration = AppointmentType.Duration;
            SelectedTimeTo = SelectedTime.AddMinutes(Duration);
        }

        /// <summary>
        /// Opens the person picker at position 10, 100. The current person is kept when the picker
        /// returns null.
        /// </summary>
        public async Task SelectPerson(object sender, EventArgs args)
        {
            try
            {
                var clientViewLocation = new Point(10, 100);

                var person = PersonViewHelper.SelectPerson(_endpointFactory, clientViewLocation.X, clientViewLocation.Y);

                if (person != null)
                {
                    await SetSelectedPerson(person);   
                }
            }
            catch (Exception e)
            {
                ExceptionHelper.ShowErrorView(e);
            }
        }

        /// <summary>
        /// With one number, that number is chosen directly. With several, the user picks in a popup
        /// placed under the phone box, and an empty list clears SelectedPhone. Unchecking SMS
        /// leaves the current phone as it was.
        /// </summary>
        public async Task SmsChecked()
        {
            if (phones == null || !IsSMSChecked)
            {
                return;
            }

            SelectedPhone = phones.Count == 1 ? phones.First()
                : phones.Count > 1 ? await SendAppointmentSMSHelper.GetSelectedPhoneFromUserAsync(phones, GetTextBoxPosition(), null)
                : null;
        }

        /// <summary>
        /// Returns null when no AddAppointmentView window or no PhoneNumberTextBox is found.
        /// Otherwise the point puts a 280-wide popup's right edge on the box's right edge, just
        /// below the box. A box at screen position 500, 200 sized 300 by 30 gives 520, 230.
        /// </summary>
        private Point? GetTextBoxPosition()
        {
            // Access the AddAppointmentView instance
            var appWindow = Application.Current.Windows.OfType<AddAppointmentView>().FirstOrDefault();

            // Use the found instance to access elements in the application
            var phoneNumberTextBox = appWindow?.FindName("PhoneNumberTextBox") as TextBox;

            if (phoneNumberTextBox == null)
            {
                return null;
            }

            // Get the TextBox's position within the window
            var relativePosition = phoneNumberTextBox.TransformToAncestor(appWindow).Transform(new Point(0, 0));

            // Convert to screen coordinates
            var screenPosition = appWindow.PointToScreen(relativePosition);

            // Calculate Y (Bottom of the TextBox) and X (Right edge of the TextBox)
            var bottomY = screenPosition.Y + phoneNumberTextBox.ActualHeight;
            var rightX = screenPosition.X + phoneNumberTextBox.ActualWidth;

            // Subtract the width of the popup to position it correctly
            double popupWidth = 280; // Adjust based on actual popup width

            return new Point(rightX - popupWidth, bottomY);
        }

        /// <summary>
        /// A null person changes nothing. Otherwise SMS permission and the phone list come from the
        /// person, the first phone is preselected (null if there is none), and both the SMS and
        /// card checks are cleared. The image task is not awaited, so the picture may arrive later.
        /// </summary>
        private async Task SetSelectedPerson(Person person)
        {
            if (person == null)
                return;

            Person = person;
            IsPersonSelected = true;
            LoadPatientImageAsync();

            IsSMSAllowed = Person.IsSMSAllowedAppointment;
            phones = Person.GetPhoneNumbers();
            SelectedPhone = phones.FirstOrDefault();
            IsSMSChecked = false;
            IsAppCardChecked = false;
        }

        /// <summary>
        /// Rounds to the nearest quarter hour, with 8 minutes rounding down: 10:08 becomes 10:00
        /// and 10:09 becomes 10:15. Seconds are kept. Rounding up can cross midnight, so 23:54
        /// becomes 00:00 of the next day.
        /// </summary>
        public DateTime RoundTimeTo15(DateTime time)
        {
            int remainder = time.Minute % 15;
            if (remainder == 0)
            {
                return time;
            }
            else if (remainder <= 8)
            {
                return time.AddMinutes(-remainder);
            }
            else
            {
                return time.AddMinutes(15 - remainder);
            }
        }

        /// <summary>
        /// Checks in a fixed order and reports only the first problem, as a warning. The order is
        /// person, practitioner, treatment type, then a start strictly before the end.
        /// </summary>
        public bool CheckData()
        {
            if (Person == null)
            {
                DisplayInfoHelper.ShowShortInfoMessage(Resources.pleaseSelectPerson, true, InfoType.Warning);
                return false;
            }

            if (SelectedPractitioner == null)
            {
                DisplayInfoHelper.ShowShortInfoMessage(Resources.pleaseSelectPractitioner, true, InfoType.Warning);
                return false;
            }

            if (AppointmentType == null)
            {
                DisplayInfoHelper.ShowShortInfoMessage(Resources.pleaseSelectTreatment, true, InfoType.Warning);
                return false;
            }

            if (SelectedTime >= SelectedTimeTo)
            {
                DisplayInfoHelper.ShowShortInfoMessage(Resources.selectedTimeIsWrong, true, InfoType.Warning);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Copies the dialog's state into Appointment. ModifyDate is refreshed on every call, and
        /// EntryDate is set only for new appointments. Exceptions are shown here and not rethrown,
        /// so Save goes on to the save step.
        /// </summary>
        public void FillAppointment()
        {
            try
            {
                Appointment.IdClinic = Clinic.IdClinic;

                if (Person != null)
                    Appointment.IdPerson = Person.IdPerson;
                if (SelectedPractitioner != null)
                    Appointment.IdEmployee = SelectedPractitioner.IdEmployee;
                // The room id is taken from SelectedRoom, but only when the dialog was opened with
                // a room.
                if (_room != null)
                    Appointment.IdRoom = SelectedRoom.IdRoom;

                Appointment.Date = SelectedDate;
                Appointment.TimeFrom = SelectedTime;
                Appointment.TimeTo = SelectedTimeTo;
                Appointment.ModifyDate = DateTime.Now;
                Appointment.Remark = Remark;
                Appointment.ClinicAppointmentType = AppointmentType;
                Appointment.Person = Person;

                if (AppointmentType != null)
                    Appointment.IdClinicAppointmentType = AppointmentType.IdClinicAppointmentType;

                if (_isNew)
                    Appointment.EntryDate = DateTime.Now;
            }
            catch (Exception e)
            {
                ExceptionHelper.ShowErrorView(e);
            }
        }

        /// <summary>
        /// Missing printer settings only raise a warning, and the print is still attempted. The
        /// success message follows only when printing did not throw.
        /// </summary>
        public async Task ShowAppointmentCard(object source)
        {
            try
            {
                if (ClientSettingsManager.ClientSettings.PrinterSettings == null ||
                    string.IsNullOrEmpty(ClientSettingsManager.ClientSettings.PrinterSettings.AppCardPrinter))
                    DisplayInfoHelper.ShowShortInfoMessage(Resources.appointmentCardPrinterSettings, true, InfoType.Warning);

                await AppCardPrintingManager.PrintAppointmentCard(Appointment, _endpointFactory, false);
                DisplayInfoHelper.ShowShortInfoMessage(Resources.appointmentCardPrinted, true, InfoType.Success);
            }
            catch (Exception e)
            {
                ExceptionHelper.ErrorHandling(e, "Card printing error");
            }
        }

        /// <summary>
        /// When CheckData fails, nothing is saved and the dialog stays open.
        /// </summary>
        public async Task Save(object sender, EventArgs args)
        {
            try
            {
                if (CheckData())
                {
                    FillAppointment();
                    SaveAndNotify(sender);

                    TryCloseAsync(true);
                }
            }
            catch (Exception e)
            {
                ExceptionHelper.ErrorHandling(e, "Error on saving Appointment");
            }
        }

        /// <summary>
        /// The SMS and card are sent only after the save succeeds, so they use the stored
        /// appointment, including the id a new insert was given.
        /// </summary>
        private async Task SaveAndNotify(object sender)
        {
            // Save
            if (!await SaveAppointmentAsync()) return;

            // Show notifications and messages
            if (IsSMSChecked)
            {
                // Uses the phone chosen in SmsChecked or preselected in SetSelectedPerson.
                SendAppointmentSMSHelper.SendAppointmentConfirmationSMS(Appointment, _endpointFactory, SelectedPhone);
            }

            if (IsAppCardChecked)
                ShowAppointmentCard(sender);
        }
        /// <summary>
        /// Returns false after reporting any error, which stops SaveAndNotify before the SMS and
        /// card steps.
        /// </summary>
        private async Task<bool> SaveAppointmentAsync()
        {
            try
            {
                if (_isNew)
                {
                    // A new appointment keeps only the day part of _selectedDate as its date.
                    var hour = _selectedDate.Date;
                    Appointment.Date = new DateTime(hour.Year, hour.Month, hour.Day);
                    Appointment.IsActive = true;

                    var res = await _endpointFactory.AppointmentEndpoint.Insert(Appointment);
                    Appointments.Add(res);
                }
                else
                {
                    // Must come before the update, so the live-update event this save causes is
                    // ignored.
                    _triggerSource = true;
                    await _endpointFactory.AppointmentEndpoint.Update(Appointment);
                }

                DisplayInfoHelper.ShowShortInfoMessage(Resources.appointmentSavedSuccessfully, true, InfoType.Success);
                return true;
            }
            catch (Exception e)
            {
                ExceptionHelper.ErrorHandling(e, "Error on saving Appointment");
                return false;
            }

        }
        /// <summary>
        /// True while a patient dialog opened from here may still deliver its ReloadPerson.
        /// SharedData_ReloadPerson clears it once it has used the reloaded person.
        /// </summary>
        private bool isAddingOrEditingPatient;
        public void AddNewPatient(object sender, EventArgs args)
        {
            var view = new AddNewPatientView();
            var ema = new AddNewPatientViewModel(_endpointFactory, null, SharedData.SelectedClinic.IdClinic);

            ViewModelBinder.Bind(ema, view, null);
            // Set while the modal dialog is open and kept only when it saved, so the ReloadPerson
            // of the save selects the newly added patient, even when it comes before the dialog
            // closes.
            isAddingOrEditingPatient = true;
            if (view.ShowDialog() != true)
                isAddingOrEditingPatient = false;

        }

        /// <summary>
        /// Fetches the latest copy of the person before opening the editor. If that fails, the
        /// error is shown and no dialog opens. The flag then works as in AddNewPatient.
        /// </summary>
        public async void EditPatient(object sender, EventArgs args)
        {
            if (Person != null)
            {
                try
                {
                    Person = await _endpointFactory.PersonEndpoint.GetPersonById(Person.IdPerson);
                }
                catch (Exception e)
                {
                    ExceptionHelper.ErrorHandling(e, "Error on loading Patient");
                    return;
                }
                var view = new AddNewPatientView();
                var patientViewModel = new AddNewPatientViewModel(_endpointFactory, Person, "");

                ViewModelBinder.Bind(patientViewModel, view, null);
                isAddingOrEditingPatient = true;
                if (view.ShowDialog() != true)
                    isAddingOrEditingPatient = false;
            }
        }

        /// <summary>
        /// Replaces Person with the object the server returns, which revalidates through the Person
        /// setter. On failure Person stays unchanged.
        /// </summary>
        public async Task SaveNumberForPatient()
        {
            try
            {
                Person = await _endpointFactory.PersonEndpoint.UpdatePerson(Person);
            }
            catch (Exception e)
            {
                ExceptionHelper.ErrorHandling(e, "Error on saving Number");
            }
        }

        /// <summary>
        /// The pattern finds any run of characters other than digits, dots and slashes. So "12.05"
        /// passes and "12a" does not.
        /// </summary>
        private bool IsTextAllowed(string text)
        {
            var prefix = new Regex("[^.0-9/]+");
            return !prefix.IsMatch(text);
        }

        /// <summary>
        /// Marking the event handled stops rejected characters from reaching the date box.
        /// </summary>
        public void DatePicker_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            e.Handled = !IsTextAllowed(e.Text);

        }

        public void OpenCalendar()
        {
            IsCalendarOpen = !IsCalendarOpen;
        }

        /// <summary>
        /// Writes the picked date into DateString, which then parses it, sets the border and
        /// updates _selectedDate.
        /// </summary>
        public async void SelectedDatesChanged()
        {
            IsCalendarOpen = false;
            DateString = CalendarDateOn.SelectedDate?.ToString("dd.MM.yyyy");
        }

        /// <summary>
        /// Must run before SelectedDatesChanged, which reads the stored calendar.
        /// </summary>
        public void CalendarLoaded(object sender, EventArgs args)
        {
            CalendarDateOn = sender as Calendar;
        }
        /// <summary>
        /// Today's date always parses, so the border turns light blue and _selectedDate becomes
        /// today.
        /// </summary>
        public void ResetCalendar()
        {
            DateString = DateTime.Today.ToString("dd.MM.yyyy");
            IsCalendarOpen = false;
        }

    }
}

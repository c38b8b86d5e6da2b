/*
 * Backs a Caliburn.Micro settings screen for one clinic. It loads reminder settings, recall
 * defaults, five booking-page colours, a logo and a public link, along with the practitioners
 * enabled for OA, their appointment types and their availability slots. The constructor starts
 * LoadItems and LoadAndRefreshPractitioners without awaiting them. Choosing a practitioner loads
 * that practitioner's appointment types; choosing a type then filters availabilities out of a
 * per-practitioner cache guarded by _isLoadAllCompleted. Edits happen in modal dialogs bound
 * through ViewModelBinder while IsDarkMode is raised, and each change is written through an
 * EndpointFactory endpoint and followed by a reload of the list it touched. Practitioner order
 * lives in OrderNoOA numbers, which the add, edit and delete methods shift to open or close a
 * place in the numbering.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using SELRELIA.CommonViews.Common;
using SELRELIA.CommonViews.Views;
using SELRELIA.Library.Api;
using SELRELIA.Library.Classes;
using SELRELIA.Library.Utils;
using SELRELIA.Translations;
using PelleZo;
using PelleZo.ApiRequest;
using PelleZo.ApiResponse;
using Caliburn.Micro;
using System.Windows.Interactivity;
using System.ComponentModel;
using System.Windows.Input;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Security.Cryptography;
using static System.Net.Mime.MediaTypeNames;
using Newtonsoft.Json;
using System.IO;
using System.Net.Http;
using Microsoft.CSharp.RuntimeBinder;
using Microsoft.IdentityModel.Tokens;
using Microsoft.Win32;

namespace SELRELIA.CommonViews.ViewModels
{
    /// <summary>
    /// Screen supplies NotifyOfPropertyChange, used by every setter here so bound controls refresh,
    /// and TryCloseAsync, used by the save and close paths.
    /// </summary>
    public class OASettingsViewModel : Screen
    {
        //services
        public EndpointFactory _endpointFactory;

        //current user
        private User _currentUser;

        #region General settings

        /// <summary>
        /// Rooms of SharedData.SelectedClinic, filled by LoadItems; null until that request
        /// finishes.
        /// </summary>
        private BindableCollection<Room> _rooms;
        public BindableCollection<Room> Rooms
        {
            get => _rooms;
            set
            {
                _rooms = value;
                NotifyOfPropertyChange(() => Rooms);
            }
        }

        /// <summary>
        /// LoadItems builds a new collection holding the items of SharedData.RepeatingTimes, so
        /// adding or removing entries here leaves the shared list as it is.
        /// </summary>
        private BindableCollection<RepeatingTime> _repeatingTimes;
        public BindableCollection<RepeatingTime> RepeatingTimes
        {
            get => _repeatingTimes;
            set
            {
                _repeatingTimes = value;
                NotifyOfPropertyChange(() => RepeatingTimes);
            }
        }
        #endregion

        #region AvailabilitiesData
        /// <summary>
        /// True once AllAvailabilityes holds the list for the current practitioner. Selecting a
        /// practitioner, or inserting, updating or deleting an availability, clears it so the next
        /// LoadAvailabilities fetches again before filtering. It is set only after a successful
        /// fetch.
        /// </summary>
        private bool _isLoadAllCompleted;

        /// <summary>
        /// Heading handed to OAAvailabilityViewModel; AddOAAvailability and EditOAWorkingTime set
        /// it to their resource text just before building the dialog.
        /// </summary>
        private string _title;
        public string Title
        {
            get => _title;
            set
            {
                _title = value;
                NotifyOfPropertyChange(() => Title);
            }
        }

        /// <summary>
        /// Every availability of SelectedPractitioner in this clinic across all appointment types;
        /// it serves as the cache that LoadAvailabilities filters into Availabilityes.
        /// </summary>
        private BindableCollection<Employee_OA_Availability> _allAvailabilityes;
        public BindableCollection<Employee_OA_Availability> AllAvailabilityes
        {
            get => _allAvailabilityes;
            set
            {
                _allAvailabilityes = value;
                NotifyOfPropertyChange(() => AllAvailabilityes);
            }
        }

        /// <summary>
        /// Subset of AllAvailabilityes whose IdClinicAppointmentType matches the selected
        /// appointment type; rebuilt on every LoadAvailabilities.
        /// </summary>
        private BindableCollection<Employee_OA_Availability> _availabilityes;
        public BindableCollection<Employee_OA_Availability> Availabilityes
        {
            get => _availabilityes;
            set
            {
                _availabilityes = value;
                NotifyOfPropertyChange(() => Availabilityes);
            }
        }

        /// <summary>
        /// The slot that EditOAWorkingTime and DeleteOAWorkingTime act on; LoadAvailabilities
        /// replaces it after each reload, with null when the filtered list is empty.
        /// </summary>
        private Employee_OA_Availability _selectedAvailability;
        public Employee_OA_Availability SelectedAvailability
        {
            get => _selectedAvailability;
            set
            {
                _selectedAvailability = value;
                NotifyOfPropertyChange(() => SelectedAvailability);
            }
        }
        #endregion

        #region RecallSettings

        /// <summary>
        /// All recall types of the clinic; LoadAOStandardMessages picks three of them by fixed Name
        /// into the confirmation, discard and insertion properties below.
        /// </summary>
        private BindableCollection<ClinicRecallType> _ClinicRecallTypes;
        public BindableCollection<ClinicRecallType> ClinicRecallTypes
        {
            get => _ClinicRecallTypes;
            set
            {
                _ClinicRecallTypes = value;
                NotifyOfPropertyChange(() => ClinicRecallTypes);
            }
        }

        /// <summary>
        /// The RecallCode whose IdRecallCode equals the int held in the RecallDefaultMessageType
        /// setting, or null when no code matches.
        /// </summary>
        private RecallCode _SelectRecallTypeControlCode;
        public RecallCode SelectRecallTypeControlCode
        {
            get => _SelectRecallTypeControlCode;
            set
            {
                _SelectRecallTypeControlCode = value;
                NotifyOfPropertyChange(() => SelectRecallTypeControlCode);
            }
        }


        private BindableCollection<RecallCode> _RecallCodes;
        public BindableCollection<RecallCode> RecallCodes
        {
            get => _RecallCodes;
            set
            {
                _RecallCodes = value;
                NotifyOfPropertyChange(() => RecallCodes);
            }
        }

        /// <summary>
        /// Setting objects looked up by name in SettingsManagment after LoadAOStandardMessages has
        /// loaded its cache for this clinic.
        /// </summary>
        private Setting _recallMinDays;
        public Setting RecallMinDays
        {
            get => _recallMinDays;
            set
            {
                _recallMinDays = value;
                NotifyOfPropertyChange(() => RecallMinDays);
            }
        }

        private Setting _recallDefaultMessageType;
        public Setting RecallDefaultMessageType
        {
            get => _recallDefaultMessageType;
            set
            {
                _recallDefaultMessageType = value;
                NotifyOfPropertyChange(() => RecallDefaultMessageType);
            }
        }

        /// <summary>
        /// Each of the three recall-type fields starts as an empty ClinicRecallType, so the TagSMS
        /// getters have an object to read before LoadAOStandardMessages assigns the looked-up
        /// types.
        /// </summary>
        private ClinicRecallType _ClinicRecallTypeConfirmationControl = new ClinicRecallType();
        public ClinicRecallType ClinicRecallTypeConfirmationControl
        {
            get => _ClinicRecallTypeConfirmationControl;
            set
            {
                _ClinicRecallTypeConfirmationControl = value;
                // Raising TagSMSConfirmation lets a Tag binding pick up the new type's
                // IdMessageSMS, since that getter reads this property.
                NotifyOfPropertyChange(() => TagSMSConfirmation);
            }
        }

        private ClinicRecallType _ClinicRecallTypeDiscardControl = new ClinicRecallType();
        public ClinicRecallType ClinicRecallTypeDiscardControl
        {
            get => _ClinicRecallTypeDiscardControl;
            set
            {
                _ClinicRecallTypeDiscardControl = value;
                NotifyOfPropertyChange(() => ClinicRecallTypeDiscardControl);
                // The derived Tag tuple depends on this object, so it is raised alongside the
                // property itself.
                NotifyOfPropertyChange(() => TagSMSDiscard);
            }
        }

        private ClinicRecallType _ClinicRecallTypeInsertionCleaning = new ClinicRecallType();
        public ClinicRecallType ClinicRecallTypeInsertionCleaning
        {
            get => _ClinicRecallTypeInsertionCleaning;
            set
            {
                _ClinicRecallTypeInsertionCleaning = value;
                NotifyOfPropertyChange(() => ClinicRecallTypeInsertionCleaning);
                // Keeps TagSMSInsertion in step with the newly assigned type.
                NotifyOfPropertyChange(() => TagSMSInsertion);
            }
        }

        /// <summary>
        /// Packs the recall type's message id with a header text for a control's Tag;
        /// MessageSettings reads Item1 and opens the editor only when it is non-empty.
        /// </summary>
        public Tuple<string, string> TagSMSConfirmation
        {
            get
            {
                // A null ClinicRecallTypeConfirmationControl makes this getter throw
                // NullReferenceException, which happens when no recall type has the expected name.
                string tag = ClinicRecallTypeConfirmationControl.IdMessageSMS; // send parameter
                string headerTitle = Resources.AOSMSTextConfirmationControl;
                return new Tuple<string, string>(tag, headerTitle);
            }
        }

        public Tuple<string, string> TagSMSDiscard
        {
            get
            {
                string tag = ClinicRecallTypeDiscardControl.IdMessageSMS; // send parameter
                string headerTitle = Resources.AOSMSTextDiscardControl;
                return new Tuple<string, string>(tag, headerTitle);
            }
        }

        public Tuple<string, string> TagSMSInsertion
        {
            get
            {
                string tag = ClinicRecallTypeInsertionCleaning.IdMessageSMS; // send parameter
                string headerTitle = Resources.AOSMSTextInsertionControl;
                return new Tuple<string, string>(tag, headerTitle);
            }
        }

        #endregion

        #region ColourChange

        private bool _staysCPOpenHeader;
        public bool StaysCPOpenHeader
        {
            get => _staysCPOpenHeader;
            set
            {
                _staysCPOpenHeader = value;
                NotifyOfPropertyChange(() => StaysCPOpenHeader);
            }
        }
        private bool _staysCPOpenSubtitle;
        public bool StaysCPOpenSubtitle
        {
            get => _staysCPOpenSubtitle;
            set
            {
                _staysCPOpenSubtitle = value;
                NotifyOfPropertyChange(() => StaysCPOpenSubtitle);
            }
        }
        private bool _staysCPOpenDays;
        public bool StaysCPOpenDays
        {
            get => _staysCPOpenDays;
            set
            {
                _staysCPOpenDays = value;
                NotifyOfPropertyChange(() => StaysCPOpenDays);
            }
        }
        private bool _staysCPOpenApp;
        public bool StaysCPOpenApp
        {
            get => _staysCPOpenApp;
            set
            {
                _staysCPOpenApp = value;
                NotifyOfPropertyChange(() => StaysCPOpenApp);
            }
        }
        private bool _staysCPOpenAppType;
        public bool StaysCPOpenAppType
        {
            get => _staysCPOpenAppType;
            set
            {
                _staysCPOpenAppType = value;
                NotifyOfPropertyChange(() => StaysCPOpenAppType);
            }
        }

        /// <summary>
        /// The colour strings are copied from ClinicOA by LoadClinicOAColors, set to white by
        /// LoadItems when the clinic has no ClinicOA, and written back by Save(object, EventArgs).
        /// </summary>
        private string _colourHeader;
        public string ColourHeader
        {
            get => _colourHeader;
            set
            {
                _colourHeader = value;
                NotifyOfPropertyChange(() => ColourHeader);
            }
        }

        private string _colourSubtitle;
        public string ColourSubtitle
        {
            get => _colourSubtitle;
            set
            {
                _colourSubtitle = value;
                NotifyOfPropertyChange(() => ColourSubtitle);
            }
        }

        private string _colourDays;
        public string ColourDays
        {
            get => _colourDays;
            set
            {
                _colourDays = value;
                NotifyOfPropertyChange(() => ColourDays);
            }
        }

        private string _colourAppointment;
        public string ColourAppointment
        {
            get => _colourAppointment;
            set
            {
                _colourAppointment = value;
                NotifyOfPropertyChange(() => ColourAppointment);
            }
        }

        private string _colourAppointmentType;
        public string ColourAppointmentType
        {
            get => _colourAppointmentType;
            set
            {
                _colourAppointmentType = value;
                NotifyOfPropertyChange(() => ColourAppointmentType);
            }
        }

        /// <summary>
        /// Open state of each colour picker; the matching OpenColourPicker handler toggles it and
        /// the SelectedColourChanged handler closes it.
        /// </summary>
        private bool _isColourPickerOpenHeader;
        public bool IsColourPickerOpenHeader
        {
            get => _isColourPickerOpenHeader;
            set
            {
                _isColourPickerOpenHeader = value;
                NotifyOfPropertyChange(() => IsColourPickerOpenHeader);
            }
        }

        private bool _isColourPickerOpenSubtitle;
        public bool IsColourPickerOpenSubtitle
        {
            get => _isColourPickerOpenSubtitle;
            set
            {
                _isColourPickerOpenSubtitle = value;
                NotifyOfPropertyChange(() => IsColourPickerOpenSubtitle);
            }
        }

        private bool _isColourPickerOpenDays;
        public bool IsColourPickerOpenDays
        {
            get => _isColourPickerOpenDays;
            set
            {
                _isColourPickerOpenDays = value;
                NotifyOfPropertyChange(() => IsColourPickerOpenDays);
            }
        }

        private bool _isColourPickerOpenApp;
        public bool IsColourPickerOpenApp
        {
            get => _isColourPickerOpenApp;
            set
            {
                _isColourPickerOpenApp = value;
                NotifyOfPropertyChange(() => IsColourPickerOpenApp);
            }
        }

        private bool _isColourPickerOpenAppType;
        public bool IsColourPickerOpenAppType
        {
            get => _isColourPickerOpenAppType;
            set
            {
                _isColourPickerOpenAppType = value;
                NotifyOfPropertyChange(() => IsColourPickerOpenAppType);
            }
        }
        #endregion

        #region Logo

        /// <summary>
        /// The clinic's booking-page record, or null when the server has none; in that case
        /// LoadItems uses default colours and CreateLink builds no link. Both the logo upload and
        /// the colour save modify and persist this object.
        /// </summary>
        private ClinicOA _clinicOA;
        public ClinicOA ClinicOA
        {
            get => _clinicOA;
            set
            {
                _clinicOA = value;
                NotifyOfPropertyChange(() => ClinicOA);
            }
        }

        private string _clinicImageSource;
        public string ClinicImageSource
        {
            get => _clinicImageSource;
            set
            {
                _clinicImageSource = value;
                NotifyOfPropertyChange(() => ClinicImageSource);
            }
        }

        /// <summary>
        /// Raw logo bytes downloaded by LoadClinicImage from ClinicOA.ImageUrl.
        /// </summary>
        private byte[] _clinicImageByteArray;
        public byte[] ClinicImageByteArray
        {
            get => _clinicImageByteArray;
            set
            {
                _clinicImageByteArray = value;
                NotifyOfPropertyChange(() => ClinicImageByteArray);
            }
        }

        /// <summary>
        /// LoadClinicImage always sets this and ClinicImageExistingVisibility to opposite values:
        /// the placeholder is visible when there is no image or the download failed.
        /// </summary>
        private System.Windows.Visibility _clinicImageNotExistingVisibility;
        public System.Windows.Visibility ClinicImageNotExistingVisibility
        {
            get => _clinicImageNotExistingVisibility;
            set
            {
                _clinicImageNotExistingVisibility = value;
                NotifyOfPropertyChange(() => ClinicImageNotExistingVisibility);
            }
        }

        private System.Windows.Visibility _clinicImageExistingVisibility;
        public System.Windows.Visibility ClinicImageExistingVisibility
        {
            get => _clinicImageExistingVisibility;
            set
            {
                _clinicImageExistingVisibility = value;
                NotifyOfPropertyChange(() => ClinicImageExistingVisibility);
            }
        }
        #endregion

        #region PractitionerSettings

        /// <summary>
        /// Sorted by OrderNoOA by LoadAndRefreshPractitioners. The reordering methods index into it
        /// assuming that position i holds the practitioner numbered i + 1.
        /// </summary>
        private BindableCollection<Employee_Clinic> _practitioners;
        public BindableCollection<Employee_Clinic> Practitioners
        {
            get => _practitioners;
            set
            {
                _practitioners = value;
                NotifyOfPropertyChange(() => Practitioners);
            }
        }

        private bool _isPractitionerSelected;
        public bool IsPractitionerSelected
        {
            get => _isPractitionerSelected;
            set
            {
                _isPractitionerSelected = value;
                NotifyOfPropertyChange(() => IsPractitionerSelected);
            }
        }


        private Employee_Clinic _selectedPractitioner;
        /// <summary>
        /// Assigning a practitioner starts the loads for that practitioner; assigning null only
        /// stores null and leaves IsPractitionerSelected and the loaded lists unchanged.
        /// </summary>
        public Employee_Clinic SelectedPractitioner
        {
            get => _selectedPractitioner;
            set
            {
                _selectedPractitioner = value;
                if (value != null)
                {
                    IsPractitionerSelected = true;
                    // Clearing the flag makes any LoadAvailabilities that runs before the new
                    // fetch completes load this practitioner's list, instead of filtering the
                    // previous practitioner's cache.
                    if (_isLoadAllCompleted)
                    {
                        _isLoadAllCompleted = false;
                    }
                    // Neither load is awaited, so the setter returns at once and the two requests
                    // run side by side. The type load ends by selecting a type, which calls
                    // LoadAvailabilities; with the flag cleared, that call fetches availabilities
                    // itself if the parallel fetch has not finished.
                    LoadPractitionerClinicAppointmentTypes();
                    LoadAllPractitionerAvailabilities();
                }
                NotifyOfPropertyChange(() => SelectedPractitioner);
            }
        }

        private Clinic _clinic;
        public Clinic Clinic
        {
            get => _clinic;
            set
            {
                _clinic = value;
                NotifyOfPropertyChange(() => Clinic);
            }
        }

        private BindableCollection<Practitioner_ClinicAppointmentType> _practitionerClinicAppointmentTypes;
        public BindableCollection<Practitioner_ClinicAppointmentType> PractitionerClinicAppointmentTypes
        {
            get => _practitionerClinicAppointmentTypes;
            set
            {
                _practitionerClinicAppointmentTypes = value;
                NotifyOfPropertyChange(() => PractitionerClinicAppointmentTypes);
            }
        }

        private bool _isAppTypeSelected;
        public bool IsAppTypeSelected
        {
            get => _isAppTypeSelected;
            set
            {
                _isAppTypeSelected = value;
                NotifyOfPropertyChange(() => IsAppTypeSelected);
            }
        }

        private Practitioner_ClinicAppointmentType _selectedPractitionerClinicAppointmentType;
        /// <summary>
        /// An empty list created with the view model; nothing in this class fills it.
        /// </summary>
        public BindableCollection<string> Printers { get; private set; } = new BindableCollection<string>();
        public Practitioner_ClinicAppointmentType SelectedPractitionerClinicAppointmentType
        {
            get => _selectedPractitionerClinicAppointmentType;
            set
            {
                // Assigning the same object again does nothing, which prevents a second
                // subscription and a second availability load.
                if (_selectedPractitionerClinicAppointmentType != value)
                {
                    if (_selectedPractitionerClinicAppointmentType != null) // Unsubscribe from the previously selected appointment type
                    {
                        // Dropping the handler means later NameOA edits on a type that is no
                        // longer selected are not sent to the server through this view model.
                        _selectedPractitionerClinicAppointmentType.PropertyChanged -= OnSelectedPractitionerClinicAppointmentTypePropertyChanged;
                    }

                    _selectedPractitionerClinicAppointmentType = value;
                    if (_selectedPractitionerClinicAppointmentType != null) // Subscribe to the newly selected appointment type
                    {
                        // While subscribed, each NameOA change is saved by
                        // OnSelectedPractitionerClinicAppointmentTypePropertyChanged.
                        _selectedPractitionerClinicAppointmentType.PropertyChanged += OnSelectedPractitionerClinicAppointmentTypePropertyChanged;
                    }

                    // Keeps IsAppTypeSelected equal to value != null; the extra comparisons only
                    // avoid raising a notification when the flag already has the right value.
                    if (value != null && IsAppTypeSelected == false)
                    {
                        IsAppTypeSelected = true;
                    }
                    else if (value == null && IsAppTypeSelected == true)
                    {
                        IsAppTypeSelected = false;
                    }

                    if (value != null)
                    {
                        // Not awaited; it filters the availabilities for the new type, using the
                        // cached list when _isLoadAllCompleted is set.
                        LoadAvailabilities();
                    }
                    NotifyOfPropertyChange(() => SelectedPractitionerClinicAppointmentType);
                }
            }
        }

        private string _isAllowed;
        public string IsAllowed
        {
            get => _isAllowed;
            set
            {
                _isAllowed = value;
                NotifyOfPropertyChange(() => IsAllowed);
            }
        }
        #endregion

        #region select_tab0

        private bool _selectedTab0;
        /// <summary>
        /// Selection flags for the main tabs; the constructor sets SelectedTab0 so the first tab
        /// starts selected.
        /// </summary>
        public bool SelectedTab0
        {
            get => _selectedTab0;
            set
            {
                _selectedTab0 = value;
                NotifyOfPropertyChange(() => SelectedTab0);
            }
        }

        private bool _selectedTab1;
        public bool SelectedTab1
        {
            get => _selectedTab1;
            set
            {
                _selectedTab1 = value;
                NotifyOfPropertyChange(() => SelectedTab1);
            }
        }

        private bool _selectedTab2;
        public bool SelectedTab2
        {
            get => _selectedTab2;
            set
            {
                _selectedTab2 = value;
                NotifyOfPropertyChange(() => SelectedTab2);
            }
        }
        private bool _selectedTab3;
        public bool SelectedTab3
        {
            get => _selectedTab3;
            set
            {
                _selectedTab3 = value;
                NotifyOfPropertyChange(() => SelectedTab3);
            }
        }

        private bool _selectedTab4;
        public bool SelectedTab4
        {
            get => _selectedTab4;
            set
            {
                _selectedTab4 = value;
                NotifyOfPropertyChange(() => SelectedTab4);
            }
        }

        private bool _selectedTab5;
        public bool SelectedTab5
        {
            get => _selectedTab5;
            set
            {
                _selectedTab5 = value;
                NotifyOfPropertyChange(() => SelectedTab5);
            }
        }

        private bool _selectedTab6;
        public bool SelectedTab6
        {
            get => _selectedTab6;
            set
            {
                _selectedTab6 = value;
                NotifyOfPropertyChange(() => SelectedTab6);
            }
        }
        #endregion

        #region select_subtab0

        private int _tabIndex;
        /// <summary>
        /// Index properties for the tab controls; this class only stores and announces them.
        /// </summary>
        public int TabIndex
        {
            get => _tabIndex;
            set
            {
                _tabIndex = value;
                NotifyOfPropertyChange(() => TabIndex);
            }
        }

        private int _tabIndex0;
        public int TabIndex0
        {
            get => _tabIndex0;
            set
            {
                _tabIndex0 = value;
                NotifyOfPropertyChange(() => TabIndex0);
            }
        }

        private int _tabIndex1;
        public int TabIndex1
        {
            get => _tabIndex1;
            set
            {
                _tabIndex1 = value;
                NotifyOfPropertyChange(() => TabIndex1);
            }
        }

        private bool _selectedTab11;
        public bool SelectedTab11
        {
            get => _selectedTab11;
            set
            {
                _selectedTab11 = value;
                NotifyOfPropertyChange(() => SelectedTab11);
            }
        }

        private bool _selectedTab12;
        public bool SelectedTab12
        {
            get => _selectedTab12;
            set
            {
                _selectedTab12 = value;
                NotifyOfPropertyChange(() => SelectedTab12);
            }
        }

        private BindableCollection<Clinic> _clinics;
        public BindableCollection<Clinic> Clinics
        {
            get => _clinics;
            set
            {
                _clinics = value;
                NotifyOfPropertyChange(() => Clinics);
            }
        }

        private bool _isDarkMode;
        /// <summary>
        /// Every method that opens a modal dialog sets this to true and back to false afterwards,
        /// most of them also in a finally block, so the view can react while a dialog is open.
        /// </summary>
        public bool IsDarkMode
        {
            get => _isDarkMode;
            set
            {
                _isDarkMode = value;
                NotifyOfPropertyChange(() => IsDarkMode);
            }
        }
        #endregion

        #region RemindersSettings
        /// <summary>
        /// Loaded for the clinic by LoadItems; SaveReminderSettings sends every entry back, whether
        /// or not it changed.
        /// </summary>
        private BindableCollection<ReminderSettings> _reminderSettings;
        public BindableCollection<ReminderSettings> ReminderSettings
        {
            get => _reminderSettings;
            set
            {
                _reminderSettings = value;
                NotifyOfPropertyChange(() => ReminderSettings);
            }
        }

        private ClinicMessageStandardText _ReminderSMS = new ClinicMessageStandardText();
        /// <summary>
        /// First SMS standard text of the AOConfirmation category, or null when the clinic has
        /// none; its setter also refreshes TagSMSReminder, which reads it.
        /// </summary>
        public ClinicMessageStandardText ReminderSMS
        {
            get => _ReminderSMS;
            set
            {
                _ReminderSMS = value;
                NotifyOfPropertyChange(() => ReminderSMS);
                NotifyOfPropertyChange(() => TagSMSReminder);
            }
        }

        private string _titleTextNo1;
        public string TitleTextNo1
        {
            get => _titleTextNo1;
            set
            {
                _titleTextNo1 = value;
                NotifyOfPropertyChange(() => TitleTextNo1);
            }
        }


        private string _textNo1;
        public string TextNo1
        {
            get => _textNo1;
            set
            {
                _textNo1 = value;
                NotifyOfPropertyChange(() => TextNo1);
            }
        }

        private string _finalTextNo1;
        public string FinalTextNo1
        {
            get => _finalTextNo1;
            set
            {
                _finalTextNo1 = value;
                NotifyOfPropertyChange(() => FinalTextNo1);
            }
        }

        private string _titleTextNo2;
        public string TitleTextNo2
        {
            get => _titleTextNo2;
            set
            {
                _titleTextNo2 = value;
                NotifyOfPropertyChange(() => TitleTextNo2);
            }
        }

        private string _textNo2;
        public string TextNo2
        {
            get => _textNo2;
            set
            {
                _textNo2 = value;
                NotifyOfPropertyChange(() => TextNo2);
            }
        }

        private string _finalTextNo2;
        public string FinalTextNo2
        {
            get => _finalTextNo2;
            set
            {
                _finalTextNo2 = value;
                NotifyOfPropertyChange(() => FinalTextNo2);
            }
        }

        private string _titleTextNo3;
        public string TitleTextNo3
        {
            get => _titleTextNo3;
            set
            {
                _titleTextNo3 = value;
                NotifyOfPropertyChange(() => TitleTextNo3);
            }
        }

        private string _textNo3;
        public string TextNo3
        {
            get => _textNo3;
            set
            {
                _textNo3 = value;
                NotifyOfPropertyChange(() => TextNo3);
            }
        }

        private string _finalTextNo3;
        public string FinalTextNo3
        {
            get => _finalTextNo3;
            set
            {
                _finalTextNo3 = value;
                NotifyOfPropertyChange(() => FinalTextNo3);
            }
        }

        private string _titleTextNo4;
        public string TitleTextNo4
        {
            get => _titleTextNo4;
            set
            {
                _titleTextNo4 = value;
                NotifyOfPropertyChange(() => TitleTextNo4);
            }
        }

        private string _textNo4;
        public string TextNo4
        {
            get => _textNo4;
            set
            {
                _textNo4 = value;
                NotifyOfPropertyChange(() => TextNo4);
            }
        }

        private string _finalTextNo4;
        public string FinalTextNo4
        {
            get => _finalTextNo4;
            set
            {
                _finalTextNo4 = value;
                NotifyOfPropertyChange(() => FinalTextNo4);
            }
        }

        #endregion

        #region select_tab2

        private bool _selectedTab21;
        public bool SelectedTab21
        {
            get => _selectedTab21;
            set
            {
                _selectedTab21 = value;
                NotifyOfPropertyChange(() => SelectedTab21);
            }
        }

        private bool _selectedTab22;
        public bool SelectedTab22
        {
            get => _selectedTab22;
            set
            {
                _selectedTab22 = value;
                NotifyOfPropertyChange(() => SelectedTab22);
            }
        }

        private bool _selectedTab23;
        public bool SelectedTab23
        {
            get => _selectedTab23;
            set
            {
                _selectedTab23 = value;
                NotifyOfPropertyChange(() => SelectedTab23);
            }
        }

        private bool _selectedTab24;
        public bool SelectedTab24
        {
            get => _selectedTab24;
            set
            {
                _selectedTab24 = value;
                NotifyOfPropertyChange(() => SelectedTab24);
            }
        }

        private bool _selectedTab25;
        public bool SelectedTab25
        {
            get => _selectedTab25;
            set
            {
                _selectedTab25 = value;
                NotifyOfPropertyChange(() => SelectedTab25);
            }
        }
        #endregion
        #region STANDARDMESSAGESECONFIRMATION

        /// <summary>
        /// Same Tag shape as the recall TagSMS properties, with Item1 holding the standard text's
        /// own id instead of a recall type's message id.
        /// </summary>
        public Tuple<string, string> TagSMSReminder
        {
            get
            {
                string tag = ReminderSMS.IdClinicMessageStandardText; // send parameter
                string headerTitle = Resources.reminderSMSText;
                return new Tuple<string, string>(tag, headerTitle);
            }
        }

        #endregion

        public event EventHandler CanExecuteChanged;

        /// <summary>
        /// Command bound to link controls; CanExecuteClick always allows it, so only the parameter
        /// decides whether anything opens.
        /// </summary>
        public ICommand MyClickCommand { get; }
        private string _linkBefore;
        public string LinkBefore
        {
            get => _linkBefore;
            set
            {
                _linkBefore = value;
                NotifyOfPropertyChange(() => LinkBefore);
            }
        }

        private string _linkAfter;
        public string LinkAfter
        {
            get => _linkAfter;
            set
            {
                _linkAfter = value;
                NotifyOfPropertyChange(() => LinkAfter);
            }
        }
        private string _link;
        /// <summary>
        /// The full booking link built by CreateLink from LinkBefore, ClinicOA.UrlName and
        /// LinkAfter; null when the clinic has no ClinicOA.
        /// </summary>
        public string Link
        {
            get => _link;
            set
            {
                _link = value;
                NotifyOfPropertyChange(() => Link);
            }
        }

        public OASettingsViewModel(User currentUser, EndpointFactory endpointFactory, Clinic clinic)
        {
            // The command is created before anything else so it exists when the view binds to
            // MyClickCommand.
            MyClickCommand = new RelayCommand(ExecuteClick, CanExecuteClick);

            SelectedTab0 = true;
            _endpointFactory = endpointFactory;
            _currentUser = currentUser;
            // Set through the field, so no change notification is raised during construction.
            _isDarkMode = false;
            // Clinic has to be set before the loads below, because both read Clinic.IdClinic.
            Clinic = clinic;
            IsColourPickerOpenHeader = false;
            IsColourPickerOpenSubtitle = false;
            IsColourPickerOpenDays = false;
            IsColourPickerOpenApp = false;
            IsColourPickerOpenAppType = false;

            // Both loads are started but not awaited. The constructor returns before any data
            // arrives, so lists such as Rooms and Practitioners stay null until their requests
            // finish, and errors are reported by the methods' own catch blocks.
            LoadItems();
            LoadAndRefreshPractitioners();
        }
        private void ExecuteClick(object parameter)
        {
            // A parameter that is not a string becomes null and is ignored, as is blank text.
            var link = parameter as string;

            if (link != null && !string.IsNullOrWhiteSpace(link))
            {
                try
                {
                    // UseShellExecute hands the text to the shell, so a web address opens in the
                    // default browser instead of being started as a program path.
                    Process.Start(new ProcessStartInfo
                    {
                        FileName = link,
                        UseShellExecute = true
                    });
                }
                catch (Exception ex)
                {
                    // A failure is only reported; the settings screen stays as it is.
                    ExceptionHelper.ErrorHandling(ex, "I can't open the link.");
                }

            }

        }
        private bool CanExecuteClick(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Loads every section except practitioners, in a fixed order. The first request that
        /// throws stops all later steps, and the error is reported once, so the sections after it
        /// stay unloaded.
        /// </summary>
        public async Task LoadItems()
        {
            try
            {
                // The clinic list always holds just the clinic passed to the constructor.
                Clinics = new BindableCollection<Clinic>();
                Clinics.Add(Clinic);
                // Fills the SettingsManagment cache for this clinic; LoadAOStandardMessages loads
                // it again before reading from it.
                await SettingsManagment.LoadSettings(_endpointFactory, Clinic.IdClinic);

                #region ReminderSettings
                var reminderSettingsResult = await _endpointFactory.ReminderEndpoint.GetReminderSettingssByClinic(Clinic.IdClinic);
                ReminderSettings = new BindableCollection<ReminderSettings>(reminderSettingsResult);

                var getClinicMessageStandardTextResult = await _endpointFactory.MessagesEndPoint.GetClinicMessageStandardTextByTypeAndCategory(Clinic.IdClinic, (int)Enums.MessageTypes.Sms, (int)Enums.MessageCategory.AOConfirmation);
                // FirstOrDefault leaves ReminderSMS null when the clinic has no SMS text in this
                // category.
                ReminderSMS = getClinicMessageStandardTextResult.FirstOrDefault();
                #endregion

                #region RecallSettings
                SettingsManagment.ClinicId = Clinic.IdClinic;

                // Rooms are requested for SharedData.SelectedClinic rather than for the Clinic
                // passed to the constructor.
                var roomsResult = await _endpointFactory.ClinicEndpoint.RoomsByClinic(SharedData.SelectedClinic.IdClinic);
                Rooms = new BindableCollection<Room>(roomsResult);
                #endregion

                #region ColourPickerSettings
                ClinicOA = await _endpointFactory.ClinicOAEndpoint.GetClinicOAById(Clinic.IdClinic);
                // Colours and logo can be read only when ClinicOA exists. Otherwise every colour
                // defaults to white, "#ffffff", and the logo visibilities are left untouched.
                if(ClinicOA != null)
                {
                    await LoadClinicOAColors();
                    await LoadClinicImage();
                }
                else
                {
                    ColourHeader = "#ffffff";
                    ColourSubtitle = "#ffffff";
                    ColourDays = "#ffffff";
                    ColourAppointment = "#ffffff";
                    ColourAppointmentType = "#ffffff";
                }
                #endregion

                RepeatingTimes = new BindableCollection<RepeatingTime>(SharedData.RepeatingTimes);


                // Runs after ClinicOA is loaded, because the link is built from ClinicOA.UrlName.
                await CreateLink();

                await LoadAOStandardMessages();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ErrorHandling(ex, "Load settings fault");
            }
        }
        /// <summary>
        /// Contains no await, so it runs to completion synchronously when called.
        /// </summary>
        public async Task CreateLink()
        {
            try
            {
                LinkBefore = "https://booking-portal.example/";
                LinkAfter = "/appointment";

                // The link is LinkBefore + UrlName + LinkAfter; for example, a UrlName of "demo"
                // places "demo" between the prefix and "/appointment".
                Link = ClinicOA != null ? LinkBefore + ClinicOA.UrlName + LinkAfter : null;

            }
            catch (Exception ex)
            {
                ExceptionHelper.ErrorHandling(ex, "Error on creating link.");
            }
        }
        public async Task LoadAOStandardMessages()
        {
            try
            {
                #region RecallSettings

                // Reloads the settings cache so the two lookups below read the server's values for
                // this clinic.
                await SettingsManagment.LoadSettings(_endpointFactory, Clinic.IdClinic);
                RecallDefaultMessageType = SettingsManagment.GetByName("RecallDefaultMessageType");
                // The setting's value is read as an int and used as the recall code id to
                // preselect in SelectRecallTypeControlCode.
                int defaultRecallCodeId = RecallDefaultMessageType.GetDynamic(typeof(int));
                RecallMinDays = SettingsManagment.GetByName("RecallMinDays");

                // Recall codes are requested translated into SharedData.IdLanguage.
                var recallTypesResult = await _endpointFactory.RecallEndpoint.GetRecallCodeTranslated(SharedData.IdLanguage);
                RecallCodes = new BindableCollection<RecallCode>(recallTypesResult);
                SelectRecallTypeControlCode = RecallCodes.FirstOrDefault(x => x.IdRecallCode == defaultRecallCodeId);

                var getClinicRecallTypesResult = await _endpointFactory.RecallEndpoint.GetClinicRecallTypesByClinic(Clinic.IdClinic);
                ClinicRecallTypes = new BindableCollection<ClinicRecallType>(getClinicRecallTypesResult);

                SettingsManagment.ClinicId = Clinic.IdClinic;
                #endregion

                #region RecallSMS-AO
                if (ClinicRecallTypes != null)
                {
                    // Each lookup matches Name exactly and case-sensitively, and yields null when
                    // no recall type carries that name. Each assignment raises the matching TagSMS
                    // notification.
                    ClinicRecallTypeConfirmationControl = ClinicRecallTypes.FirstOrDefault(x => x.Name == "SchulKontrolle");
                    ClinicRecallTypeDiscardControl = ClinicRecallTypes.FirstOrDefault(x => x.Name == "Zahnarzt");
                    ClinicRecallTypeInsertionCleaning = ClinicRecallTypes.FirstOrDefault(x => x.Name == "DH/PH");
                }
                #endregion
            }
            catch (Exception ex)
            {
                ExceptionHelper.ErrorHandling(ex, "Error on loading standard messages");
            }
        }
        /// <summary>
        /// Copies the five colour fields of ClinicOA into the bound strings: CalendarTop to header,
        /// Menu to subtitle, CalendarDays to days, BtnBookApp to appointment and BtnAppType to
        /// appointment type. ClinicOA must not be null; if it is, the error goes through the catch.
        /// </summary>
        public async Task LoadClinicOAColors()
        {
            try
            {
                ColourHeader = ClinicOA.CalendarTop;
                ColourSubtitle = ClinicOA.Menu;
                ColourDays = ClinicOA.CalendarDays;
                ColourAppointment = ClinicOA.BtnBookApp;
                ColourAppointmentType = ClinicOA.BtnAppType;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ErrorHandling(ex, "Error on loading appointment type");
            }
        }

        /// <summary>
        /// Reloads the practitioner list and then selects either the practitioner passed in,
        /// matched by IdEmployee, or the first entry.
        /// </summary>
        public async Task LoadAndRefreshPractitioners(Employee_Clinic pract = null)
        {
            try
            {
                var result = await _endpointFactory.PractitionerClinicEndpoint.GetContractForClinic(Clinic.IdClinic);
                
                // Keeps practitioners enabled for OA that are active now, or that start in the
                // future and either have no end date or end later than both now and their start.
                // For example, a start next month with an end next year is kept, while a start
                // next month with an end yesterday is dropped. The result is sorted by OrderNoOA,
                // which the reorder methods rely on.
                Practitioners = new BindableCollection<Employee_Clinic>(
                                                             result.Where(p => p.IsOAActive)
                                                            .Where(p => p.IsActive || (p.ActiveFrom.HasValue && p.ActiveFrom.Value > DateTime.Now && (!p.NotActiveFrom.HasValue || (p.NotActiveFrom > DateTime.Now && p.NotActiveFrom.Value >= p.ActiveFrom.Value))))
                                                            .OrderBy(p => p.OrderNoOA));

                if (pract != null)
                {
                    // If the passed practitioner was filtered out, FirstOrDefault yields null, so
                    // the setter stores null without loading anything.
                    SelectedPractitioner = Practitioners.FirstOrDefault(practitioner => practitioner.IdEmployee == pract.IdEmployee);
                }
                else if(Practitioners != null && Practitioners.Count > 0)
                {
                    // Assigning the selection triggers the appointment type and availability loads
                    // in the setter; an empty list selects nothing.
                    SelectedPractitioner = Practitioners.First();
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ErrorHandling(ex, "Load settings fault");
            }
        }

        public async Task LoadAllPractitionerAvailabilities()
        {
            try
            {
                // Requires SelectedPractitioner to be set; with null the exception is reported by
                // the catch below.
                var result = await _endpointFactory.EmployeeOAAvailabilityEndpoint.GetAvailabilitiesByEmployee(SelectedPractitioner.IdEmployee, Clinic.IdClinic);

                // A null response becomes an empty collection, so the filtering in
                // LoadAvailabilities always has a list to work on.
                AllAvailabilityes = new BindableCollection<Employee_OA_Availability>(result ?? new List<Employee_OA_Availability>());

                // Set only after success, so a failed fetch is tried again on the next
                // LoadAvailabilities.
                _isLoadAllCompleted = true;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ErrorHandling(ex, "LoadAll settings fault");
            }
        }

        public async Task LoadAvailabilities(Employee_OA_Availability avilblt = null)
        {
            try
            {
                // Fetches the practitioner's full availability list only when the cache is missing
                // or was invalidated.
                if(!_isLoadAllCompleted)
                {
                    await LoadAllPractitionerAvailabilities();
                }

                // Filters the cache by the selected type's IdClinicAppointmentType. For example,
                // with cached slots of types 7, 7 and 9 and type 7 selected, two slots remain.
                // Without a cache or a selected type, the list is empty.
                var availabilitiesForAppType = AllAvailabilityes != null && SelectedPractitionerClinicAppointmentType != null ? AllAvailabilityes.Where(a => a.IdClinicAppointmentType == SelectedPractitionerClinicAppointmentType.IdClinicAppointmentType).ToList() : new List<Employee_OA_Availability>();

                Availabilityes = new BindableCollection<Employee_OA_Availability>(availabilitiesForAppType);

                // A caller can pass a slot to reselect it by IdAvailability. Otherwise the first
                // slot is chosen, and an empty list selects null.
                if (avilblt != null)
                {
                    SelectedAvailability = Availabilityes.FirstOrDefault(av => av.IdAvailability == avilblt.IdAvailability);
                }
                else
                {
                    SelectedAvailability = Availabilityes.FirstOrDefault();
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ErrorHandling(ex, "Load settings fault");
            }
        }

        /// <summary>
        /// Converts text by type name. "int" uses Convert.ToInt32, which throws FormatException for
        /// non-numeric text and OverflowException beyond the Int32 range. "bool" accepts "True" or
        /// "False" in any case. Any other name returns the text itself. A null string gives 0 or
        /// false in the first two branches but throws NullReferenceException in the last.
        /// </summary>
        public object GetColumnValue(string columnName, string type)
        {
            if (type == "int")
            {
                return Convert.ToInt32(columnName);
            }
            else if (type == "bool")
            {
                return Convert.ToBoolean(columnName);
            }
            else
            {
                return columnName.ToString();
            }
        }

        /// <summary>
        /// This parameterless overload saves only the reminder settings; the colours are saved by
        /// the Save(object, EventArgs) overload.
        /// </summary>
        public async Task Save()
        {
            await SaveReminderSettings();
        }
        public async Task SaveReminderSettings()
        {
            try
            {
                // Entries are sent one at a time. If one fails, the earlier ones are already
                // stored, the error is reported and the screen stays open.
                foreach (var reminder in ReminderSettings)
                {
                    await _endpointFactory.ReminderEndpoint.UpdateReminderSettings(reminder);
                }

                DisplayInfoHelper.ShowShortInfoMessage(Resources.reminderSettingsSaved, true, InfoType.Success);

                // The close request is not awaited; it follows the success message.
                TryCloseAsync(false);
            }
            catch (Exception exceptionMessage)
            {
                ExceptionHelper.ErrorHandling(exceptionMessage, "Saving Reminders settings failed");
            }
        }

        public async Task DiscardModificatons()
        {
            try
            {
                // Uses the shared selected clinic rather than Clinic; Close calls this before
                // closing the screen.
                await SettingsManagment.LoadSettings(_endpointFactory, SharedData.SelectedClinic.IdClinic);
                SettingsManagment.ClinicId = SharedData.SelectedClinic.IdClinic;
            }
            catch (Exception exceptionMessage)
            {
                ExceptionHelper.ErrorHandling(exceptionMessage, "Saving settings failed");
            }
        }
        public async Task MessageSettingsConfirmation(object source)
        {
            // Fetches the AOConfirmation SMS text again from the server rather than reusing
            // ReminderSMS, so the editor receives the server's current copy.
            var getClinicMessageStandardTextResult = await _endpointFactory.MessagesEndPoint.GetClinicMessageStandardTextByTypeAndCategory(Clinic.IdClinic, (int)Enums.MessageTypes.Sms, (int)Enums.MessageCategory.AOConfirmation);
            var message = getClinicMessageStandardTextResult.FirstOrDefault();
            await MessageSettings(source, message);
        }
        public async Task MessageSettings(object source, ClinicMessageStandardText msg)
        {
            // source must be a Control, otherwise the cast throws InvalidCastException. Its Tag
            // must be a Tuple<string, string> such as TagSMSReminder; any other Tag makes the call
            // do nothing.
            if (((Control)source).Tag is Tuple<string, string> tag)
            {
                string idMessageSMS = tag.Item1;
                string header = tag.Item2;

                // An empty Item1, such as from a recall type without IdMessageSMS, skips the
                // dialog. The dialog always edits msg, so the tag only decides whether it opens.
                if (!string.IsNullOrEmpty(idMessageSMS))
                {
                    IsDarkMode = true;
                    var addNewStandardMessageView = new AddNewStandardMessageView();
                    var addNewStandardMessageViewModel = new AddNewStandardMessageViewModel(_endpointFactory, msg, msg.IdMessageType, true, msg.Title);
                    ViewModelBinder.Bind(addNewStandardMessageViewModel, addNewStandardMessageView, null);
                    // ShowDialog blocks until the editor closes, so IsDarkMode is true only for
                    // that time. No catch surrounds this, so errors reach the caller.
                    addNewStandardMessageView.ShowDialog();
                    IsDarkMode = false;
                }
            }
        }
        /// <summary>
        /// The settings reload is awaited, then the screen asks to close without awaiting the
        /// result.
        /// </summary>
        public async Task Close()
        {
            await DiscardModificatons();
            TryCloseAsync(false);
        }

        /// <summary>
        /// Enables a practitioner for OA and appends them at the end of the order; with three
        /// listed, OrderNoOA becomes 4. The list is then reloaded and its first entry selected.
        /// </summary>
        public async Task UpdateOAForSelectedPratitioner(Employee_Clinic practitioner)
        {
            try
            {
                practitioner.IsOAActive = true;
                practitioner.OrderNoOA = Practitioners.Count + 1;
                await _endpointFactory.PractitionerClinicEndpoint.UpdatePractitionerClinic(practitioner);

                await LoadAndRefreshPractitioners();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ShowErrorView(ex);
            }
        }

        /// <summary>
        /// Moves a practitioner from its old number orderNo to the OrderNoOA set in the edit
        /// dialog, shifting everyone in between by one. With list index i holding number i + 1, no
        /// two practitioners share a number afterwards.
        /// </summary>
        public async Task UpdateSelectedPratitioner(Employee_Clinic practitioner, int orderNo)
        {
            try
            {
                // Moving down, for example from 2 to 4: indexes 2 and 3 hold numbers 3 and 4,
                // which become 2 and 3.
                if (orderNo < practitioner.OrderNoOA)
                {
                    for (int i = orderNo; i <= practitioner.OrderNoOA - 1; i++)
                    {
                        Practitioners[i].OrderNoOA = Practitioners[i].OrderNoOA - 1;
                        await _endpointFactory.PractitionerClinicEndpoint.UpdatePractitionerClinic(Practitioners[i]);
                    }
                }
                else if (orderNo > practitioner.OrderNoOA)
                {
                    // Moving up, for example from 4 to 2: indexes 1 and 2 hold numbers 2 and 3,
                    // which become 3 and 4.
                    for (int i = practitioner.OrderNoOA - 1; i <= orderNo - 2; i++)
                    {
                        Practitioners[i].OrderNoOA = Practitioners[i].OrderNoOA + 1;
                        await _endpointFactory.PractitionerClinicEndpoint.UpdatePractitionerClinic(Practitioners[i]);
                    }
                }
                // The edited practitioner is saved last, whether or not its number changed, and
                // the reload reselects it.
                await _endpointFactory.PractitionerClinicEndpoint.UpdatePractitionerClinic(practitioner);

                await LoadAndRefreshPractitioners(practitioner);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ShowErrorView(ex);
            }
        }

        /// <summary>
        /// Marks the type as available for OA, saves it and reloads the types, which then selects
        /// the first one.
        /// </summary>
        public async Task UpdateAppTypeForSelectedPratitioner(Practitioner_ClinicAppointmentType appType)
        {
            try
            {
                appType.IsAvailableOA = true;
                await _endpointFactory.PractitionerClinicAppTypeEndPoint.UpdatePractitionerClinicAppType(appType);

                await LoadPractitionerClinicAppointmentTypes();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ShowErrorView(ex);
            }
        }

        public async Task AddOAPractitioner()
        {
            try
            {
                IsDarkMode = true;
                var oaSelectPractitionerViewModel = new OASelectPractitionerViewModel(_endpointFactory, Clinic);
                var oaSelectPractitionerView = new OASelectPractitionerView();
                ViewModelBinder.Bind(oaSelectPractitionerViewModel, oaSelectPractitionerView, null);
                // Only an OK result adds the chosen practitioner. The update is not awaited, so it
                // finishes after IsDarkMode is reset and reports its own errors through
                // ShowErrorView.
                if (oaSelectPractitionerView.ShowDialog() == true)
                {
                    UpdateOAForSelectedPratitioner(oaSelectPractitionerViewModel.SelectedPractitioner);
                }

                IsDarkMode = false;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ErrorHandling(ex, "Error open Add practitioners!");
            }
            finally
            {
                IsDarkMode = false;
            }
        }

        public void EditOAPractitioner()
        {
            try
            {
                if (SelectedPractitioner != null)
                {
                    IsDarkMode = true;
                    // The old order number and image address are read before the dialog, so they
                    // can be compared with the edited practitioner afterwards.
                    int selectedorderNO = SelectedPractitioner.OrderNoOA;
                    string selectedImageUrl = SelectedPractitioner.ImageUrl;

                    var oaEditPractitionerViewModel = new OAEditPractitionerViewModel(_endpointFactory, Clinic, SelectedPractitioner, Practitioners.Count);
                    var oaEditPractitionerView = new OAEditPractitionerView();
                    ViewModelBinder.Bind(oaEditPractitionerViewModel, oaEditPractitionerView, null);

                    if (oaEditPractitionerView.ShowDialog() == true)
                    {
                        // UpdateSelectedPratitioner receives the old number and reads the new one
                        // from the edited practitioner; the call is not awaited.
                        UpdateSelectedPratitioner(oaEditPractitionerViewModel.SelectedPractitioner, selectedorderNO);
                    }
                    else if (selectedImageUrl != oaEditPractitionerViewModel.SelectedPractitioner.ImageUrl)
                    {
                        // After a cancel, a changed ImageUrl still triggers a reload that keeps
                        // this practitioner selected.
                        LoadAndRefreshPractitioners(oaEditPractitionerViewModel.SelectedPractitioner);
                    }

                    IsDarkMode = false;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ErrorHandling(ex, "Error open Edit practitioners!");
            }
            finally
            {
                IsDarkMode = false;
            }
        }

        /// <summary>
        /// Removes a practitioner from OA after confirmation and closes the gap in the order. With
        /// five listed and number 2 removed, indexes 2 to 4, holding numbers 3 to 5, drop to 2 to
        /// 4. The record is only flagged IsOAActive false, which the reload filters out. Errors are
        /// not caught here.
        /// </summary>
        public async Task DeleteOAPractitioner()
        {
            if (SelectedPractitioner != null && OAHelper.AODeletePractitionerUserConfirmation() == true)
            {
                for (int i = SelectedPractitioner.OrderNoOA; i < Practitioners.Count; i++)
                {
                    Practitioners[i].OrderNoOA = Practitioners[i].OrderNoOA - 1;
                    await _endpointFactory.PractitionerClinicEndpoint.UpdatePractitionerClinic(Practitioners[i]);
                }
                SelectedPractitioner.IsOAActive = false;
                await _endpointFactory.PractitionerClinicEndpoint.UpdatePractitionerClinic(SelectedPractitioner);

                await LoadAndRefreshPractitioners();
            }
        }

        public async Task AddOAAppointmentTypes()
        {
            try
            {
                IsDarkMode = true;

                // Requires SelectedPractitioner, which is passed to the selection dialog.
                var oaSelectAppointmentTypeViewModel = new OASelectAppointmentTypeViewModel(_endpointFactory, SelectedPractitioner);
                var oaSelectAppointmentTypeView = new OASelectAppointmentTypeView();
                ViewModelBinder.Bind(oaSelectAppointmentTypeViewModel, oaSelectAppointmentTypeView, null);
                if (oaSelectAppointmentTypeView.ShowDialog() == true)
                {
                    // An empty OA name falls back to the clinic appointment type's own Name before
                    // the type is saved.
                    if (oaSelectAppointmentTypeViewModel.SelectedPractitionerClinicAppointmentType.NameOA.IsNullOrEmpty())
                    {
                        oaSelectAppointmentTypeViewModel.SelectedPractitionerClinicAppointmentType.NameOA = oaSelectAppointmentTypeViewModel.SelectedPractitionerClinicAppointmentType.ClinicAppointmentType.Name;
                    }

                    // Not awaited; the save and reload finish after IsDarkMode is reset.
                    UpdateAppTypeForSelectedPratitioner(oaSelectAppointmentTypeViewModel.SelectedPractitionerClinicAppointmentType);
                }

                IsDarkMode = false;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ErrorHandling(ex, "Error open Add AppType!");
            }
            finally
            {
                IsDarkMode = false;
            }
        }

        /// <summary>
        /// Removal only sets a flag: IsAvailableOA false is saved and the reload filters the type
        /// out. Errors are not caught here.
        /// </summary>
        public async Task DeleteOAAppointmentTypes()
        {
            if (SelectedPractitionerClinicAppointmentType != null && OAHelper.AODeleteAppTypeUserConfirmation() == true)
            {
                SelectedPractitionerClinicAppointmentType.IsAvailableOA = false;
                await _endpointFactory.PractitionerClinicAppTypeEndPoint.UpdatePractitionerClinicAppType(SelectedPractitionerClinicAppointmentType);

                await LoadPractitionerClinicAppointmentTypes();
            }
        }

        /// <summary>
        /// Uses the practitioner's own IdClinic and lists only types with IsAvailableOA. Selecting
        /// the first type starts its availability load through the setter.
        /// </summary>
        public async Task LoadPractitionerClinicAppointmentTypes()
        {
            if (SelectedPractitioner != null)
            {
                var result = await _endpointFactory.PractitionerClinicAppTypeEndPoint.GetAllForPractitionerPerClinic(SelectedPractitioner.IdEmployee, SelectedPractitioner.IdClinic);
                PractitionerClinicAppointmentTypes = new BindableCollection<Practitioner_ClinicAppointmentType>(
                    result.Where(p => p.IsAvailableOA));

                if (PractitionerClinicAppointmentTypes != null && PractitionerClinicAppointmentTypes.Count > 0)
                {
                    SelectedPractitionerClinicAppointmentType = PractitionerClinicAppointmentTypes.First();
                }
            }
        }

        public async Task AddOAAvailability()
        {
            try
            {
                IsDarkMode = true;
                // Title is set first because it is passed into the dialog's constructor.
                Title = Resources.addAvailability;

                var oaAvailabilityViewModel = new OAAvailabilityViewModel(_endpointFactory, Clinic, SelectedPractitioner, SelectedPractitionerClinicAppointmentType, Title);
                var oaAvailabilityView = new OAAvailabilityView();
                ViewModelBinder.Bind(oaAvailabilityViewModel, oaAvailabilityView, null);
                if (oaAvailabilityView.ShowDialog() == true)
                {
                    // A slot is inserted only when the dialog produced one. Clearing the flag
                    // makes the following unawaited LoadAvailabilities fetch the list again,
                    // including the new slot.
                    if (oaAvailabilityViewModel.Availability != null)
                    {
                        await _endpointFactory.EmployeeOAAvailabilityEndpoint.InsertAvailability(oaAvailabilityViewModel.Availability);
                        _isLoadAllCompleted = false;
                        LoadAvailabilities();
                    }
                }

                IsDarkMode = false;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ErrorHandling(ex, "Error open Add Availability!");
            }
            finally
            {
                IsDarkMode = false;
            }
        }

        public async Task EditOAWorkingTime()
        {
            try
            {
                if (SelectedAvailability != null)
                {
                    IsDarkMode = true;
                    Title = Resources.editAvailability;

                    // Unlike the add case, the current slot is passed to the dialog, and on OK the
                    // dialog's Availability is sent as an update.
                    var oaAvailabilityViewModel = new OAAvailabilityViewModel(_endpointFactory, Clinic, SelectedPractitioner, SelectedPractitionerClinicAppointmentType, Title, SelectedAvailability);
                    var oaAvailabilityView = new OAAvailabilityView();
                    ViewModelBinder.Bind(oaAvailabilityViewModel, oaAvailabilityView, null);
                    if (oaAvailabilityView.ShowDialog() == true)
                    {
                        await _endpointFactory.EmployeeOAAvailabilityEndpoint.UpdateAvailability(oaAvailabilityViewModel.Availability);
                        _isLoadAllCompleted = false;
                        LoadAvailabilities();
                    }

                    IsDarkMode = false;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ErrorHandling(ex, "Error open Edit Availability!");
            }
            finally
            {
                IsDarkMode = false;
            }
        }

        public async Task DeleteOAWorkingTime()
        {
            // Deletes by IdAvailability after confirmation and then fetches again; the selection
            // moves to the first remaining slot. Errors are not caught here.
            if (SelectedAvailability != null && OAHelper.AODeleteAvailabilityUserConfirmation() == true)
            {
                await _endpointFactory.EmployeeOAAvailabilityEndpoint.DeleteAvailability(SelectedAvailability.IdAvailability);
                _isLoadAllCompleted = false;
                LoadAvailabilities();
            }
        }

        private void OnSelectedPractitionerClinicAppointmentTypePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only NameOA edits are saved, with one request per change notification, neither
            // awaited nor caught.
            if (e.PropertyName == nameof(Practitioner_ClinicAppointmentType.NameOA))
            {
                _endpointFactory.PractitionerClinicAppTypeEndPoint.UpdatePractitionerClinicAppType(SelectedPractitionerClinicAppointmentType);
            }
        }

        public async Task SelectAndUploadClinicImage()
        {
            try
            {
                IsDarkMode = true;

                // The filter lets the user pick .jpg and .png files.
                var openFileDialog = new System.Windows.Forms.OpenFileDialog
                {
                    Filter = "Image files (*.jpg, *.png) | *.jpg; *.png"
                };
                var result = openFileDialog.ShowDialog();
                if (result == System.Windows.Forms.DialogResult.OK)
                {
                    var imagePath = openFileDialog.FileName;
                    // The extension is kept without its dot, for example "png" for logo.png.
                    string fileExtension = System.IO.Path.GetExtension(imagePath).TrimStart('.');
                    // The upload name is the ClinicOA name with spaces removed; for example, "My
                    // Clinic" gives "MyClinic".
                    string fileName = ClinicOA.Name.Replace(" ", "") ?? "";
                    byte[] imageBytes = File.ReadAllBytes(imagePath);

                    // An existing logo is deleted on the server before the new one is uploaded,
                    // identified by the file name and relative path taken from ImageUrl.
                    if (!string.IsNullOrEmpty(ClinicOA.ImageUrl))
                    {
                        Document doc = new Document() { FileName = System.IO.Path.GetFileName(ClinicOA.ImageUrl), Extension = fileExtension, IdClinic = ClinicOA.IdClinic, RelativePath = ClinicOA.ImageUrl };
                        await _endpointFactory.DocumentEndpoint.DeleteDocument(doc);
                    }

                    var uploadResult = await _endpointFactory.DocumentEndpoint.UploadOAFileAsync(imageBytes, fileName, fileExtension);

                    // A non-empty result is the new image address. It is stored on ClinicOA and
                    // saved, and the image is then downloaded again for display.
                    if (!string.IsNullOrEmpty(uploadResult))
                    {
                        ClinicOA.ImageUrl = uploadResult;
                        await _endpointFactory.ClinicOAEndpoint.UpdateClinicOA(ClinicOA);

                        await LoadClinicImage();
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ErrorHandling(ex, "Error uploading clinic image");
            }
            finally
            {
                IsDarkMode = false;
            }
        }

        public async Task LoadClinicImage()
        {
            try
            {
                // Without an address, the placeholder is shown and no request is made.
                if (string.IsNullOrEmpty(ClinicOA.ImageUrl))
                {
                    ClinicImageExistingVisibility = System.Windows.Visibility.Hidden;
                    ClinicImageNotExistingVisibility = System.Windows.Visibility.Visible;
                    return;
                }

                // A new HttpClient downloads the bytes for each call and is disposed when the
                // block ends.
                using (HttpClient client = new HttpClient())
                {
                    ClinicImageByteArray = await client.GetByteArrayAsync(ClinicOA.ImageUrl);
                    ClinicImageExistingVisibility = System.Windows.Visibility.Visible;
                    ClinicImageNotExistingVisibility = System.Windows.Visibility.Hidden;
                    return;
                }
            }
            catch (Exception ex)
            {
                // Any download failure is reported and the placeholder is shown instead of the
                // image.
                ExceptionHelper.ErrorHandling(ex, "Error loading clinic image");
                ClinicImageExistingVisibility = System.Windows.Visibility.Hidden;
                ClinicImageNotExistingVisibility = System.Windows.Visibility.Visible;
            }
        }

        public void PreviewTextInputInt(object sender, TextCompositionEventArgs e)
        {
            // Setting Handled to true stops the typed text from reaching the box, so the result of
            // TextBoxFormatting.IsTextAllowedInt decides which input is blocked.
            e.Handled = TextBoxFormatting.IsTextAllowedInt(e.Text);
        }
        public void OpenColourPickerHeader(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Clicking the header swatch opens the picker, and clicking again closes it; the
            // subtitle, days, appointment and appointment-type handlers below work the same way.
            IsColourPickerOpenHeader = !IsColourPickerOpenHeader;
        }

        public async Task SelectedColourChangedHeader(object sender, System.Windows.Controls.SelectionChangedEventArgs args)
        {
            try
            {
                // The handler does not read the selection; it only closes the picker. The colour
                // is stored only when Save(object, EventArgs) runs.
                IsColourPickerOpenHeader = false;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ShowErrorView(ex);
            }
        }

        public void OpenColourPickerSubtitle(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            IsColourPickerOpenSubtitle = !IsColourPickerOpenSubtitle;
        }

        public async Task SelectedColourChangedSubtitle(object sender, System.Windows.Controls.SelectionChangedEventArgs args)
        {
            try
            {
                IsColourPickerOpenSubtitle = false;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ShowErrorView(ex);
            }
        }

        public void OpenColourPickerDays(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Toggles the days picker, like the header handler above.
            IsColourPickerOpenDays = !IsColourPickerOpenDays;
        }

        public async Task SelectedColourChangedDays(object sender, System.Windows.Controls.SelectionChangedEventArgs args)
        {
            try
            {
                IsColourPickerOpenDays = false;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ShowErrorView(ex);
            }
        }
        public void OpenColourPickerApp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            IsColourPickerOpenApp = !IsColourPickerOpenApp;
        }

        public async Task SelectedColourChangedApp(object sender, System.Windows.Controls.SelectionChangedEventArgs args)
        {
            try
            {
                // Closes the appointment picker after a colour is chosen; saving happens
                // separately.
                IsColourPickerOpenApp = false;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ShowErrorView(ex);
            }
        }

        public void OpenColourPickerAppType(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            IsColourPickerOpenAppType = !IsColourPickerOpenAppType;
        }

        public async Task SelectedColourChangedAppType(object sender, System.Windows.Controls.SelectionChangedEventArgs args)
        {
            try
            {
                IsColourPickerOpenAppType = false;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ShowErrorView(ex);
            }
        }

        /// <summary>
        /// Writes the five colours back into ClinicOA in the same pairing LoadClinicOAColors reads
        /// them, for example ColourHeader into CalendarTop, then saves the record. Without a
        /// ClinicOA, the resulting error is shown through ShowErrorView.
        /// </summary>
        public async Task Save(object sender, EventArgs args)
        {
            try
            {
                ClinicOA.CalendarTop = ColourHeader;
                ClinicOA.Menu = ColourSubtitle;
                ClinicOA.CalendarDays = ColourDays;
                ClinicOA.BtnBookApp = ColourAppointment;
                ClinicOA.BtnAppType = ColourAppointmentType;

                await _endpointFactory.ClinicOAEndpoint.UpdateClinicOA(ClinicOA);
                DisplayInfoHelper.ShowShortInfoMessage(Resources.clinicSavedSuccessfully, true, InfoType.Success);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ShowErrorView(ex);
            }
        }
    }
}

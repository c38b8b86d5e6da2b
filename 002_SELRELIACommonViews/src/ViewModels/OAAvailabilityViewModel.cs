/*
 * Backs a dialog that creates or edits one Employee_OA_Availability record for a practitioner's
 * appointment type at a clinic: a start date, an optional end date, a time window, a room and an
 * optional repeat interval. Both constructors fill the bound properties and then call LoadData,
 * which loads the clinic's rooms and the shared repeat intervals and picks the first selections.
 * Dates typed in or picked from a calendar go through DateFromString and DateToString. Their
 * setters colour the matching border, the border setters set the IsBorder…Red flags, and the
 * weekday labels read those flags. Save checks the inputs, writes them into Availability and
 * closes the screen with true so the caller can read the record, while Close closes it with false.
 */
using Caliburn.Micro;
using SELRELIA.CommonViews.Common;
using SELRELIA.Library.Api;
using SELRELIA.Library.Classes;
using SELRELIA.Library.Utils;
using PelleZo.ApiRequest;
using PelleZo.ApiResponse;
using MaterialDesignThemes.Wpf;
using Microsoft.IdentityModel.Tokens;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Resource = SELRELIA.Translations.Resources;

namespace SELRELIA.CommonViews.ViewModels
{
    /// <summary>
    /// Caliburn.Micro screen whose bound properties raise change notifications so the view
    /// refreshes. The Availability object passed in or created here is changed in place by Save.
    /// </summary>
    public class OAAvailabilityViewModel : Screen
    {
        /// <summary>
        /// Gives access to the clinic endpoint that LoadData uses to fetch rooms.
        /// </summary>
        public EndpointFactory _endpointFactory;

        private string _dateFromString = "";
        private string _dateToString = "";
        private string _dateToText;
        private string _dateFromText;
        public string DateToText
        {
            // Computed from DateToString each time it is read, not from the value last set. It
            // gives the full weekday name in German (de-DE culture) when the end border is not red
            // and DateManager.ParseDate returns a date, and an empty string otherwise.
            get
            {
                if (!IsBorderToRed)
                {
                    DateTime? date = DateManager.ParseDate(DateToString);
                    if (date != null)
                    {
                        return date.Value.ToString("dddd", new System.Globalization.CultureInfo("de-DE"));
                    }
                    else
                        return string.Empty;
                }
                else
                    return string.Empty;
            }
            // Callers assign this mainly to raise the change notification, as TogglePressed does
            // when it clears the end date.
            set
            {
                _dateToText = value;
                NotifyOfPropertyChange(() => DateToText);
            }
        }
        public string DateFromText
        {
            // Same rule as DateToText, applied to DateFromString and IsBorderFromRed.
            get
            {
                if (!IsBorderFromRed)
                {
                    DateTime? date = DateManager.ParseDate(DateFromString);
                    if (date != null)
                    {
                        return date.Value.ToString("dddd", new System.Globalization.CultureInfo("de-DE"));
                    }
                    else
                        return string.Empty;
                }
                else
                    return string.Empty;
            }
            set
            {
                _dateFromText = value;
                NotifyOfPropertyChange(() => DateFromText);
            }
        }

        private string _title;
        public string Title
        {
            get { return _title; }
            set { _title = value; NotifyOfPropertyChange(() => Title); }
        }

        private BindableCollection<Room> _rooms;
        public BindableCollection<Room> Rooms
        {
            get { return _rooms; }
            set { _rooms = value; NotifyOfPropertyChange(() => Rooms); }
        }

        private Room _selectedRoom;
        public Room SelectedRoom
        {
            get { return _selectedRoom; }
            set { _selectedRoom = value; NotifyOfPropertyChange(() => SelectedRoom); }
        }

        private BindableCollection<RepeatingTime> _repeatingTimes;
        public BindableCollection<RepeatingTime> RepeatingTimes
        {
            get { return _repeatingTimes; }
            set { _repeatingTimes = value; NotifyOfPropertyChange(() => RepeatingTimes); }
        }

        private RepeatingTime _selectedRepeatingTime;
        public RepeatingTime SelectedRepeatingTime
        {
            get { return _selectedRepeatingTime; }
            set { _selectedRepeatingTime = value; NotifyOfPropertyChange(() => SelectedRepeatingTime); }
        }

        private bool _isRepeating;
        public bool IsRepeating
        {
            get { return _isRepeating; }
            set { _isRepeating = value; NotifyOfPropertyChange(() => IsRepeating); }
        }

        private DateTime _timeFrom;
        public DateTime TimeFrom
        {
            get { return _timeFrom; }
            set { _timeFrom = value; NotifyOfPropertyChange(() => TimeFrom); }
        }

        private DateTime _timeTo;
        public DateTime TimeTo
        {
            get { return _timeTo; }
            set { _timeTo = value; NotifyOfPropertyChange(() => TimeTo); }
        }


        private bool _isClockFromOpen;
        public bool IsClockFromOpen
        {
            get { return _isClockFromOpen; }
            set { _isClockFromOpen = value; NotifyOfPropertyChange(() => IsClockFromOpen); }
        }

        private bool _isClockToOpen;
        public bool IsClockToOpen
        {
            get { return _isClockToOpen; }
            set { _isClockToOpen = value; NotifyOfPropertyChange(() => IsClockToOpen); }
        }


        private bool _IsCalendarFromOpen = false;
        public bool IsCalendarFromOpen
        {
            get { return _IsCalendarFromOpen; }
            set { _IsCalendarFromOpen = value; NotifyOfPropertyChange(() => IsCalendarFromOpen); }
        }


        /// <summary>
        /// Holds the calendar control handed over by CalendarFromLoaded; SelectedDatesFromChanged
        /// reads its SelectedDate.
        /// </summary>
        private System.Windows.Controls.Calendar _CalendarDateFromOn;
        public System.Windows.Controls.Calendar CalendarDateFromOn
        {
            get { return _CalendarDateFromOn; }
            set { _CalendarDateFromOn = value; NotifyOfPropertyChange(() => CalendarDateFromOn); }
        }

        private bool _isBorderFromRed;
        /// <summary>
        /// Set only through the DateFromBorder setter, and read by DateFromText to hide the weekday
        /// while the date is invalid.
        /// </summary>
        public bool IsBorderFromRed
        {
            get
            {
                return _isBorderFromRed;
            }
            set
            {
                _isBorderFromRed = value;
                NotifyOfPropertyChange(() => IsBorderFromRed);
            }
        }

        private SolidColorBrush _dateFromBorder;
        public SolidColorBrush DateFromBorder
        {
            get { return _dateFromBorder; }
            set
            {
                _dateFromBorder = value;
                // Compares colours, not brush instances, so any light blue brush counts as valid
                // and every other colour, including a red one, marks the start date as invalid.
                if (value.Color == new SolidColorBrush(Colors.LightBlue).Color)
                {
                    IsBorderFromRed = false;
                }
                else
                {
                    IsBorderFromRed = true;
                }
                NotifyOfPropertyChange(() => DateFromBorder);
                NotifyOfPropertyChange(() => IsBorderFromRed);
            }
        }

        /// <summary>
        /// Validates as the user types, based on length. With 8 or 10 characters (for example
        /// "01.02.24" or "01.02.2024") the border is light blue if DateTime.TryParse accepts the
        /// text in the current culture, and red otherwise. With fewer than 8 characters (the empty
        /// string included) or exactly 9 it turns red. With more than 10 characters the border
        /// stays as it was.
        /// </summary>
        public string DateFromString
        {
            get => _dateFromString;
            set
            {
                _dateFromString = value;
                if (!value.IsNullOrEmpty())
                {
                    if (value.Length == 8 || value.Length == 10)
                        DateFromBorder = DateTime.TryParse(DateFromString, out _) ? new SolidColorBrush(Colors.LightBlue) : new SolidColorBrush(Colors.Red);
                }
                // A null value skips both branches, so the previous border colour is kept.
                // TogglePressed relies on this when it sets the end border to light blue and then
                // clears the end date to null.
                if (value != null && (value.Length < 8 || value.Length == 9))
                    DateFromBorder = new SolidColorBrush(Colors.Red);
                NotifyOfPropertyChange(() => DateFromString);
                // Raised so the weekday label is read again against the new text and border state.
                NotifyOfPropertyChange(() => DateFromText);
            }
        }


        private bool _IsCalendarToOpen = false;
        public bool IsCalendarToOpen
        {
            get { return _IsCalendarToOpen; }
            set { _IsCalendarToOpen = value; NotifyOfPropertyChange(() => IsCalendarToOpen); }
        }


        private System.Windows.Controls.Calendar _CalendarDateToOn;
        public System.Windows.Controls.Calendar CalendarDateToOn
        {
            get { return _CalendarDateToOn; }
            set { _CalendarDateToOn = value; NotifyOfPropertyChange(() => CalendarDateToOn); }
        }

        private bool _isBorderToRed;
        /// <summary>
        /// Set only by the DateToBorder setter; read by DateToText to hide the end weekday while
        /// the border is not light blue.
        /// </summary>
        public bool IsBorderToRed
        {
            get
            {
                return _isBorderToRed;
            }
            set
            {
                _isBorderToRed = value;
                NotifyOfPropertyChange(() => IsBorderToRed);
            }
        }

        private SolidColorBrush _dateToBorder;
        public SolidColorBrush DateToBorder
        {
            get { return _dateToBorder; }
            set
            {
                _dateToBorder = value;
                // Same colour rule as DateFromBorder: only light blue clears IsBorderToRed.
                if (value.Color == new SolidColorBrush(Colors.LightBlue).Color)
                {
                    IsBorderToRed = false;
                }
                else
                {
                    IsBorderToRed = true;
                }
                NotifyOfPropertyChange(() => DateToBorder);
                NotifyOfPropertyChange(() => IsBorderToRed);
            }
        }

        /// <summary>
        /// Same length and parse rules as DateFromString, applied to the end date and its border.
        /// </summary>
        public string DateToString
        {
            get => _dateToString;
            set
            {
                _dateToString = value;
                if (!value.IsNullOrEmpty())
                {
                    if (value.Length == 8 || value.Length == 10)
                        DateToBorder = DateTime.TryParse(DateToString, out _) ? new SolidColorBrush(Colors.LightBlue) : new SolidColorBrush(Colors.Red);
                }
                if (value != null && (value.Length < 8 || value.Length == 9))
                    DateToBorder = new SolidColorBrush(Colors.Red);
                NotifyOfPropertyChange(() => DateToString);
                NotifyOfPropertyChange(() => DateToText);
            }
        }



        /// <summary>
        /// The record being created or edited. Save writes the entered values into it before
        /// closing with true.
        /// </summary>
        private Employee_OA_Availability _availability;
        public Employee_OA_Availability Availability
        {
            get { return _availability; }
            set { _availability = value; NotifyOfPropertyChange(() => Availability); }
        }

        private Clinic _clinic;
        public Clinic Clinic
        {
            get { return _clinic; }
            set { _clinic = value; NotifyOfPropertyChange(() => Clinic); }
        }

        private Employee_Clinic _selectedPractitioner;
        public Employee_Clinic SelectedPractitioner
        {
            get { return _selectedPractitioner; }
            set { _selectedPractitioner = value; NotifyOfPropertyChange(() => SelectedPractitioner); }
        }

        private Practitioner_ClinicAppointmentType _selectedAppointmentType;
        public Practitioner_ClinicAppointmentType SelectedAppointmentType
        {
            get { return _selectedAppointmentType; }
            set { _selectedAppointmentType = value; NotifyOfPropertyChange(() => SelectedAppointmentType); }
        }

        private string _remark;
        public string Remark
        {
            get { return _remark; }
            set { _remark = value; NotifyOfPropertyChange(() => Remark); }
        }


        /// <summary>
        /// True only when the edit constructor was used. It makes LoadData restore the stored room,
        /// end date and repeat settings, and stops Save from overwriting CreatedAt.
        /// </summary>
        private bool _edit;

        #region New
        /// <summary>
        /// Constructor for a new record. It builds an empty Availability linked to the given
        /// clinic, practitioner and appointment type.
        /// </summary>
        public OAAvailabilityViewModel(EndpointFactory endpointFactory, Clinic clinic, Employee_Clinic selectedPractitioner, Practitioner_ClinicAppointmentType selectedAppointmentType, string title) : base()
        {
            _endpointFactory = endpointFactory;
            Clinic = clinic;
            SelectedPractitioner = selectedPractitioner;
            SelectedAppointmentType = selectedAppointmentType;
            Title = title;
            Availability = new Employee_OA_Availability();
            Availability.IdClinicAppointmentType = SelectedAppointmentType.IdClinicAppointmentType;
            Availability.IdClinic = Clinic.IdClinic;
            Availability.IdEmployee = SelectedPractitioner.IdEmployee;
            // The new record starts with a red start border, so IsBorderFromRed is true and no
            // weekday shows until a valid date is entered.
            DateFromBorder = new SolidColorBrush(Colors.Red);
            LoadData();
        }
        #endregion

        #region Edit
        /// <summary>
        /// Constructor for an existing record. It copies the stored values into the bound
        /// properties, and LoadData later restores the end date, room and repeat interval.
        /// </summary>
        public OAAvailabilityViewModel(EndpointFactory endpointFactory, Clinic clinic, Employee_Clinic selectedPractitioner, Practitioner_ClinicAppointmentType selectedAppointmentType, string title, Employee_OA_Availability availability) : base()
        {
            _edit = true;
            _endpointFactory = endpointFactory;
            Clinic = clinic;
            SelectedPractitioner = selectedPractitioner;
            SelectedAppointmentType = selectedAppointmentType;
            Title = title;
            Availability = availability;
            // The dd.MM.yyyy form has 10 characters, so the DateFromString setter runs the parse
            // check and sets the border.
            DateFromString = Availability.StartDate.ToString("dd.MM.yyyy");
            // The time pickers bind to DateTime, so each stored TimeSpan is placed on today's
            // date; Save keeps only TimeOfDay again.
            TimeFrom = DateTime.Today.Add(Availability.TimeFrom);
            TimeTo = DateTime.Today.Add(Availability.TimeTo);
            Remark = Availability.Remark;
            // Availability must already be assigned here, because LoadData reads it in edit mode.
            LoadData();
        }
        #endregion

        /// <summary>
        /// Async void, so callers cannot await it: rooms and selections appear after the
        /// constructor returns. Any failure goes to ExceptionHelper, and Rooms stays unset in that
        /// case.
        /// </summary>
        public async void LoadData()
        {
            try
            {
                // Rooms come from SharedData.SelectedClinic, not from the Clinic passed to the
                // constructor.
                List<Room> roomsAPI = await _endpointFactory.ClinicEndpoint.RoomsByClinic(SharedData.SelectedClinic.IdClinic);
                Rooms = new BindableCollection<Room>(roomsAPI);
                RepeatingTimes = new BindableCollection<RepeatingTime>(SharedData.RepeatingTimes);

                if (_edit)
                {
                    // A null EndDate gives a null DateToString, which leaves the end border
                    // unchanged.
                    DateToString = Availability.EndDate?.ToString("dd.MM.yyyy");
                    // Gives null if the stored room is not among the loaded rooms, so Save then
                    // asks the user to choose a room.
                    SelectedRoom = Rooms.FirstOrDefault(sr => sr.IdRoom == Availability.IdRoom);
                    // A stored repeat interval means the record repeats. Without one, the first
                    // interval is preselected but repeating stays off.
                    if (Availability.IdRepeatingTime != null)
                    {
                        SelectedRepeatingTime = RepeatingTimes.FirstOrDefault(rt => rt.IdRepeatingTime == Availability.IdRepeatingTime);
                        IsRepeating = true;
                    }
                    else
                    {
                        SelectedRepeatingTime = RepeatingTimes.FirstOrDefault();
                        IsRepeating = false;
                    }
                }
                else
                {
                    // For a new record the first room and repeat interval are preselected; both
                    // are null if their lists are empty.
                    SelectedRoom = Rooms.FirstOrDefault();
                    SelectedRepeatingTime = RepeatingTimes.FirstOrDefault();
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ErrorHandling(ex, "Error on OA - Availability Load Data");
            }
        }


        public void Close()
        {
            // Closing with false tells the caller the dialog was cancelled; Availability is
            // changed only by Save.
            TryCloseAsync(false);
        }

        /// <summary>
        /// Closes the popup and copies the picked date as dd.MM.yyyy into DateFromString, so it is
        /// checked like typed input. CalendarFromLoaded must have run first so CalendarDateFromOn
        /// is set.
        /// </summary>
        public async void SelectedDatesFromChanged()
        {
            IsCalendarFromOpen = false;
            // A calendar with no selected date gives null, which leaves the border as it was.
            DateFromString = CalendarDateFromOn.SelectedDate?.ToString("dd.MM.yyyy");
        }

        /// <summary>
        /// End-date counterpart of SelectedDatesFromChanged; it depends on CalendarToLoaded having
        /// stored the calendar.
        /// </summary>
        public async void SelectedDatesToChanged()
        {
            IsCalendarToOpen = false;
            DateToString = CalendarDateToOn.SelectedDate?.ToString("dd.MM.yyyy");
        }

        /// <summary>
        /// Keeps the sender only if it is a WPF Calendar; any other sender leaves
        /// CalendarDateFromOn null.
        /// </summary>
        public void CalendarFromLoaded(object sender, EventArgs args)
        {
            CalendarDateFromOn = (sender as System.Windows.Controls.Calendar);
        }

        public void CalendarToLoaded(object sender, EventArgs args)
        {
            CalendarDateToOn = (sender as System.Windows.Controls.Calendar);
        }


        /// <summary>
        /// Sets the start date to today in dd.MM.yyyy form, which passes the length check and makes
        /// the border light blue when it parses, then closes the popup.
        /// </summary>
        public void ResetCalendarFrom()
        {
            DateFromString = DateTime.Today.ToString("dd.MM.yyyy");
            IsCalendarFromOpen = false;
        }

        public void ResetCalendarTo()
        {
            DateToString = DateTime.Today.ToString("dd.MM.yyyy");
            IsCalendarToOpen = false;
        }

        public void OpenCalendarFrom()
        {
            IsCalendarFromOpen = !IsCalendarFromOpen;
        }

        public void OpenCalendarTo()
        {
            IsCalendarToOpen = !IsCalendarToOpen;
        }


        /// <summary>
        /// Rounds to the nearest quarter hour and keeps seconds. Examples: 10:07 gives 10:00, 10:08
        /// gives 10:00, 10:09 gives 10:15.
        /// </summary>
        public DateTime RoundTimeTo15(DateTime time)
        {
            int remainingMinutes = time.Minute % 15;
            if (remainingMinutes == 0) return time;
            // A remainder of 8 or less rounds down, so the value 8 goes down even though 7 would
            // be the exact midpoint of 15.
            if (remainingMinutes <= 8) return time.AddMinutes(-remainingMinutes);
            // Rounds up. From 23:53 upward this crosses into the next day, and Save then uses only
            // the time of day.
            return time.AddMinutes(15 - remainingMinutes);
        }

        /// <summary>
        /// Rounds both picker values each time either time changes, so the stored interval always
        /// falls on quarter-hour steps.
        /// </summary>
        public void SelectedTimeChanged()
        {
            TimeFrom = RoundTimeTo15(TimeFrom);
            TimeTo = RoundTimeTo15(TimeTo);
        }

        /// <summary>
        /// CALLED FROM VIEW: Text box 
        /// Purpose: Handle Text Box Loaded
        /// </summary>
        /// <param name="sender"></param>
        public void OnTextBoxFromLoaded(object sender)
        {
        }

        /// <summary>
        /// Handle Text Box Loaded
        /// </summary>
        /// <param name="sender"></param>
        public void OnTextBoxToLoaded(object sender)
        {
        }

        /// <summary>
        /// Toggles visibility of the Material Design Themes Clock
        /// </summary>
        public void ToggleClockFromPopup()
        {
            IsClockFromOpen = !IsClockFromOpen;
        }

        /// <summary>
        /// Toggles visibility of the Material Design Themes Clock
        /// </summary>
        public void ToggleClockToPopup()
        {
            IsClockToOpen = !IsClockToOpen;
        }


        /// <summary>
        /// Closes both clock popups only when the click comes while the clock shows minutes, so
        /// picking the hour first leaves the popup open.
        /// </summary>
        public void ClockPicker_MouseLeftButtonDown(object sender, EventArgs args)
        {
            var clock = sender as Clock;
            if (clock.DisplayMode == ClockDisplayMode.Minutes)
            {
                IsClockFromOpen = false;
                IsClockToOpen = false;
            }
        }

        /// <summary>
        /// Reads IsRepeating as it stands when the toggle is pressed. Repeating marks the end date
        /// red so that one must be entered, while not repeating resets the end border to light blue
        /// and clears the end date.
        /// </summary>
        public void TogglePressed()
        {
            if (IsRepeating)
            {
                DateToBorder = new SolidColorBrush(Colors.Red);
            }
            else
            {
                DateToBorder = new SolidColorBrush(Colors.LightBlue);
                // Null skips the setter's length checks, so the light blue border set just above
                // stays in place.
                DateToString = null;
                // Assigned only to raise the change notification; the getter works the label out
                // again from DateToString.
                DateToText = "";
            }
        }

        /// <summary>
        /// CALLED FROM VIEW: Button 
        /// Purpose: Handle click on Save button and store the entered availability
        /// </summary>
        public void Save(object src)
        {
            try
            {
                // A null remark is stored as an empty string.
                Availability.Remark = (Remark != null) ? Remark : "";

                // Each failed check returns early with a warning and leaves the dialog open.
                // Fields assigned before the check, such as Remark, remain written to
                // Availability.
                if (SelectedRoom == null)
                {
                    DisplayInfoHelper.ShowShortInfoMessage(Resource.selectRoom, true, InfoType.Warning);
                    return;
                }
                Availability.IdRoom = SelectedRoom.IdRoom;

                Availability.TimeFrom = TimeFrom.TimeOfDay;
                Availability.TimeTo = TimeTo.TimeOfDay;
                // Only the time of day is compared, so equal times pass and a start after the end,
                // such as 14:00 to 09:00, is rejected.
                if (Availability.TimeFrom > Availability.TimeTo)
                {
                    DisplayInfoHelper.ShowShortInfoMessage(Resource.incorrectTimeInterval, true, InfoType.Warning);
                    return;
                }

                // CreatedAt is set only for new records, so edits keep the original timestamp.
                if (!_edit)
                    Availability.CreatedAt = DateTime.Now;
                // The start date is read from the text field, not from the calendar control.
                Availability.StartDate = DateManager.ParseDate(DateFromString).Value;

                // The end date is written only when repeating and an end date is entered.
                // Otherwise EndDate keeps whatever value Availability already had.
                if (IsRepeating && DateToString != null)
                {
                    Availability.EndDate = DateManager.ParseDate(DateToString).Value;
                    if (Availability.EndDate == null)
                    {
                        throw new Exception("Invalid date format. Please enter a valid date.");
                    }
                }

                // Not repeating clears the repeat interval even if one is selected in the list.
                if (IsRepeating && SelectedRepeatingTime != null)
                {
                    Availability.IdRepeatingTime = SelectedRepeatingTime.IdRepeatingTime;
                }
                else
                {
                    Availability.IdRepeatingTime = null;
                }

                // Closing with true signals success, and the caller reads the updated
                // Availability.
                TryCloseAsync(true);
            }
            catch (Exception ex)
            {
                // Any exception is reported and the dialog stays open.
                ExceptionHelper.ErrorHandling(ex, "Error on saving availability.");
            }
        }

    }
}

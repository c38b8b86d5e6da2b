/*
 * Drives a dialog that creates or edits an agenda remark: practitioner or room, remark type with
 * its colour, From and To times snapped to quarter hours, a duration in minutes, and two date
 * strings picked by calendars. Property setters keep the derived values in step (colour,
 * practitioner image, rounding, border colours) and call Validate to refresh HasValidationErrors.
 * The constructor subscribes to the live update service, and OnViewAttached removes that handler
 * when the window closes. If another client changes or deletes the same remark, a notice is shown
 * and the dialog closes with false. Save closes with true only after CheckData passes, and the
 * caller then reads the properties.
 */
using Caliburn.Micro;
using ColourManager;
using SELRELIA.CommonViews.Common;
using SELRELIA.CommonViews.ViewModels;
using SELRELIA.CommonViews.Views;
using SELRELIA.Library.Services;
using PelleZo.ApiRequest;
using PelleZo.ApiResponse;
using MaterialDesignThemes.Wpf;
using Microsoft.IdentityModel.Tokens;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using ExceptionHelper = SELRELIA.CommonViews.Common.ExceptionHelper;

namespace AgendaWpf.ViewModels
{
    public class AddRemarkViewModel : Screen
    {
        #region Constructor
        /// <summary>
        /// Copies the caller's selection into bindable properties. Each time is rounded and
        /// revalidated as it is assigned, and the dates start empty, so HasValidationErrors is true
        /// straight after construction.
        /// </summary>
        public AddRemarkViewModel(AgendaViewModel.Mode mode, List<Employee> practs, Employee selectedPract, DateTime selectedDate, DateTime selectedTime, DateTime selectedTimeTo, List<Room> rooms, Room selectedRoom, AgendaRemark agendaRemark, bool isNew, Clinic clinic, List<AgendaRemarkType> agendaRemarkTypes, AgendaRemarkType selectedAgendaRemarkType, LiveUpdateService liveUpdateService)
        {
            _agendaRemark = agendaRemark;
            Rooms = rooms;
            AgendaRemarkTypes = agendaRemarkTypes;
            // A null type leaves SelectedAgendaRemarkType unset, because its setter reads Colour
            // from the value.
            if (selectedAgendaRemarkType != null)
            {
                SelectedAgendaRemarkType = selectedAgendaRemarkType;
            }
            IsNew = isNew;
            // With a null agendaRemark, Remark stays empty and BlockAppointments stays false, and
            // no live update can ever match this dialog.
            if (agendaRemark != null)
            {
                Remark = agendaRemark.Text;
                BlockAppointments = agendaRemark.BlockAppointments;
            }
            Clinic = clinic;

            // In practitioner view the practitioner is fixed and the room can be chosen: the given
            // room, or else the first room if there is one. Otherwise the room is fixed and the
            // practitioner list is shown, with the given practitioner looked up by IdEmployee so
            // the selection is the matching item of practs, or null if none matches.
            if (mode == AgendaViewModel.Mode.PractitionerView)
            {
                if (selectedRoom == null)
                {
                    if(rooms.Count > 0)
                    {
                        SelectedRoom = rooms[0];
                    }
                } else
                {
                    SelectedRoom = selectedRoom;
                }
                SelectRoomVisibility = Visibility.Visible;
                SelectPractitionerVisibility = Visibility.Hidden;
                SelectedPractitioner = selectedPract;

            } else
            {
                SelectedRoom = selectedRoom;
                SelectRoomVisibility = Visibility.Hidden;
                SelectPractitionerVisibility = Visibility.Visible;
                Practitioners = practs;
                if (selectedPract != null)
                {
                    SelectedPractitioner = Practitioners.Where(p => p.IdEmployee == selectedPract.IdEmployee).FirstOrDefault();
                }
            }

            SelectedDate = selectedDate;
            // Both dates start from selectedDate; the date part of selectedTimeTo is not used.
            SelectedDateTo = selectedDate;
            SelectedTime = selectedTime;
            SelectedTimeTo = selectedTimeTo;
            // Duration comes from the raw arguments, not the rounded times: 09:07 to 10:00 gives
            // 53, although SelectedTime has become 09:00.
            Duration = GetDuration(selectedTime, selectedTimeTo);

            _liveUpdateService = liveUpdateService;
            // Subscribes to AgendaRemarkChanged; the matching unsubscribe is wired up in
            // OnViewAttached.
            SignalR(_liveUpdateService);

            // While this is false, a matching live update shows the notice and closes the dialog.
            // Save sets it to true just before closing.
            _triggerSource = false;
        }
        #endregion Constructor

        #region SignalR
        /// <summary>
        /// Each call adds the handler again; the constructor makes the only call.
        /// </summary>
        public async Task SignalR(LiveUpdateService liveUpdateService)
        {
            liveUpdateService.AgendaRemarkChanged += LiveUpdateService_AgendaRemarkChanged;
        }

        protected override void OnViewAttached(object view, object context)
        {
            base.OnViewAttached(view, context);
            // The dialog is shown with ShowDialog, not activated, so its window closing is what
            // ends it.
            if (view is Window window)
            {
                // After this, events raised once the window has closed no longer reach this view
                // model.
                window.Closed += (sender, e) => _liveUpdateService.AgendaRemarkChanged -= LiveUpdateService_AgendaRemarkChanged;
            }
        }

        /// <summary>
        /// Only changes to the remark being edited count, matched by IdAgendaRemark; events for
        /// other remarks are ignored.
        /// </summary>
        private async void LiveUpdateService_AgendaRemarkChanged(string group, AgendaRemark remark)
        {
            if (_agendaRemark != null && _agendaRemark.IdAgendaRemark == remark.IdAgendaRemark)
            {
                ShowMessage();
            }
        }

        

        /// <summary>
        /// Unless Save has already set _triggerSource, this shows a modal notice and then closes
        /// the dialog with false. The notice's result goes into retVal but has no effect on the
        /// outcome.
        /// </summary>
        public void ShowMessage()
        {
            if (_triggerSource == false)
            {
                bool retVal;
                var infoViewModel = new InfoViewModel("Editing Remark", "Agenda remark is updated or deleted in the mean time. If you want to continue editing must again enter this window!");
                var info = new InfoView();
                ViewModelBinder.Bind(infoViewModel, info, null);
                retVal = info.ShowDialog().GetValueOrDefault();
                TryCloseAsync(false);
            }
        }
        #endregion SignalR

        #region Properties
        public List<Room> Rooms { get; set; }
        public List<AgendaRemarkType> AgendaRemarkTypes { get; set; }
        public List<Employee> Practitioners { get; set; }
        public Clinic Clinic { get; set; }
        private string _remark = "";
        private Employee _selectedPractitioner;
        private Room _selectedRoom;
        private Visibility _selectRoomVisibility;
        private Visibility _selectPractitionerVisibility;
        private AgendaRemarkType _selectedAgendaRemarkType;
        /// <summary>
        /// Refreshed by the SelectedPractitioner setter through GetPractitionerImage.
        /// </summary>
        private Image _practImage;
        private bool _isNew;
        private bool _isPracticionerSelected;
        private string _agendaRemarkTypeColour;
        private int _duration;
        private DateTime _selectedTime;
        private DateTime _selectedTimeTo;
        private DateTime _selectedDate;
        private DateTime _selectedDateTo;
        private bool _blockAppointment;
        private AgendaRemark _agendaRemark;
        /// <summary>
        /// Set by Save so that ShowMessage does nothing while a saved dialog is closing.
        /// </summary>
        private bool _triggerSource;
        private LiveUpdateService _liveUpdateService;
        /// <summary>
        /// Set by both time setters and cleared whenever a time popup or clock is toggled.
        /// ClockPicker_MouseLeftButtonDown closes the clocks only when it is set.
        /// </summary>
        private bool timeChanged;
        private bool _isCalendarOpen = false;
        private bool _isCalendarToOpen = false;
        /// <summary>
        /// Captured from the view by CalendarLoaded and CalendarToLoaded; the date-selection
        /// handlers read SelectedDate from them.
        /// </summary>
        private Calendar _CalendarDateOn;
        private Calendar _CalendarDateToOn;
        private bool _isBorderRed;
        private string _birthdayString;
        private SolidColorBrush _birthdayBorder;
        private string _birthdayStringTo;
        private SolidColorBrush _birthdayBorderTo;
        private bool _hasValidationErrors;

        public Image PractImage 
        {
            get { 
                return _practImage;
            }
            set
            {
                _practImage = value;
                NotifyOfPropertyChange(() => PractImage);
            }
        }

        public bool IsNew
        {
            get
            {
                return _isNew;
            }
            set
            {
                _isNew = value;
                NotifyOfPropertyChange(() => IsNew);
            }
        }

        public bool IsPracticionerSelected
        {
            get
            {
                return _isPracticionerSelected;
            }
            set
            {
                _isPracticionerSelected = value;
                NotifyOfPropertyChange(() => IsPracticionerSelected);
            }
        }

        /// <summary>
        /// Setting a practitioner reloads PractImage from disk and updates IsPracticionerSelected;
        /// a null value gives no image and false.
        /// </summary>
        public Employee SelectedPractitioner
        {
            get
            {
                return _selectedPractitioner;
            }
            set
            {
                _selectedPractitioner = value;
                PractImage = GetPractitionerImage();
                NotifyOfPropertyChange(() => SelectedPractitioner);
                IsPracticionerSelected = value != null;
            }
        }

        public Room SelectedRoom
        {
            get
            {
                return _selectedRoom;
            }
            set
            {
                _selectedRoom = value;
                NotifyOfPropertyChange(() => SelectedRoom);
            }
        }

        public string AgendaRemarkTypeColour
        {
            get
            {
                return _agendaRemarkTypeColour;
            }
            set
            {
                _agendaRemarkTypeColour = value;
                NotifyOfPropertyChange(() => AgendaRemarkTypeColour);
            }
        }

        /// <summary>
        /// Every assignment is rounded to the nearest quarter hour, marks timeChanged and
        /// revalidates. The string form is notified as well, so the text box and the clock show the
        /// same value.
        /// </summary>
        public DateTime SelectedTime
        {
            get
            {
                return _selectedTime;
            }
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
            get
            {
                return _selectedTimeTo;
            }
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
        /// Accepts only exact HH:mm text. Parsing a time with no date gives today's date with that
        /// time, so SelectedTime also takes today's date. Text that does not parse leaves
        /// SelectedTime unchanged, and the notifications make the box show the current value again.
        /// </summary>
        public string SelectedTimeString
        {
            get
            {
                return _selectedTime.ToString("HH:mm"); 
            }
            set
            {
                DateTime date;
                if (DateTime.TryParseExact(value, "HH:mm", null, System.Globalization.DateTimeStyles.None, out date))
                {
                    SelectedTime = date;
                }
                NotifyOfPropertyChange(() => SelectedTimeString);
                NotifyOfPropertyChange(() => SelectedTime);
            }
        }

        /// <summary>
        /// Same parsing rules as SelectedTimeString, applied to SelectedTimeTo.
        /// </summary>
        public string SelectedTimeToString
        {
            get
            {
                return _selectedTimeTo.ToString("HH:mm");
            }
            set
            {
                DateTime date;
                if (DateTime.TryParseExact(value, "HH:mm", null, System.Globalization.DateTimeStyles.None, out date))
                {
                    SelectedTimeTo = date;
                }
                NotifyOfPropertyChange(() => SelectedTimeToString);
                NotifyOfPropertyChange(() => SelectedTimeTo);
            }
        }

        public DateTime SelectedDate
        {
            get
            {
                return _selectedDate;
            }
            set
            {
                _selectedDate = value;
                NotifyOfPropertyChange(() => SelectedDate);
            }
        }

        public DateTime SelectedDateTo
        {
            get
            {
                return _selectedDateTo;
            }
            set
            {
                _selectedDateTo = value;
                NotifyOfPropertyChange(() => SelectedDateTo);
            }
        }

        public bool IsCalendarOpen
        {
            get
            {
                return _isCalendarOpen;
            }
            set
            {
                _isCalendarOpen = value;
                NotifyOfPropertyChange(() => IsCalendarOpen);
            }
        }

        public bool IsCalendarToOpen
        {
            get
            {
                return _isCalendarToOpen;
            }
            set
            {
                _isCalendarToOpen = value;
                NotifyOfPropertyChange(() => IsCalendarToOpen);
            }
        }

        public Calendar CalendarDateOn
        {
            get
            {
                return _CalendarDateOn;
            }
            set
            {
                _CalendarDateOn = value;
                NotifyOfPropertyChange(() => CalendarDateOn);
            }
        }

        public Calendar CalendarDateToOn
        {
            get { return _CalendarDateToOn; }
            set { _CalendarDateToOn = value; NotifyOfPropertyChange(() => CalendarDateToOn); }
        }

        public bool IsBorderRed
        {
            get
            {
                return _isBorderRed;
            }
            set
            {
                _isBorderRed = value;
                NotifyOfPropertyChange(() => IsBorderRed);
            }
        }

        /// <summary>
        /// The border colour follows the text length. Text of 8 or 10 characters is parsed with the
        /// current culture and turns light blue if it parses, red if not. Text shorter than 8, or
        /// exactly 9, turns red at once (for example "12.3.30"). Null, or text longer than 10,
        /// leaves the border as it was.
        /// </summary>
        public string BirthdayString
        {
            get
            {
                return _birthdayString;
            }
            set
            {
                _birthdayString = value;
                if (!value.IsNullOrEmpty() && (value.Length == 8 || value.Length == 10))
                {
                    DateTime date;
                    BirthdayBorder = DateTime.TryParse(BirthdayString, out date) ? new SolidColorBrush(Colors.LightBlue) : new SolidColorBrush(Colors.Red);
                }
                else if (value != null && (value.Length < 8 || value.Length == 9))
                {
                    BirthdayBorder = new SolidColorBrush(Colors.Red);
                }
                NotifyOfPropertyChange(() => BirthdayString);
                Validate();
            }
        }

        /// <summary>
        /// Only LightBlue counts as not red. IsBorderRed is shared with BirthdayBorderTo, so it
        /// reflects whichever border was set last.
        /// </summary>
        public SolidColorBrush BirthdayBorder
        {
            get
            {
                return _birthdayBorder;
            }
            set
            {
                _birthdayBorder = value;
                if (value.Color == new SolidColorBrush(Colors.LightBlue).Color)
                {
                    IsBorderRed = false;
                }
                else
                {
                    IsBorderRed = true;
                }
                NotifyOfPropertyChange(() => BirthdayBorder);
                NotifyOfPropertyChange(() => IsBorderRed);
            }
        }

        /// <summary>
        /// Same length and parse rules as BirthdayString, driving BirthdayBorderTo.
        /// </summary>
        public string BirthdayStringTo
        {
            get
            {
                return _birthdayStringTo;
            }
            set
            {
                _birthdayStringTo = value;
                if (!value.IsNullOrEmpty() && (value.Length == 8 || value.Length == 10))
                {
                    DateTime date;
                    BirthdayBorderTo = DateTime.TryParse(BirthdayStringTo, out date) ? new SolidColorBrush(Colors.LightBlue) : new SolidColorBrush(Colors.Red);
                }
                else if (value != null && (value.Length < 8 || value.Length == 9))
                {
                    BirthdayBorderTo = new SolidColorBrush(Colors.Red);
                }
                NotifyOfPropertyChange(() => BirthdayStringTo);
                Validate();
            }
        }

        public SolidColorBrush BirthdayBorderTo
        {
            get
            {
                return _birthdayBorderTo;
            }
            set
            {
                _birthdayBorderTo = value;
                if (value.Color == new SolidColorBrush(Colors.LightBlue).Color)
                {
                    IsBorderRed = false;
                } else
                {
                    IsBorderRed = true;
                }
                NotifyOfPropertyChange(() => BirthdayBorderTo);
                NotifyOfPropertyChange(() => IsBorderRed);
            }
        }

        /// <summary>
        /// Written only by Validate.
        /// </summary>
        public bool HasValidationErrors
        {
            get { return _hasValidationErrors; }
            private set
            {
                _hasValidationErrors = value;
                NotifyOfPropertyChange(() => HasValidationErrors);
            }
        }

        /// <summary>
        /// Recomputed after every time or date-text change. An error is reported when To is earlier
        /// than From, or when either date text is null, does not parse, or is before today. Equal
        /// From and To times pass here but are rejected by CheckData.
        /// </summary>
        private void Validate()
        {
            bool isToBeforeFrom = SelectedTimeTo < SelectedTime;
            bool isBirthdayInvalid = !DateTime.TryParse(BirthdayString, out DateTime bDate) || bDate < DateTime.Today;
            bool isBirthdayToInvalid = !DateTime.TryParse(BirthdayStringTo, out DateTime bDateTo) || bDateTo < DateTime.Today;

            HasValidationErrors = isToBeforeFrom || isBirthdayInvalid || isBirthdayToInvalid;
        }

        public int Duration
        {
            get
            {
                return _duration;
            }
            set
            {
                _duration = value;
                NotifyOfPropertyChange(() => Duration);
            }
        }

        /// <summary>
        /// Also rebuilds AgendaRemarkTypeColour as "#" followed by the hex form of the type's
        /// Colour, after the type itself has been notified.
        /// </summary>
        public AgendaRemarkType SelectedAgendaRemarkType
        {
            get
            {
                return _selectedAgendaRemarkType;
            }
            set
            {
                _selectedAgendaRemarkType = value;
                NotifyOfPropertyChange(() => SelectedAgendaRemarkType);
                AgendaRemarkTypeColour = "#" + RGBManager.IntToHexString(_selectedAgendaRemarkType.Colour);
            }
        }

        public Visibility SelectRoomVisibility
        {
            get
            {
                return _selectRoomVisibility;
            }
            set
            {
                _selectRoomVisibility = value;
                NotifyOfPropertyChange(() => SelectRoomVisibility);
            }
        }

        public Visibility SelectPractitionerVisibility
        {
            get
            {
                return _selectPractitionerVisibility;
            }
            set
            {
                _selectPractitionerVisibility = value;
                NotifyOfPropertyChange(() => SelectPractitionerVisibility);
            }
        }

        public bool BlockAppointments
        {
            get
            {
                return _blockAppointment;
            }
            set
            {
                _blockAppointment = value;
                NotifyOfPropertyChange(() => BlockAppointments);
            }
        }
        #endregion Properties

        #region Methods
        /// <summary>
        /// Writes the practitioner's image to
        /// ApplicationData\SELRELIA\Images\&lt;IdEmployee&gt;.png and loads that file back as a WPF
        /// Image. A failed write is ignored, so a file left by an earlier write can still be
        /// loaded. If loading also fails, null is returned.
        /// </summary>
        public Image GetPractitionerImage()
        {
            if (_selectedPractitioner == null)
            {
                return null;
            }
            string ApplicationDataFolderPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            string filePath = ApplicationDataFolderPath + "\\SELRELIA\\Images\\" + _selectedPractitioner.IdEmployee.ToString() + ".png";
            try
            {
                ImageManager.SaveImageToPath(_selectedPractitioner.Image, ApplicationDataFolderPath + "\\SELRELIA\\Images", _selectedPractitioner.IdEmployee.ToString(), "png");
            } catch
            {

            }
            try
            {
                return ImageManager.GetWpfImageFromPath(filePath);
            }
            catch
            {
                // Null means no picture is shown.
                return null;
            }
        }

        public string Remark
        {
            get
            {
                return _remark;
            }
            set
            {
                _remark = value;
                NotifyOfPropertyChange(() => Remark);
            }
        }

        public void Close()
        {
            TryCloseAsync(false);
        }

        /// <summary>
        /// Sets _triggerSource before closing, so a live update that arrives while the dialog
        /// closes does not show the notice. Any exception is shown in an error view and the dialog
        /// stays open.
        /// </summary>
        public void Save()
        {
            try
            {
                if (CheckData())
                {
                    _triggerSource = true;
                    TryCloseAsync(true);
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ShowErrorView(ex);
            }
        }

        public void Loaded(object sender, EventArgs args)
        {
            (sender as TextBox).Focus();
        }

        /// <summary>
        /// Mouse-event overload with the same effect as Close().
        /// </summary>
        public void Close(object sender, MouseEventArgs args)
        {
            TryCloseAsync(false);
        }

        /// <summary>
        /// Rounds to the nearest quarter hour, with 8 minutes past a quarter as the last value that
        /// rounds down. For example, 10:08 becomes 10:00, 10:09 becomes 10:15 and 10:54 becomes
        /// 11:00. Seconds are kept, and rounding up can move into the next hour or day.
        /// </summary>
        public DateTime RoundTimeTo15(DateTime time)
        {
            int minutes = time.Minute % 15;
            if (minutes == 0)
                return time;
            if (minutes <= 8)
                return time.AddMinutes(-minutes);
            return time.AddMinutes(15 - minutes);
        }


        private bool _isPopupFromOpen;
        public bool IsPopupFromOpen
        {
            get { return _isPopupFromOpen; }
            set
            {
                _isPopupFromOpen = value;
                NotifyOfPropertyChange(() => IsPopupFromOpen);
            }
        }
        private bool _isPopupToOpen;
        public bool IsPopupToOpen
        {
            get { return _isPopupToOpen; }
            set
            {
                _isPopupToOpen = value;
                NotifyOfPropertyChange(() => IsPopupToOpen);
            }
        }
        /// <summary>
        /// Clearing timeChanged means that a later minute click closes the clock only after a new
        /// time has been set.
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

        private bool _isClockOpen;
        public bool IsClockOpen
        {
            get { return _isClockOpen; }
            set
            {
                _isClockOpen = value;
                NotifyOfPropertyChange(() => IsClockOpen);
            }
        }
        private bool _isSelectingMinutes;
        public bool IsSelectingMinutes
        {
            get { return _isSelectingMinutes; }
            set
            {
                _isSelectingMinutes = value;
                NotifyOfPropertyChange(() => IsSelectingMinutes);
            }
        }
        /// <summary>
        /// IsSelectingMinutes is reset through its field, so no change notification is raised for
        /// it.
        /// </summary>
        public void ToggleClockPopup()
        {
            timeChanged = false;
            IsClockOpen = !IsClockOpen;
            _isSelectingMinutes = false;
        }

        public void ToggleClockToPopup()
        {
            IsClockToOpen = !IsClockToOpen;
            timeChanged = false;
        }

        private bool _isClockToOpen;
        public bool IsClockToOpen
        {
            get { return _isClockToOpen; }
            set
            {
                _isClockToOpen = value;
                NotifyOfPropertyChange(() => IsClockToOpen);
            }
        }

        /// <summary>
        /// Recomputes Duration from the current times and turns both time boxes red when it is zero
        /// or negative, light blue otherwise. Both boxes must already have been captured by
        /// OnTextBoxFromLoaded and OnTextBoxToLoaded.
        /// </summary>
        public void SelectedTimeChanged(object sender, EventArgs args)
        {
            Duration = GetDuration(SelectedTime, SelectedTimeTo);

            if(Duration <= 0)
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

        /// <summary>
        /// Captured from the view's load events so their border colours can be set directly.
        /// </summary>
        private TextBox _textboxFrom;
        private TextBox _textboxTo;
        public void OnTextBoxFromLoaded(object sender)
        {
            _textboxFrom = sender as TextBox;
        }

        public void OnTextBoxToLoaded(object sender)
        {
            _textboxTo = sender as TextBox;
        }

        /// <summary>
        /// Closes both clocks only when the clock is on its minutes face and a time has been set
        /// since the last toggle. A click on the hours face leaves them open.
        /// </summary>
        public void ClockPicker_MouseLeftButtonDown(object sender, EventArgs args)
        {
            if ((sender as MaterialDesignThemes.Wpf.Clock).DisplayMode == ClockDisplayMode.Minutes && timeChanged)
            {
                IsClockOpen = false;
                IsClockToOpen = false;
                timeChanged = false;
            }
        }

        /// <summary>
        /// Gives whole minutes, truncated toward zero, and the date parts count as well. For
        /// example, 09:00 to 10:30 gives 90 and 10:30 to 09:00 gives -90.
        /// </summary>
        public int GetDuration(DateTime from, DateTime to)
        {
            return (int)(to - from).TotalMinutes;
        }

        /// <summary>
        /// Only digits, dots and slashes pass: "12.03" passes, "12-03" is rejected, and empty text
        /// passes.
        /// </summary>
        private bool IsTextAllowed(string text)
        {
            var regex = new Regex("[^.0-9/]+"); //regex that matches disallowed text
            return !regex.IsMatch(text);
        }

        public void DatePicker_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Marking the event handled drops the typed characters before they reach the date box.
            e.Handled = !IsTextAllowed(e.Text);
        }

        /// <summary>
        /// Moves To to From plus Duration and then rounds it. For example, 09:00 with Duration 50
        /// gives 09:50, which is rounded to 09:45. Duration itself is not updated to match.
        /// </summary>
        public void DurationChanged(object sender, EventArgs args)
        {
            SelectedTimeTo = SelectedTime.AddMinutes(Duration);
        }

        public void OpenCalendar()
        {
            IsCalendarOpen = !IsCalendarOpen;
        }

        public void OpenCalendarTo()
        {
            IsCalendarToOpen = !IsCalendarToOpen;
        }


        /// <summary>
        /// Closes the calendar and writes the chosen date as dd.MM.yyyy text. With no selection the
        /// text becomes null, which leaves the border unchanged and fails Validate. CalendarLoaded
        /// must have run first.
        /// </summary>
        public void SelectedDatesChanged()
        {
            IsCalendarOpen = false;
            BirthdayString = CalendarDateOn.SelectedDate?.ToString("dd.MM.yyyy");
        }

        public void SelectedDatesToChanged()
        {
            IsCalendarToOpen = false;
            BirthdayStringTo = CalendarDateToOn.SelectedDate?.ToString("dd.MM.yyyy");
        }

        public void CalendarLoaded(object sender, EventArgs args)
        {
            CalendarDateOn = (sender as Calendar);
        }

        public void CalendarToLoaded(object sender, EventArgs args)
        {
            CalendarDateToOn = (sender as Calendar);
        }

        /// <summary>
        /// Sets the text to today's date, which passes the not-before-today check in Validate as
        /// long as the current culture parses dd.MM.yyyy.
        /// </summary>
        public void ResetCalendar()
        {
            BirthdayString = DateTime.Today.ToString("dd.MM.yyyy");
            IsCalendarOpen = false;
        }

        public void ResetCalendarTo()
        {
            BirthdayStringTo = DateTime.Today.ToString("dd.MM.yyyy");
            IsCalendarToOpen = false;
        }

        /// <summary>
        /// Checks run in order and stop at the first failure with a warning: practitioner, remark
        /// type, then From strictly before To. Room, dates and HasValidationErrors are not checked
        /// here.
        /// </summary>
        public bool CheckData()
        {
            if (SelectedPractitioner == null)
            {
                DisplayInfoHelper.ShowShortInfoMessage(SELRELIA.Translations.Resources.pleaseSelectPractitioner, true, InfoType.Warning);
                return false;
            }
            if (SelectedAgendaRemarkType == null)
            {
                DisplayInfoHelper.ShowShortInfoMessage(SELRELIA.Translations.Resources.pleaseSelectTreatment, true, InfoType.Warning);
                return false;
            }
            if (SelectedTime >= SelectedTimeTo)
            {
                DisplayInfoHelper.ShowShortInfoMessage(SELRELIA.Translations.Resources.selectedTimeIsWrong, true, InfoType.Warning);
                return false;
            }
            return true;
        }
        #endregion Methods
    }
}

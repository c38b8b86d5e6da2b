/*
 * Edits one practitioner working time in a dialog, as a new single entry, a new repeating series
 * or a change to an existing one. The constructor picks New or Edit from whether a
 * PractitionerWorkingTime was passed and fills the dates, times and room. Initial then loads the
 * repeat patterns from SharedData. The view binds to the date strings, the calendar and clock
 * popups and the option flags. Save validates the room and times, copies ids and dates into Pwt
 * and, when repeating is checked, into a WorkingTimeHeader, then calls the matching endpoint and
 * closes with true. DateString and DateToString are the single source of the from and to dates:
 * their setters recolour the borders, and Save parses them.
 */
using PelleZo;
using System;
using System.Windows;
using SELRELIA.Library;
using SELRELIA.Library.Api;
using System.Collections.Generic;
using Caliburn.Micro;
using PelleZo.ApiResponse;
using SELRELIA.Library.Utils;
using System.Globalization;
using Microsoft.IdentityModel.Tokens;
using PelleZo.ApiRequest;
using static SELRELIA.CommonViews.ViewModels.ApplyWorkingTimeViewModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using SELRELIA.Library.Classes;
using System.Text.RegularExpressions;
using SELRELIA.CommonViews.Common;



namespace SELRELIA.CommonViews.ViewModels
{
    public class ApplyWorkingTimeViewModel : Screen
    {
        /// <summary>
        /// New when the constructor got no working time, Edit otherwise. Save uses it to choose
        /// Insert or Repeat against Update or EditRepeatingWorkingTime, and a New repeat always
        /// gets a fresh header.
        /// </summary>
        public enum Mode
        {
            New,
            Edit
        }

        public Mode mode { get; set; }

        private string _idEmployee;
        private string _idClinic;

        /// <summary>
        /// Backs RepeatChecked, which decides whether Save sends a header with a repeat pattern or
        /// only the single working time. SetEditDate sets it when the loaded entry has a header id.
        /// </summary>
        private bool _repeatChecked = false;

        /// <summary>
        /// Rebuilt on every Save that gets past the room and time checks; only the repeat path
        /// fills it and sends it.
        /// </summary>
        public PelleZo.ApiRequest.RepeatWorkingTimeRequest request;

        /// <summary>
        /// Rooms becomes a new bindable collection holding the given Room objects. Mode, dates and
        /// room are set before Initial fills RepeatingTimes. In Edit mode SetEditDate is not
        /// awaited, so Initial runs as soon as SetEditDate first yields at its header fetch. The
        /// search of RepeatingTimes after that fetch relies on Initial having run by then.
        /// </summary>
        public ApplyWorkingTimeViewModel(EndpointFactory endpointFactory, DateTime date, List<Room> rooms, string idDefaultRoom, string idClinic, string IdEmployee, PractitionerWorkingTime pwt)
        {
            _endpointFactory = endpointFactory;
            _idEmployee = IdEmployee;
            _idClinic = idClinic;
            Rooms = new BindableCollection<Room>(rooms);
            Pwt = pwt;

            // New-mode defaults. For example, a date at 08:00 gives an entry from 08:00 to 10:00,
            // the German weekday name as title, and an end date thirty days later for a possible
            // repeat.
            if (pwt == null)
            {
                DateString = date.ToString("dd.MM.yyyy");
                mode = Mode.New;
                Pwt = new PractitionerWorkingTime();
                DateToString = date.AddDays(30).ToString("dd.MM.yyyy");
                Pwt.Title = date.ToString("dddd", new CultureInfo("de-DE"));
                Pwt.TimeFrom = date;
                Pwt.TimeTo = date.AddHours(2);
                // FirstOrDefault leaves SelectedRoom null when no room has idDefaultRoom; Save
                // then stops with the select-room warning.
                SelectedRoom = rooms.Where(r => r.IdRoom == idDefaultRoom).FirstOrDefault();
            }
            else
            {
                mode = Mode.Edit;
                SetEditDate();
            }

            Initial();
        }

        private EndpointFactory _endpointFactory { get; set; }

        private WorkingTimeHeader header;

        public WorkingTimeHeader Header
        {
            get { return header; }
            set
            {
                header = value;
                NotifyOfPropertyChange(() => Header);
            }
        }

        private PractitionerWorkingTime pwt;

        public PractitionerWorkingTime Pwt
        {
            get { return pwt; }
            set
            {
                pwt = value;
                NotifyOfPropertyChange(() => Pwt);
            }
        }

        /// <summary>
        /// Interval count for a repeat, sent by Save as Header.Step. Save resets it to 1 for
        /// Option1 to Option3, so only Option4 keeps a value other than 1. In Edit mode it is
        /// loaded from the header.
        /// </summary>
        private int _step = 1;

        public int Step
        {
            get
            {
                return _step;
            }
            set
            {
                _step = value;
                NotifyOfPropertyChange(() => Step);
            }
        }

        public bool RepeatChecked
        {
            get
            {
                return _repeatChecked;
            }
            set
            {
                _repeatChecked = value;
                NotifyOfPropertyChange(() => RepeatChecked);
            }
        }

        /// <summary>
        /// Save decides by RepeatChecked alone; this flag only feeds the view.
        /// </summary>
        private bool _noRepeatChecked = true;

        public bool NoRepeatChecked
        {
            get
            {
                return _noRepeatChecked;
            }
            set
            {
                _noRepeatChecked = value;
                NotifyOfPropertyChange(() => NoRepeatChecked);
            }
        }

        /// <summary>
        /// Option1 to Option4 choose the repeat pattern, and Option1 starts true so a new repeat
        /// has a pattern. Save tests Option4 first, then 1, 2 and 3, so Option4 wins even while
        /// another flag is still true.
        /// </summary>
        private bool _option1 = true;

        public bool Option1
        {
            get
            {
                return _option1;
            }
            set
            {
                _option1 = value;
                NotifyOfPropertyChange(() => Option1);
            }
        }

        private bool _option2 = false;

        public bool Option2
        {
            get
            {
                return _option2;
            }
            set
            {
                _option2 = value;
                NotifyOfPropertyChange(() => Option2);
            }
        }

        private bool _option3 = false;

        public bool Option3
        {
            get
            {
                return _option3;
            }
            set
            {
                _option3 = value;
                NotifyOfPropertyChange(() => Option3);
            }
        }

        private bool _option4 = false;

        public bool Option4
        {
            get
            {
                return _option4;
            }
            set
            {
                _option4 = value;
                NotifyOfPropertyChange(() => Option4);
            }
        }

        private DateTime _selectedDateFrom;

        public DateTime SelectedDateFrom
        {
            get
            {
                return _selectedDateFrom;
            }
            set
            {
                _selectedDateFrom = value;
                NotifyOfPropertyChange(() => SelectedDateFrom);
            }
        }

        private DateTime _selectedDateTo;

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

        /// <summary>
        /// Copies the shared list of repeat patterns into RepeatingTimes and preselects the first;
        /// with an empty list SelectedRepeatingTime stays null. There is no await, so the method
        /// completes synchronously. Any exception is shown in the error view and not passed to the
        /// caller.
        /// </summary>
        public async Task Initial()
        {
            try
            {
                RepeatingTimes = new BindableCollection<RepeatingTime>(SELRELIA.Library.Classes.SharedData.RepeatingTimes);
                if (RepeatingTimes.Any())
                {
                    SelectedRepeatingTime = RepeatingTimes[0];
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ShowErrorView(ex);
            }
        }

        /// <summary>
        /// Checks run in order: room chosen, then time range, then, for repeats, the title. Each
        /// failure shows a warning and returns without closing. Any exception from parsing or from
        /// the endpoint is shown in the error view, and the dialog stays open.
        /// </summary>
        public async Task Save(object sender, EventArgs args)
        {
            try
            {
                if (SelectedRoom == null)
                {
                    DisplayInfoHelper.ShowShortInfoMessage(Translations.Resources.selectRoom, true, InfoType.Warning);
                    return;
                }
                if (Pwt == null)
                {
                    return;
                }
                // A TimeTo of exactly midnight counts as the end of the day and becomes midnight
                // after TimeFrom's date, so 18:00 to 00:00 ends at 00:00 of the next day; this
                // path skips the order check. Otherwise a TimeFrom later than TimeTo is rejected,
                // while equal times pass.
                if (Pwt.TimeTo.TimeOfDay.ToString() == "00:00:00")
                {
                    Pwt.TimeTo = Pwt.TimeFrom.Date.AddDays(1);
                }
                else
                {
                    if (Pwt.TimeFrom > Pwt.TimeTo)
                    {
                        DisplayInfoHelper.ShowShortInfoMessage(Translations.Resources.incorrectTimeInterval, true, InfoType.Warning);
                        return;
                    }
                }

                request = new RepeatWorkingTimeRequest();

                // Both timestamps are set to now on every save, in Edit mode too. Pwt.Date comes
                // from DateString; if the parse yields no value, .Value throws and control goes to
                // the catch.
                Pwt.EntryDate = DateTime.Now;
                Pwt.ModificationDate = DateTime.Now;
                Pwt.Date = DateManager.ParseDate(DateString).Value;
                Pwt.IdClinic = _idClinic;
                Pwt.IdEmployee = _idEmployee;
                Pwt.IdRoom = SelectedRoom.IdRoom;

                if (RepeatChecked)
                {
                    if (string.IsNullOrEmpty(Pwt.Title))
                    {
                        DisplayInfoHelper.ShowShortInfoMessage(Translations.Resources.enterWorkingTimeTitle, true, InfoType.Warning);
                        return;
                    }

                    // In Edit mode with a loaded header the same object is reused, so whatever
                    // GetHeaderById returned on it goes to EditRepeatingWorkingTime. A New repeat
                    // always builds a fresh header.
                    if (mode == Mode.New || Header == null)
                    {
                        Header = new WorkingTimeHeader();
                    }

                    Header.Title = Pwt.Title;
                    Header.Remark = Pwt.Remark;
                    Header.IdClinic = _idClinic;
                    Header.IdEmployee = _idEmployee;

                    // Option4 takes the id from the selected pattern and keeps Step; a null
                    // SelectedRepeatingTime throws here and lands in the catch. Options 1 to 3
                    // send ids 1 to 3 with Step forced to 1. If no option is set, IdRepeatingTime
                    // keeps its previous value.
                    if (Option4)
                    {
                        Header.IdRepeatingTime = SelectedRepeatingTime.IdRepeatingTime;
                    }
                    else if (Option1)
                    {
                        Header.IdRepeatingTime = 1;
                        Step = 1;
                    }
                    else if (Option2)
                    {
                        Header.IdRepeatingTime = 2;
                        Step = 1;
                    }
                    else if (Option3)
                    {
                        Header.IdRepeatingTime = 3;
                        Step = 1;
                    }

                    Header.Step = Step;
                    Header.EntryDate = DateTime.Now;
                    // Both ends of the series are parsed from the text fields, so an end date that
                    // does not parse aborts the save through the catch.
                    Header.DateFrom = DateManager.ParseDate(DateString).Value;
                    Header.DateTo = DateManager.ParseDate(DateToString).Value;
                    request.WorkingTime = Pwt;
                    request.Header = Header;

                    if (mode == Mode.New)
                    {
                        await _endpointFactory.PractitionerWorkingTimeEndpoint.Repeat(request);
                    }
                    else
                    {
                        await _endpointFactory.PractitionerWorkingTimeEndpoint.EditRepeatingWorkingTime(request);
                    }
                    // The return keeps the single-entry Insert or Update below from also running
                    // for a repeat.
                    await TryCloseAsync(true);
                    return;
                }

                // Without a repeat only Pwt is sent: inserted in New mode, updated in Edit mode.
                if (mode == Mode.New)
                {
                    await _endpointFactory.PractitionerWorkingTimeEndpoint.Insert(Pwt);
                }
                else
                {
                    await _endpointFactory.PractitionerWorkingTimeEndpoint.Update(Pwt);
                }

                await TryCloseAsync(true);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ShowErrorView(ex);
            }
        }

        private string _dateString = "";
        private string _dateToString = "";
        private string _dateText;

        /// <summary>
        /// Marking the routed event handled stops it from bubbling further; the dialog then closes
        /// with a false result, and the close task is not awaited.
        /// </summary>
        public async Task Close(object sender, RoutedEventArgs args)
        {
            args.Handled = true;
            TryCloseAsync(false);
        }

        /// <summary>
        /// The regex matches one or more characters outside 0-9, and a match sets Handled, which
        /// drops the input. So "7" is accepted, while "7a" or "-" is rejected.
        /// </summary>
        public void NumberValidationTextBox(object sender, TextCompositionEventArgs e)
        {
            Regex regex = new Regex("[^0-9]+");
            e.Handled = regex.IsMatch(e.Text);
        }

        /// <summary>
        /// Rounds to the nearest quarter hour from the minute remainder. 10:07 (remainder 7) and
        /// 10:08 (remainder 8) go down to 10:00, while 10:09 goes up 6 minutes to 10:15. Seconds
        /// are kept, and 23:55 rounds up to 00:00 of the next day.
        /// </summary>
        public System.DateTime RoundTimeTo15(System.DateTime time)
        {
            int minutes = time.Minute % 15;
            if (minutes == 0)
            {
                return time;
            }
            else
            {
                if (minutes <= 8)
                {
                    return time.AddMinutes(-minutes);
                }
                else
                {
                    return time.AddMinutes(15 - minutes);
                }
            }
        }

        /// <summary>
        /// Snaps both ends after the clock changes them. The order of TimeFrom and TimeTo is
        /// checked only later, in Save.
        /// </summary>
        public void SelectedTimeChanged()
        {
            Pwt.TimeFrom = RoundTimeTo15(Pwt.TimeFrom);
            Pwt.TimeTo = RoundTimeTo15(Pwt.TimeTo);
        }

        #region Date Selection

        /// <summary>
        /// Restores the dialog from an existing entry. Without a header id it shows the entry's
        /// date and a default end thirty days later. With one it loads the header and takes the
        /// step, pattern and date range from it. A pattern id missing from RepeatingTimes leaves
        /// SelectedRepeatingTime null, and a failed header fetch goes to the error view.
        /// </summary>
        public async Task SetEditDate()
        {
            try
            {
                // FirstOrDefault leaves no room selected if the entry's room is not in Rooms.
                SelectedRoom = Rooms.Where(r => r.IdRoom == Pwt.IdRoom).FirstOrDefault();

                if (Pwt.IdWorkingTimeHeader.IsNullOrEmpty())
                {
                    DateString = Pwt.Date.ToString("dd.MM.yyyy");
                    DateTime dat = DateManager.ParseDate(DateString).Value;
                    dat = dat.AddDays(30);
                    DateToString = dat.ToString("dd.MM.yyyy");
                    NoRepeatChecked = true;
                }
                else
                {
                    RepeatChecked = true;
                    Header = await _endpointFactory.PractitionerWorkingTimeEndpoint.GetHeaderById(Pwt.IdWorkingTimeHeader);
                    Step = Header.Step;
                    SelectedRepeatingTime = RepeatingTimes.Where(rt => rt.IdRepeatingTime == header.IdRepeatingTime).FirstOrDefault();
                    DateString = Header.DateFrom.ToString("dd.MM.yyyy");
                    DateToString = Header.DateTo.ToString("dd.MM.yyyy");

                    // A step other than 1 can only come from the custom option, so it selects
                    // Option4 whatever the id; with step 1 ids 1 to 3 pick Option1 to Option3
                    // and any other id picks Option4.
                    if (Step == 1)
                    {
                        if (Header.IdRepeatingTime == 1)
                        {
                            Option1 = true;
                        }
                        else if (Header.IdRepeatingTime == 2)
                        {
                            Option2 = true;
                        }
                        else if (Header.IdRepeatingTime == 3)
                        {
                            Option3 = true;
                        }
                        else
                        {
                            Option4 = true;
                        }
                    }
                    else
                    {
                        Option4 = true;
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ShowErrorView(ex);
            }
        }

        /// <summary>
        /// SelectedRoom and SelectedRepeatingTime raise no change notification, so this class does
        /// not push values set from code to the view.
        /// </summary>
        public BindableCollection<Room> Rooms { get; set; }

        public BindableCollection<RepeatingTime> RepeatingTimes { get; set; }

        public Room SelectedRoom { get; set; }

        public RepeatingTime SelectedRepeatingTime { get; set; }

        #region Date From

        #region DateText

        /// <summary>
        /// German weekday name of DateString, recomputed on every read; DateString's setter raises
        /// the change. Reading it while DateString does not parse throws, since .Value has nothing
        /// to return.
        /// </summary>
        public string DateText
        {
            get
            {
                var date = DateManager.ParseDate(DateString);
                var dateText = date.Value.ToString("dddd", new CultureInfo("de-DE"));
                return dateText;
            }
            set
            {
                _dateText = value;
                NotifyOfPropertyChange(() => DateText);
            }
        }

        #endregion

        #region Calendar From

        private SolidColorBrush _dateBorder;

        /// <summary>
        /// Any colour other than LightBlue counts as an error border and sets IsBorderRed. Both
        /// changes are raised together so bindings on either stay in step.
        /// </summary>
        public SolidColorBrush DateBorder
        {
            get { return _dateBorder; }
            set
            {
                _dateBorder = value;

                if (value.Color == new SolidColorBrush(Colors.LightBlue).Color)
                {
                    IsBorderRed = false;
                }
                else
                {
                    IsBorderRed = true;
                }

                NotifyOfPropertyChange(() => DateBorder);
                NotifyOfPropertyChange(() => IsBorderRed);
            }
        }

        private bool _isBorderRed;

        public bool IsBorderRed
        {
            get { return _isBorderRed; }

            set
            {
                _isBorderRed = value;
                NotifyOfPropertyChange(() => IsBorderRed);
            }
        }

        /// <summary>
        /// Recolours only for plausible lengths. Ten characters (the dd.MM.yyyy form) or eight are
        /// test-parsed with DateTime.TryParse in the current culture, giving blue or red. Shorter
        /// input, including empty, and nine characters go red at once. Null or more than ten
        /// characters leave the border as it was.
        /// </summary>
        public string DateString
        {
            get
            {
                return _dateString;
            }
            set
            {
                _dateString = value;

                if (!value.IsNullOrEmpty() && (value.Length == 8 || value.Length == 10))
                {
                    DateBorder = DateTime.TryParse(DateString, out _)
                        ? new SolidColorBrush(Colors.LightBlue)
                        : new SolidColorBrush(Colors.Red);
                }
                else if (value != null && (value.Length < 8 || value.Length == 9))
                {
                    DateBorder = new SolidColorBrush(Colors.Red);
                }

                NotifyOfPropertyChange(() => DateString);
                NotifyOfPropertyChange(() => DateText);
            }
        }

        private bool _IsCalendarOpen;

        public bool IsCalendarOpen
        {
            get { return _IsCalendarOpen; }
            set
            {
                _IsCalendarOpen = value;
                NotifyOfPropertyChange(() => IsCalendarOpen);
            }
        }

        private System.Windows.Controls.Calendar _CalendarDateOn = null;

        public System.Windows.Controls.Calendar CalendarDateOn
        {
            get { return _CalendarDateOn; }
            set
            {
                _CalendarDateOn = value;
                NotifyOfPropertyChange(() => CalendarDateOn);
            }
        }

        public void OpenCalendar()
        {
            IsCalendarOpen = !IsCalendarOpen;
        }

        /// <summary>
        /// Closes the popup first, then writes the picked date. With no selection DateString
        /// becomes null, and the border stays unchanged.
        /// </summary>
        public async void SelectedDatesChanged()
        {
            IsCalendarOpen = false;
            DateString = CalendarDateOn.SelectedDate?.ToString("dd.MM.yyyy");
        }

        /// <summary>
        /// Keeps the calendar control that raised Loaded so SelectedDatesChanged can read its
        /// selection; a sender of another type leaves it null.
        /// </summary>
        public void CalendarLoaded(object sender, EventArgs args)
        {
            CalendarDateOn = sender as System.Windows.Controls.Calendar;
        }

        /// <summary>
        /// Sets the from date to today and closes the popup; the calendar's own selection is not
        /// touched here.
        /// </summary>
        public void ResetCalendar()
        {
            DateString = DateTime.Today.ToString("dd.MM.yyyy");
            IsCalendarOpen = false;
        }

        #endregion

        #endregion

        #region Date To

        #region DateText

        /// <summary>
        /// Same length rules as DateString, but it colours DateToBorder and raises no DateText
        /// change.
        /// </summary>
        public string DateToString
        {
            get
            {
                return _dateToString;
            }
            set
            {
                _dateToString = value;
                if (!value.IsNullOrEmpty() && (value.Length == 8 || value.Length == 10))
                {
                    DateToBorder = DateTime.TryParse(DateToString, out _)
                        ? new SolidColorBrush(Colors.LightBlue)
                        : new SolidColorBrush(Colors.Red);
                }
                else if (value != null && (value.Length < 8 || value.Length == 9))
                {
                    DateToBorder = new SolidColorBrush(Colors.Red);
                }

                NotifyOfPropertyChange(() => DateToString);
            }
        }

        #endregion

        #region Calendar To

        private SolidColorBrush _dateToBorder;

        /// <summary>
        /// Mirror of DateBorder for the end date, driving IsBorderToRed.
        /// </summary>
        public SolidColorBrush DateToBorder
        {
            get { return _dateToBorder; }
            set
            {
                _dateToBorder = value;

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

        private bool _isBorderToRed;

        public bool IsBorderToRed
        {
            get { return _isBorderToRed; }

            set
            {
                _isBorderToRed = value;
                NotifyOfPropertyChange(() => IsBorderToRed);
            }
        }

        private bool _IsCalendarToOpen;

        public bool IsCalendarToOpen
        {
            get { return _IsCalendarToOpen; }
            set
            {
                _IsCalendarToOpen = value;
                NotifyOfPropertyChange(() => IsCalendarToOpen);
            }
        }

        private System.Windows.Controls.Calendar _CalendarDateToOn = null;

        public System.Windows.Controls.Calendar CalendarDateToOn
        {
            get { return _CalendarDateToOn; }
            set
            {
                _CalendarDateToOn = value;
                NotifyOfPropertyChange(() => CalendarDateToOn);
            }
        }

        public void OpenCalendarTo()
        {
            IsCalendarToOpen = !IsCalendarToOpen;
        }

        /// <summary>
        /// End-date counterpart of SelectedDatesChanged; a null selection leaves DateToString null
        /// and its border unchanged.
        /// </summary>
        public async void SelectedDatesToChanged()
        {
            IsCalendarToOpen = false;
            DateToString = CalendarDateToOn.SelectedDate?.ToString("dd.MM.yyyy");
        }

        public void CalendarToLoaded(object sender, EventArgs args)
        {
            CalendarDateToOn = sender as System.Windows.Controls.Calendar;
        }

        /// <summary>
        /// Sets the end date to today and closes its popup.
        /// </summary>
        public void ResetCalendarTo()
        {
            DateToString = DateTime.Today.ToString("dd.MM.yyyy");
            IsCalendarToOpen = false;
        }

        #endregion

        #endregion

        #endregion

        #region Time Selection

        #region Clock From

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

        /// <summary>
        /// Toggles rather than opens, so a second click closes the popup again.
        /// </summary>
        public void ToggleClockPopup()
        {
            IsClockOpen = !IsClockOpen;
        }
        #endregion

        #region Clock To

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

        public void ToggleClockToPopup()
        {
            IsClockToOpen = !IsClockToOpen;
        }
        #endregion

        #region Both Clocks

        /// <summary>
        /// Closes both clock popups when the click arrives while the clock is in minutes display
        /// mode; clicks in hour mode leave them open.
        /// </summary>
        public void ClockPicker_MouseLeftButtonDown(object sender, EventArgs args)
        {
            if ((sender as MaterialDesignThemes.Wpf.Clock).DisplayMode == MaterialDesignThemes.Wpf.ClockDisplayMode.Minutes)
            {
                IsClockOpen = false;
                IsClockToOpen = false;
            }
        }

        TextBox _textboxFrom;
        TextBox _textboxTo;

        public void OnTextBoxFromLoaded(object sender)
        {

        }

        public void OnTextBoxToLoaded(object sender)
        {

        }
        #endregion

        #endregion
    }
}

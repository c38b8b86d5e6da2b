/*
 * Drives one appointment or agenda-remark block on the weekly agenda grid. It turns the item's
 * date and times into a grid cell, lets the user drag or stretch the block with the mouse, snaps
 * it to whole 15-minute rows on release, and saves the changed times, room, date and practitioner
 * through the agenda view model. Each day/room column of the working grid is split into twelve
 * sub-columns. The static OccupationList records which blocks sit in each day/room column, so
 * overlapping blocks are packed side by side at half, third or quarter width and widened again
 * when one leaves. Mouse down snapshots the item and its position, mouse move shows a cursor and a
 * delayed details popup or shifts the block, and mouse up places it and saves only when its
 * serialized form differs from the snapshot. The agenda view model sits in a static property, so
 * all instances share whichever one was assigned last.
 */
using Caliburn.Micro;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using AgendaWpf.Views;
using System.IO;
using ColourManager;
using PelleZo.ApiResponse;
using SELRELIA.Library.Classes;
using SELRELIA.Library.Api;
using SELRELIA.Library.Utils;
using SELRELIA.CommonViews.Common;
using SELRELIA.CommonViews.Message;
using System.Windows.Threading;
using SELRELIA.Library.Services;
using SELRELIA.Translations;
using Control = System.Windows.Controls.Control;
using Panel = System.Windows.Controls.Panel;
using System.Runtime.Serialization.Json;
using Newtonsoft.Json;

namespace AgendaWpf.ViewModels
{
    /// <summary>
    /// A Caliburn.Micro Screen, so every property setter below raises a change notification that
    /// the bound AppointmentView reads.
    /// </summary>
    public class AppointmentViewModel : Screen
    {
        /// <summary>
        /// Static, so one value is shared by every block; the IsAppSelected getter recomputes it
        /// from CurrentAppVM on each read.
        /// </summary>
        private static bool _isAppSelected = false;
        /// <summary>
        /// Defaults only; the item constructors overwrite RowSpan from the item's times and
        /// ColumnSpan with the full SubColumnsNum. The AgendaViewModel-only constructor uses the
        /// default 5 rows for a 90 px height.
        /// </summary>
        int _rowSpan = 5;
        int _columnSpan = 5;
        /// <summary>
        /// Number of sub-columns in each day/room column. Column is counted in these, so Column /
        /// 12 is the day/room column index and Column % 12 the offset inside it; widths 12, 6, 4
        /// and 3 mean one, two, three or four blocks sharing a slot.
        /// </summary>
        int _subColumnsNum = 12;
        /// <summary>
        /// Pixel height of one grid row; a row is 15 minutes (see ConvertToTimeStart), so one hour
        /// is 72 px.
        /// </summary>
        int _heightOfRow = 18;
        int _zIndex = 1;
        int _column;
        int _row;
        /// <summary>
        /// Position and spans captured at mouse down or through SavePositions; every rejected move
        /// or blocked drop restores these four values.
        /// </summary>
        public int ColumnOld = 0;
        public int RowOld = 0;
        public int RowSpanOld = 1;
        public int ColumnSpanOld = 5;
        public bool IsAppointment { get; set; }
        /// <summary>
        /// Set when a block could not be fitted (too many neighbours, or a blocked area while
        /// adding); OpenEditAppointmentView checks it before putting a replacement view on the
        /// grid.
        /// </summary>
        public bool ShouldBeDestroyed = false;
        int _room;
        bool _resizedIntoSharedArea = false;
        double _heightOfAppointment;
        double _oldHeightValue;
        SolidColorBrush _bgColor;
        /// <summary>
        /// anchorPoint is the previous pointer position in WorkingGrid coordinates while moving,
        /// startPoint the previous one while resizing, currentPoint the latest one in WorkingGrid
        /// coordinates, gridPoint the same pointer relative to the block's own grid, and nextPoint
        /// the latest one used by resizing. currentPoint minus gridPoint is the block's top-left
        /// corner in the working grid.
        /// </summary>
        Point anchorPoint;
        Point currentPoint;
        Point startPoint;
        Point gridPoint;
        Point nextPoint;
        TranslateTransform _actualRenderTransform;
        bool isInDrag = false;
        Grid _currentGrid;
        /// <summary>
        /// Static: shared by all instances and replaced by whichever constructor assigned it last.
        /// </summary>
        static AgendaViewModel _agendaVM;
        Cursor _currentCursor;
        AppointmentViewModel _currentAppVM;
        /// <summary>
        /// Occupied rows as "start-end" with the end exclusive; ProccessAppointment parses this
        /// text back to detect overlaps. Row 36 with RowSpan 4 gives "36-40".
        /// </summary>
        string _intervals;
        Appointment _appointment;
        /// <summary>
        /// Clone taken at mouse down; after the drop it is compared with the live item to decide
        /// whether an update is sent.
        /// </summary>
        public Appointment SelectedAppointment;

        AgendaRemark _agendaRemark;
        public AgendaRemark SelectedAgendaRemark;

        string _appointmentText;
        bool _isToday;
        Employee _practitioner;
        Clinic _clinic;
        Room _curRoom;
        public AgendaViewModel.ViewType ViewType;
        SolidColorBrush _textColor;
        public List<PersonContact> PersonContacts { get; set; }
        public enum ProcessType
        {
            Adding,
            Moving,
        }
        /// <summary>
        /// Updated from SetHitType only while no drag runs, so the cursor chosen on hover stays
        /// fixed for the whole drag and decides between moving and resizing.
        /// </summary>
        HitType MouseHitType = HitType.None;

        private Visibility _isPatientInClinic = Visibility.Hidden;
        private string _patientInClinicText = Resources.patientInHouse;
        /// <summary>
        /// Blocks that share this block's rows in the same day/room column. The ...ShareInterval
        /// methods link them in both directions, and RestoreAppointmentWidths uses the list to
        /// widen the others when this block leaves.
        /// </summary>
        List<AppointmentViewModel> SharedIntervalApps = new List<AppointmentViewModel>();

        /// <summary>
        /// Each instance owns its view; the Column, Row and span setters write attached Grid
        /// properties straight onto it.
        /// </summary>
        public AppointmentView appView = new AppointmentView();
        private Visibility _remarkStarVisible = Visibility.Collapsed;
        private Visibility _infoMarkVisible = Visibility.Collapsed;

        /// <summary>
        /// Mouse down switches this to Moving. A blocked placement then reverts the position, while
        /// a block still in Adding is deleted instead (see CalculatePlaceInGrid).
        /// </summary>
        public ProcessType ActionType = ProcessType.Adding;

        private string _practColor;

        public enum AppState
        {
            Proccessed,
            NotProccessed,
            InEligable
        }

        public enum MessageType
        {
            Sms,
            Email
        }

        AgendaViewModel.Mode Mode;

        private LiveUpdateService _liveUpdateService;
        private EndpointFactory _endpointFactory;
        private Employee_Clinic PractitionerClinic;
        /// <summary>
        /// Created on the first hover over the block and discarded on mouse leave or when it fires,
        /// so each new hover starts a fresh 1.2 s wait.
        /// </summary>
        private DispatcherTimer hoverTimer;
        private Visibility _reminderSentVisibility = Visibility.Hidden;
        public AppointmentViewModel(AgendaViewModel agendaVM, object app, AgendaViewModel.Mode mode, AgendaViewModel.ViewType viewType)
        {
            try
            {
                ViewType = viewType;
                Mode = mode;
                AgendaVM = agendaVM;
                if (viewType == AgendaViewModel.ViewType.Appointment)
                {
                    AppointmentConstructor(app, mode);
                }
                else
                {
                    AgendaRemarkConstructor(app, mode);
                }
                // The item constructors store the raw DayOfWeek, which counts from Sunday = 0;
                // this step makes the day index Monday-first, so Sunday becomes 6 and Wednesday
                // (3) becomes 2.
                if (Column == 0)
                    Column = 6;
                else
                    Column--;
                ViewModelBinder.Bind(this, appView, null);
                appView.VerticalAlignment = VerticalAlignment.Top;

                // The day/room column index is dayIndex * NumberOfRooms + Room. With three rooms,
                // Wednesday in room 1 gives 2 * 3 + 1 = 7, and a block alone there gets Column 7 *
                // 12 = 84.
                CalculatePlaceInGrid(Column * AgendaVM.NumberOfRooms + Room, Row);
                PlaceControlInGrid(this);
                // Subscribed only while the view is shown, so an item that a reload clears from
                // the grid is not kept alive by the static event.
                appView.Loaded += (s, e) => SharedData.ReloadPerson += SharedData_ReloadPerson;
                appView.Unloaded += (s, e) => SharedData.ReloadPerson -= SharedData_ReloadPerson;

                // Kept for the edit dialogs, which receive it as a constructor argument.
                _liveUpdateService = agendaVM.liveUpdateService;
            }
            catch (Exception ex)
            {
                // Construction errors are shown rather than rethrown, so the caller still gets an
                // instance, possibly only partly set up.
                SELRELIA.CommonViews.Common.ExceptionHelper.ShowErrorView(ex);
            }
        }

        /// <summary>
        /// Handler for the shared person-reload event: swaps in the reloaded person when it is this
        /// appointment's patient. Remark blocks have no appointment and ignore the event.
        /// </summary>
        private void SharedData_ReloadPerson(List<Person> people, Person person)
        {
            if (_appointment != null)
            {
                if (_appointment.Person.IdPerson == person.IdPerson)
                {
                    _appointment.Person = person;
                }
            }
        }

        /// <summary>
        /// Fills the block from an Appointment. Room is the item's index in the agenda's room list
        /// (clinic view) or in the practitioner's clinic list (practitioner view), and it is -1
        /// when no entry matches. Row and RowSpan come from the times, the label from the patient,
        /// and the stripe colour from the practitioner's contract.
        /// </summary>
        public void AppointmentConstructor(object app, AgendaViewModel.Mode mode)
        {
            IsAppointment = true;
            TextColor = Brushes.Navy;
            InfoMarkVisible = Visibility.Visible;
            Appointment = app as Appointment;
            if (mode == AgendaViewModel.Mode.ClinicView)
            {
                Room = AgendaVM.Rooms.IndexOf(AgendaVM.Rooms.Where(p => p.IdRoom == Appointment.IdRoom).FirstOrDefault());
            }
            else
            {
                Room = AgendaVM.PractitionerClinics.IndexOf(AgendaVM.PractitionerClinics.Where(p => p.IdClinic == Appointment.IdClinic).FirstOrDefault());
            }
            // The type colour is an integer. BitConverter returns its bytes lowest first on a
            // little-endian machine, so the top byte becomes alpha and the lowest becomes blue,
            // which reads the value as 0xAARRGGBB.
            var colTemp = Convert.ToInt32(Appointment.ClinicAppointmentType.Colour);
            byte[] bytes = BitConverter.GetBytes(colTemp);
            BgColor = new SolidColorBrush(Color.FromArgb(bytes[3], bytes[2], bytes[1], bytes[0]));
            // Rows are 15-minute steps from midnight: 09:00 gives row 36, and 09:00 to 10:00 gives
            // RowSpan 4, a height of 72 px and Intervals "36-40".
            Row = CalculateAppointmentStart(Appointment.TimeFrom);
            ColumnSpan = 12;
            RowSpan = CalculateAppointmentLength(Appointment.TimeFrom, Appointment.TimeTo);
            Intervals = Row.ToString() + "-" + (Row + RowSpan).ToString();
            HeightOfAppointment = RowSpan * _heightOfRow;
            Column = Convert.ToInt32(Appointment.Date.DayOfWeek);
            AppointmentText = CreateAppointmentText();
            IsPatientInClinic = CalculateIsPatientInClinic();
            PractColor = "#" + RGBManager.ColorToHexString(RGBManager.BGRIntToRGBColor(GetContract().Colour));
        }

        /// <summary>
        /// Remark counterpart of AppointmentConstructor: the same room, row, span and colour steps,
        /// but with white text, the remark star shown, the info mark left hidden and the remark
        /// text as the label.
        /// </summary>
        public void AgendaRemarkConstructor(object app, AgendaViewModel.Mode mode)
        {
            IsAppointment = false;
            TextColor = Brushes.White;
            RemarkStarVisible = Visibility.Visible;
            AgendaRemark = app as AgendaRemark;
            if (mode == AgendaViewModel.Mode.ClinicView)
            {
                Room = AgendaVM.Rooms.IndexOf(AgendaVM.Rooms.Where(p => p.IdRoom == AgendaRemark.IdRoom).FirstOrDefault());
            }
            else
            {
                Room = AgendaVM.PractitionerClinics.IndexOf(AgendaVM.PractitionerClinics.Where(p => p.IdClinic == AgendaRemark.IdClinic).FirstOrDefault());
            }
            SetAgendaRemarkColor();
            Row = CalculateAppointmentStart(AgendaRemark.TimeFrom);
            ColumnSpan = 12;
            RowSpan = CalculateAppointmentLength(AgendaRemark.TimeFrom, AgendaRemark.TimeTo);
            Intervals = Row.ToString() + "-" + (Row + RowSpan).ToString();
            HeightOfAppointment = RowSpan * _heightOfRow;
            Column = Convert.ToInt32(AgendaRemark.Date.DayOfWeek);
            AppointmentText = AgendaRemark.Text;
        }

        /// <summary>
        /// Uses the same byte order as the appointment colour (top byte alpha, lowest byte blue);
        /// OpenEditRemarkView calls it again after the remark type changes.
        /// </summary>
        public void SetAgendaRemarkColor()
        {
            try
            {
                var colTemp = AgendaRemark.AgendaRemarkType.Colour;
                byte[] bytes = BitConverter.GetBytes(colTemp);
                BgColor = new SolidColorBrush(Color.FromArgb(bytes[3], bytes[2], bytes[1], bytes[0]));
            }
            catch (Exception ex)
            {
                ExceptionHelper.ShowErrorView(ex);
            }
        }

        /// <summary>
        /// Only sets the shared agenda view model and a height from the default RowSpan (5 rows, 90
        /// px); no item is loaded and nothing is placed.
        /// </summary>
        public AppointmentViewModel(AgendaViewModel agendaVM)
        {
            AgendaVM = agendaVM;
            HeightOfAppointment = RowSpan * _heightOfRow;
        }

        /// <summary>
        /// Keeps only the endpoint factory; the static AgendaVM stays whatever another instance
        /// assigned.
        /// </summary>
        public AppointmentViewModel(EndpointFactory endpointFactory)
        {
            _endpointFactory = endpointFactory;
        }

        /// <summary>
        /// Finds the contract for this appointment's clinic and employee; the result is null when
        /// none matches, and callers read its Colour directly.
        /// </summary>
        Employee_Clinic GetContract()
        {
            return AgendaVM.PractitionerConracts.Where(p => p.IdClinic == Appointment.IdClinic && p.IdEmployee == Appointment.IdEmployee).FirstOrDefault();
        }

        public SolidColorBrush TextColor
        {
            get => _textColor;
            set
            {
                _textColor = value;
                NotifyOfPropertyChange(() => TextColor);
            }
        }

        public AgendaRemark AgendaRemark
        {
            get => _agendaRemark;
            set
            {
                _agendaRemark = value;
                NotifyOfPropertyChange(() => AgendaRemark);
            }
        }

        public Visibility RemarkStarVisible
        {
            get => _remarkStarVisible;
            set
            {
                _remarkStarVisible = value;
                NotifyOfPropertyChange(() => RemarkStarVisible);
            }
        }
        public Visibility InfoMarkVisible
        {
            get => _infoMarkVisible;
            set
            {
                _infoMarkVisible = value;
                NotifyOfPropertyChange(() => InfoMarkVisible);
            }
        }

        public Visibility ReminderSentVisibility
        {
            get => _reminderSentVisibility;
            set
            {
                _reminderSentVisibility = value;
                NotifyOfPropertyChange(() => ReminderSentVisibility);
            }
        }

        public Room CurRoom
        {
            get => _curRoom;
            set
            {
                _curRoom = value;
                NotifyOfPropertyChange(() => CurRoom);
            }
        }

        public Employee Practitioner
        {
            get => _practitioner;
            set
            {
                _practitioner = value;
                NotifyOfPropertyChange(() => Practitioner);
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

        public string PractColor
        {
            get => _practColor;
            set
            {
                _practColor = value;
                NotifyOfPropertyChange(() => PractColor);
            }
        }

        public bool ResizedIntoSharedArea
        {
            get { return _resizedIntoSharedArea; }
            set
            {
                _resizedIntoSharedArea = value;
                NotifyOfPropertyChange(() => ResizedIntoSharedArea);
            }
        }

        /// <summary>
        /// Each read recomputes the value from CurrentAppVM, so a value written through the setter
        /// lasts only until the next read; the setter's useful effect is the change notification.
        /// </summary>
        public bool IsAppSelected
        {
            get
            {
                if (CurrentAppVM == null)
                    _isAppSelected = false;
                else
                    _isAppSelected = true;
                return _isAppSelected;
            }

            set
            {
                _isAppSelected = value;
                NotifyOfPropertyChange(() => IsAppSelected);
            }
        }

        /// <summary>
        /// Also writes the panel z-order onto the view; mouse down raises it to 2 so the dragged
        /// block draws above its neighbours, and mouse up sets it back to 1.
        /// </summary>
        public int ZIndex
        {
            get
            {
                return _zIndex;
            }
            set
            {
                _zIndex = value;
                Panel.SetZIndex(appView, value);
                NotifyOfPropertyChange(() => ZIndex);
            }
        }

        public int Room
        {
            get
            {
                return _room;
            }
            set
            {
                _room = value;
                NotifyOfPropertyChange(() => Room);
            }
        }

        public SolidColorBrush BgColor
        {
            get
            {
                return _bgColor;
            }
            set
            {
                _bgColor = value;
                NotifyOfPropertyChange(() => BgColor);
            }
        }

        public string Intervals
        {
            get { return _intervals; }
            set
            {
                _intervals = value;
                NotifyOfPropertyChange(() => Intervals);
            }
        }

        public AppointmentViewModel CurrentAppVM
        {
            get
            {
                return _currentAppVM;
            }
            set
            {
                _currentAppVM = value;
                NotifyOfPropertyChange(() => CurrentAppVM);
                NotifyOfPropertyChange(() => IsAppSelected);
            }
        }

        /// <summary>
        /// Static and shared by every block. The key is the day/room column index (Column /
        /// SubColumnsNum) and the value the blocks placed there; blocks add themselves in
        /// CalculateOcuppation and are removed on moves, edits and re-placement.
        /// </summary>
        static Dictionary<int, List<AppointmentViewModel>> _occupationList = new Dictionary<int, List<AppointmentViewModel>>();
        public Dictionary<int, List<AppointmentViewModel>> OccupationList
        {
            get
            {
                return _occupationList;
            }
            set
            {
                _occupationList = value;
                NotifyOfPropertyChange(() => OccupationList);
            }
        }

        /// <summary>
        /// Text of the current height and row span, e.g. "72 - 4"; HeightOfAppointment, RowSpan and
        /// ColumnSpan raise its notification when they change.
        /// </summary>
        public string Temp
        {
            get { return _heightOfAppointment.ToString() + " - " + _rowSpan.ToString(); }
            set
            {
                Temp = value;
                NotifyOfPropertyChange(() => Temp);
            }
        }

        public double OldHeightValue
        {
            get { return _oldHeightValue; }
            set
            {
                _oldHeightValue = value;
                NotifyOfPropertyChange(() => OldHeightValue);
            }
        }

        /// <summary>
        /// Kept apart from RowSpan so that while resizing the block can follow the pointer between
        /// row lines; mouse up snaps it back to a multiple of 18 px.
        /// </summary>
        public double HeightOfAppointment
        {
            get { return _heightOfAppointment; }
            set
            {
                _heightOfAppointment = value;
                NotifyOfPropertyChange(() => HeightOfAppointment);
                NotifyOfPropertyChange(() => Temp);
            }
        }

        public Cursor CurrentCursor
        {
            get
            {
                return _currentCursor;
            }
            set
            {
                _currentCursor = value;
                NotifyOfPropertyChange(() => CurrentCursor);
            }
        }

        public static AgendaViewModel AgendaVM
        {
            get
            {
                return _agendaVM;
            }
            set
            {
                _agendaVM = value;
            }
        }

        public Grid CurrentGrid
        {
            get
            {
                return _currentGrid;
            }
            set
            {
                _currentGrid = value;
                NotifyOfPropertyChange(() => CurrentGrid);
            }
        }

        public TranslateTransform ActualRenderTransform
        {
            get { return _actualRenderTransform; }
            set
            {
                _actualRenderTransform = value;
                NotifyOfPropertyChange(() => ActualRenderTransform);
            }
        }

        /// <summary>
        /// Counted in sub-columns across the whole grid, not in days. The setter writes Grid.Column
        /// onto the view, so a change moves the block at once; Row, RowSpan and ColumnSpan below
        /// work the same way.
        /// </summary>
        public int Column
        {
            get
            {
                return _column;
            }
            set
            {
                _column = value;
                Grid.SetColumn(appView, _column);
                NotifyOfPropertyChange(() => Column);
            }
        }

        public int Row
        {
            get
            {
                return _row;
            }
            set
            {
                _row = value;
                Grid.SetRow(appView, _row);
                NotifyOfPropertyChange(() => Row);
            }
        }

        public int RowSpan
        {
            get
            {
                return _rowSpan;
            }
            set
            {
                _rowSpan = value;
                Grid.SetRowSpan(appView, _rowSpan);
                NotifyOfPropertyChange(() => RowSpan);
                NotifyOfPropertyChange(() => Temp);
            }
        }

        public int ColumnSpan
        {
            get
            {
                return _columnSpan;
            }
            set
            {
                _columnSpan = value;
                Grid.SetColumnSpan(appView, _columnSpan);
                NotifyOfPropertyChange(() => ColumnSpan);
                NotifyOfPropertyChange(() => Temp);
            }
        }

        public int SubColumnsNum
        {
            get
            {
                return _subColumnsNum;
            }
            set
            {
                _subColumnsNum = value;
                NotifyOfPropertyChange(() => SubColumnsNum);
            }
        }

        public Appointment Appointment
        {
            get
            {
                return _appointment;
            }
            set
            {
                _appointment = value;
                NotifyOfPropertyChange(() => Appointment);
            }
        }

        public string AppointmentText
        {
            get
            {
                return _appointmentText;
            }
            set
            {
                _appointmentText = value;
                NotifyOfPropertyChange(() => AppointmentText);
            }
        }

        public Visibility IsPatientInClinic
        {
            get
            {
                return _isPatientInClinic;
            }
            set
            {
                _isPatientInClinic = value;
                NotifyOfPropertyChange(() => IsPatientInClinic);
            }
        }

        public bool IsToday
        {
            get
            {
                return _isToday;
            }
            set
            {
                _isToday = value;
                NotifyOfPropertyChange(() => IsToday);
            }
        }

        public string PatientInClinicText
        {
            get
            {
                return _patientInClinicText;
            }
            set
            {
                _patientInClinicText = value;
                NotifyOfPropertyChange(() => PatientInClinicText);
            }
        }

        /// <summary>
        /// Picks the edit dialog by item kind; the remark dialog reports its own errors through its
        /// try/catch.
        /// </summary>
        public void EditAppointmentOrAgendaRemark()
        {
            try
            {
                if (ViewType == AgendaViewModel.ViewType.Appointment)
                {
                    OpenEditAppointmentView();
                }
                else
                {
                    OpenEditRemarkView();
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ShowErrorView(ex);
            }
        }

        /// <summary>
        /// A double click opens the details popup (appointments) or the edit dialog (remarks) and
        /// ends there. A single click starts a drag: it clones the item as the change-detection
        /// snapshot, stores the old position for reverting, lifts the block to z-index 2, captures
        /// the mouse so pointer moves outside the block still arrive, and records the start point
        /// in WorkingGrid coordinates.
        /// </summary>
        public void root_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (e.ClickCount > 1)
                {
                    if (ViewType == AgendaViewModel.ViewType.Appointment)
                    {
                        OpenAppointmentDetailsView(sender, e);
                    }
                    else
                    {
                        OpenEditRemarkView();
                    }
                    e.Handled = true;
                    return;
                }
                if (IsAppointment)
                {
                    SelectedAppointment = Appointment.Clone();
                }
                else
                {
                    SelectedAgendaRemark = AgendaRemark.Clone();
                }
                ActionType = ProcessType.Moving;
                ColumnOld = Column;
                RowOld = Row;
                RowSpanOld = RowSpan;
                ColumnSpanOld = ColumnSpan;
                ZIndex = 2;
                OldHeightValue = HeightOfAppointment;

                CurrentGrid = sender as Grid;
                ActualRenderTransform = new TranslateTransform();

                FrameworkElement elemt = sender as FrameworkElement;
                anchorPoint = e.GetPosition(AgendaVM.WorkingGrid);
                startPoint = anchorPoint;
                elemt.CaptureMouse();
                isInDrag = true;
                e.Handled = true;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ShowErrorView(ex);
            }
        }
        /// <summary>
        /// Walks up the visual tree from current and returns the first element of type T, current
        /// included; the result is null when the root is reached without a match.
        /// </summary>
        public static T FindAncestor<T>(DependencyObject current)
     where T : DependencyObject
        {
            do
            {
                if (current is T)
                {
                    return (T)current;
                }
                current = VisualTreeHelper.GetParent(current);
            }
            while (current != null);
            return null;
        }
        /// <summary>
        /// Outside a drag it classifies the pointer as bottom edge, body or outside, updates the
        /// cursor, and runs the hover timer that opens the details popup after 1.2 s over the
        /// block. During a drag the cursor chosen beforehand picks the action: the four-way cursor
        /// moves the block through its render transform, and the north-south cursor resizes it. The
        /// hover timer is stopped as soon as a drag is under way.
        /// </summary>
        public void root_MouseMove(object sender, MouseEventArgs e)
        {
            try
            {
                CurrentGrid = sender as Grid;
                gridPoint = e.GetPosition(CurrentGrid);
                currentPoint = e.GetPosition(AgendaVM.WorkingGrid);
                if (!isInDrag)
                {
                    var originalSource = e.OriginalSource as FrameworkElement;
                    AppointmentView appointmentView = FindAncestor<AppointmentView>(originalSource);
                    this.MouseHitType = SetHitType(CurrentGrid, Mouse.GetPosition(AgendaVM.WorkingGrid));
                    SetMouseCursor();
                    if (appointmentView != null)
                    {
                        if (hoverTimer == null)
                        {
                            hoverTimer = new DispatcherTimer();
                            hoverTimer.Interval = TimeSpan.FromSeconds(1.2);
                            // The handler is attached once per timer and captures the view and
                            // event arguments of the move that created the timer.
                            hoverTimer.Tick += (s, args) =>
                            {
                                OpenAppointmentDetailsViewOnHover(appointmentView.DataContext as Appointment, e);
                            };
                        }
                        if (!hoverTimer.IsEnabled)
                        {
                            hoverTimer.Start();
                        }
                    }
                    else
                    {
                        if (hoverTimer != null && hoverTimer.IsEnabled)
                        {
                            hoverTimer.Stop();
                        }
                    }
                }
                else
                {
                    if (hoverTimer != null && hoverTimer.IsEnabled)
                    {
                        hoverTimer.Stop();
                    }
                    if (CurrentCursor == Cursors.ScrollAll)
                    {
                        AppointmentMoving();
                    }
                    else if (CurrentCursor == Cursors.SizeNS)
                    {
                        nextPoint = e.GetPosition(AgendaVM.WorkingGrid);
                        AppointmentResizing();
                    }
                }
                SetMouseCursor(); // Select a new cursor to display.
            }
            catch (Exception ex)
            {
                ExceptionHelper.ShowErrorView(ex);
            }
        }
        /// <summary>
        /// Only an enabled timer is stopped and discarded here; a timer that has already fired was
        /// discarded by OpenAppointmentDetailsViewOnHover.
        /// </summary>
        public void AppointmentView_MouseLeave(object sender, MouseEventArgs e)
        {
            if (hoverTimer != null && hoverTimer.IsEnabled)
            {
                hoverTimer.Stop();
                hoverTimer = null;
            }
        }

        /// <summary>
        /// Ends a drag: it releases capture, drops the visual offset, then snaps the resize or
        /// computes the new cell from the pointer. The day/room index is Column / 12, and that
        /// divided by NumberOfRooms is the day index; for Column 84 and three rooms this is 7, then
        /// day 2, which the agenda turns into a date. The item is then written back and saved only
        /// if it differs from the snapshot.
        /// </summary>
        public async Task root_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                ZIndex = 1;
                if (isInDrag)
                {
                    int columnTemp = 0;
                    int rowTemp = 0;
                    (sender as FrameworkElement).ReleaseMouseCapture();
                    isInDrag = false;

                    ActualRenderTransform = null;

                    var diff0 = startPoint.Y;
                    var diff00 = currentPoint.Y;
                    // Pixels past the last whole row, e.g. 75 % 18 = 3.
                    var diff1 = HeightOfAppointment % _heightOfRow;
                    if (CurrentCursor == Cursors.SizeNS)
                    {
                        AppointmentFinishedResizing(diff1);
                    }
                    else
                    {
                        AppointmentFinishedMoving(out columnTemp, out rowTemp);
                    }

                    var colToSend = Column / SubColumnsNum;
                    var columnExtracted = Convert.ToInt32(colToSend / AgendaVM.NumberOfRooms);

                    DateTime dateToSend = AgendaVM.ConvertColumnToDate(columnExtracted);
                    if (ViewType == AgendaViewModel.ViewType.Appointment)
                    {
                        await AppointmentUpdate(colToSend, dateToSend);
                    }
                    else
                    {
                        await AgendaRemarkUpdate(colToSend, dateToSend);
                    }
                    e.Handled = true;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ShowErrorView(ex);
            }
        }
        /// <summary>
        /// Resizes from the bottom edge by the pointer's vertical change since the previous call,
        /// because startPoint moves forward at the end. Growing works only while the block's bottom
        /// stays inside the working grid. A height pushed below zero snaps to one row; otherwise
        /// RowSpan drops by one when the height falls to the span minus one row or lower. For
        /// example, RowSpan 4 at 72 px moved up 20 px gives 52 px, under 54, so RowSpan becomes 3.
        /// </summary>
        public void AppointmentResizing()
        {
            double diff;
            var compDiff = nextPoint.Y - startPoint.Y;
            if (compDiff > 0)
            {
                if ((currentPoint.Y + CurrentGrid.Height - (gridPoint.Y)) < AgendaVM.WorkingGrid.Height)
                {
                    diff = HeightOfAppointment + compDiff;
                    if (diff > (_heightOfRow * RowSpan))
                    {
                        // When the height passes the current span, the span grows to the rows
                        // the new height reaches. For example, RowSpan 4 (72 px) at height 70
                        // that moves 5 px becomes 75 px, so the span becomes 5.
                        RowSpan = (int)Math.Ceiling(diff / _heightOfRow);
                        HeightOfAppointment = HeightOfAppointment + compDiff;
                    }
                    else
                    {
                        HeightOfAppointment = HeightOfAppointment + compDiff;
                    }
                }
            }
            else
            {
                diff = HeightOfAppointment + compDiff;
                if (diff < 0)
                {
                    RowSpan = 1;
                    HeightOfAppointment = _heightOfRow;
                }
                else
                {
                    if (diff <= (_heightOfRow * (RowSpan - 1)))
                    {
                        if (RowSpan > 1)
                        {
                            RowSpan = RowSpan - 1;
                            HeightOfAppointment = HeightOfAppointment + compDiff;
                        }
                    }
                    else
                    {
                        HeightOfAppointment = HeightOfAppointment + compDiff;
                    }
                }
            }
            startPoint = nextPoint;
        }
        /// <summary>
        /// Moves the block visually only: each axis of the render transform shifts by the pointer
        /// change since the last call, and only while the block's left/top edge stays past the grid
        /// origin and its right/bottom edge stays inside the working grid. The grid cell itself
        /// changes only at mouse up.
        /// </summary>
        public void AppointmentMoving()
        {
            var compDiff = currentPoint.X - anchorPoint.X;
            if (compDiff < 0)
            {
                if ((currentPoint.X - (gridPoint.X)) > 0)
                {
                    ActualRenderTransform.X = ActualRenderTransform.X + compDiff;
                }
            }
            else if (compDiff > 0)
            {
                if ((currentPoint.X + CurrentGrid.ActualWidth - (gridPoint.X)) < AgendaVM.WorkingGrid.ActualWidth)
                {
                    ActualRenderTransform.X = ActualRenderTransform.X + compDiff;
                }
            }
            var hDiff = currentPoint.Y - anchorPoint.Y;
            if (hDiff < 0)
            {
                if ((currentPoint.Y - (gridPoint.Y)) > 0)
                {
                    ActualRenderTransform.Y = ActualRenderTransform.Y + hDiff;
                }
            }
            else if (hDiff > 0)
            {
                if ((currentPoint.Y + CurrentGrid.Height - (gridPoint.Y)) < AgendaVM.WorkingGrid.Height)
                {
                    ActualRenderTransform.Y = ActualRenderTransform.Y + hDiff;
                }
            }
            anchorPoint = currentPoint;
        }

        /// <summary>
        /// Snaps the free height to whole rows. More than 9 px past a row line rounds up: 84 px (12
        /// px over) becomes 90 px and RowSpan 5 is kept. Up to 9 px rounds down and drops the extra
        /// row that RowSpan had already grown to: 75 px with RowSpan 5 becomes 72 px with RowSpan
        /// 4. Height 0 is reset to one row. A block sharing no interval is then checked for
        /// overlaps again, and if it still stands alone it moves to the start of its day/room
        /// column at full width.
        /// </summary>
        public void AppointmentFinishedResizing(double diff1)
        {
            if (diff1 > _heightOfRow / 2)
            {
                HeightOfAppointment = HeightOfAppointment + (_heightOfRow - diff1);
            }
            else
            {
                if (diff1 > 0)
                {
                    HeightOfAppointment = HeightOfAppointment - diff1;
                    RowSpan = RowSpan - 1;
                    if (HeightOfAppointment == 0)
                    {
                        HeightOfAppointment = _heightOfRow;
                        RowSpan = RowSpan + 1;
                    }
                    Intervals = Row.ToString() + "-" + (Row + RowSpan).ToString();
                }

            }
            try
            {
                if (SharedIntervalApps.Count == 0)
                {
                    if (!CalculateOcuppation(Column / SubColumnsNum, Row, RowSpan))
                    {
                        Column = Column - Column % SubColumnsNum;
                        ColumnSpan = SubColumnsNum;
                        RestoreAppointmentWidths();
                    }
                }

            }
            catch (Exception ex)
            {

                // A blocking remark under the new size rejects the change and restores the
                // mouse-down position and spans.
                if (ex.Message == "AppBlocked")
                {
                    if (ActionType == ProcessType.Moving)
                    {
                        Column = ColumnOld;
                        Row = RowOld;
                        RowSpan = RowSpanOld;
                        ColumnSpan = ColumnSpanOld;
                    }

                }
                else
                {
                    ExceptionHelper.ShowErrorView(ex);
                }
            }
        }
        /// <summary>
        /// Works out the target day/room column and start row from the drop. The divisor is the
        /// block's own width times SubColumnsNum / ColumnSpan, which is about one full day/room
        /// column: a half-width block 50 px wide gives 100 px, so a pointer at X 730 lands in
        /// column 7. The column is clamped to the grid and the row to 0..95.
        /// </summary>
        public void AppointmentFinishedMoving(out int columnTemp, out int rowTemp)
        {
            var maxSubColumnSpan = SubColumnsNum / ColumnSpan;
            columnTemp = Convert.ToInt32(Math.Floor(currentPoint.X / (CurrentGrid.ActualWidth * maxSubColumnSpan)));
            if (columnTemp < 0)
            {
                columnTemp = 0;
            }
            else if (columnTemp > AgendaVM.NumberOfRooms * AgendaVM.NumberOfDays - 1)
            {
                columnTemp = AgendaVM.NumberOfRooms * AgendaVM.NumberOfDays - 1;
            }

            // The block's top edge in WorkingGrid coordinates divided by the row height and
            // rounded to the nearest row: a top edge at 650 px gives 36.1, which is row 36
            // (09:00).
            rowTemp = Convert.ToInt32((currentPoint.Y - gridPoint.Y) / _heightOfRow);
            if (rowTemp < 0)
            {
                rowTemp = 0;
            }
            else if (rowTemp > 95)
            {
                rowTemp = 95;
            }
            // Position inside the day group. In the practitioner view it indexes the user's clinic
            // list, and a drop into a clinic other than the item's own restores the old position
            // and stops.
            var colTemp = columnTemp % (AgendaVM.NumberOfRooms);
            if (AgendaVM.CurrentMode == AgendaViewModel.Mode.PractitionerView)
            {
                if (ViewType == AgendaViewModel.ViewType.Appointment)
                {
                    if (Appointment.IdClinic != SharedData.UserClinics[colTemp].IdClinic)
                    {
                        Column = ColumnOld;
                        Row = RowOld;
                        RowSpan = RowSpanOld;
                        ColumnSpan = ColumnSpanOld;
                        return;
                    }
                }
                else
                {
                    if (AgendaRemark.IdClinic != SharedData.UserClinics[colTemp].IdClinic)
                    {
                        Column = ColumnOld;
                        Row = RowOld;
                        RowSpan = RowSpanOld;
                        ColumnSpan = ColumnSpanOld;
                        return;
                    }
                }
            }
            // row holds the current day/room column index, Column / 12. The block is placed again
            // only if its row or that column changed; otherwise it keeps its cell, and the visual
            // offset has already been cleared.
            var row = Convert.ToInt32(Math.Floor(Convert.ToDecimal(Column) / new decimal(12)));
            if (rowTemp != Row || columnTemp != row)
            {
                // Takes the block out of its old day/room column before CalculatePlaceInGrid
                // registers it under the new one.
                OccupationList[Column / SubColumnsNum].Remove(this);
                CalculatePlaceInGrid(columnTemp, rowTemp);
            }
        }

        /// <summary>
        /// Compares two objects by their Json.NET text. Serialize first marks every top-level
        /// Unspecified or Local DateTime property of each object as Utc, so the call changes both
        /// objects in place.
        /// </summary>
        public bool IsObjectChanged<T>(T obj, T source)
        {
            string srcStr = Serialize(obj);
            string tmpStr = Serialize(source);

            if (string.Equals(srcStr, tmpStr))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Writes the dropped position back into the appointment. Outside the practitioner view the
        /// room is the column's place in its day group: with three rooms, column 7 gives room index
        /// 1. The date is replaced only when its day of month differs, and in clinic view the
        /// practitioner may be reassigned from the working times. The save is sent only when the
        /// serialized appointment differs from the mouse-down snapshot.
        /// </summary>
        public async Task AppointmentUpdate(int column, DateTime targetDate)
        {
            if (!AgendaVM.IsPractitionerViewCurrent)
            {
                Appointment.IdRoom = AgendaVM.Rooms[column % AgendaVM.NumberOfRooms].IdRoom;
            }

            if (targetDate.Day != Appointment.Date.Day)
            {
                Appointment.Date = targetDate;
            }

            Appointment.TimeFrom = ConvertToTimeStart(Row, targetDate);
            Appointment.TimeTo = ConvertToTimeEnd(Row, RowSpan, targetDate);
            Intervals = Row.ToString() + "-" + (Row + RowSpan).ToString();
            var currentMode = AgendaVM.CurrentMode;
            if (currentMode == AgendaViewModel.Mode.ClinicView)
            {
                CheckIfPractitionerChanged();
            }

            if (IsObjectChanged(SelectedAppointment, Appointment))
            {
                await AgendaVM.UpdateAppointment(Appointment);
            }
        }

        /// <summary>
        /// Remark counterpart of AppointmentUpdate, without the practitioner check.
        /// </summary>
        public async Task AgendaRemarkUpdate(int column, DateTime targetDate)
        {
            if (!AgendaVM.IsPractitionerViewCurrent)
            {
                AgendaRemark.IdRoom = AgendaVM.Rooms[column % AgendaVM.NumberOfRooms].IdRoom;
            }
            if (targetDate.Day != AgendaRemark.Date.Day)
            {
                AgendaRemark.Date = targetDate;
            }
            AgendaRemark.TimeFrom = ConvertToTimeStart(Row, targetDate);
            AgendaRemark.TimeTo = ConvertToTimeEnd(Row, RowSpan, targetDate);
            Intervals = Row.ToString() + "-" + (Row + RowSpan).ToString();

            if (IsObjectChanged(SelectedAgendaRemark, AgendaRemark))
            {
                await AgendaVM.UpdateRemark(AgendaRemark);
            }
        }

        /// <summary>
        /// Overwrites the revert position that a rejected move or blocked drop goes back to.
        /// </summary>
        public void SavePositions(int column, int row, int columnSpan, int rowSpan)
        {
            ColumnOld = column;
            RowOld = row;
            ColumnSpanOld = columnSpan;
            RowSpanOld = rowSpan;
        }
        /// <summary>
        /// Row times 15 minutes after midnight on the given date: row 37 is 555 minutes, which is
        /// 09:15.
        /// </summary>
        public DateTime ConvertToTimeStart(int row, DateTime date)
        {
            var min = 15 * row;
            var hour = Convert.ToInt32(min / 60);
            var minRem = min % 60;
            DateTime retDate = new DateTime(date.Year, date.Month, date.Day, hour, minRem, 0);
            return retDate;
        }

        /// <summary>
        /// The end is the row after the last one: row 36 with span 4 gives 600 minutes, which is
        /// 10:00. A block reaching row 96 asks for hour 24, which DateTime rejects, so the catch
        /// returns midnight of the following day.
        /// </summary>
        public DateTime ConvertToTimeEnd(int row, int rowspan, DateTime date)
        {
            DateTime retDate;
            try
            {
                var min = 15 * (row + rowspan);
                var hour = Convert.ToInt32(min / 60);
                var minRem = min % 60;
                retDate = new DateTime(date.Year, date.Month, date.Day, hour, minRem, 0);
            }
            catch (Exception ex)
            {
                date = date.AddDays(1);
                retDate = new DateTime(date.Year, date.Month, date.Day, 0, 0, 0);
            }
            return retDate;
        }

        /// <summary>
        /// Returns true when this block was fitted beside a neighbour and got a narrowed width.
        /// Returns false when it sits alone, and the caller then gives it the full day/room column.
        /// The method adds this view model once to OccupationList under the column index, even on
        /// overlap, except on InEligable. There it returns early without adding. An "AppBlocked"
        /// exception propagates out before anything is added.
        /// </summary>
        public bool CalculateOcuppation(int column, int row, int appLength)
        {
            bool overLap = false;
            if (OccupationList.ContainsKey(column))
            {

                // Tests the block against each registered neighbour; the first neighbour it
                // overlaps sets the new width and layout, and the loop stops there.
                foreach (AppointmentViewModel avm in OccupationList[column])
                {
                    var ret = ProccessAppointment(avm, row, column, appLength, row, (row + appLength), out overLap);
                    if (ret != AppState.NotProccessed)
                    {
                        if (ret == AppState.Proccessed)
                        {
                            break;
                        }
                        else
                        {
                            if (ret == AppState.InEligable)
                                return overLap;

                        }
                    }
                }
                // Registered once even when an overlap was found, so the list holds the block
                // whatever width it got.
                if (!OccupationList[column].Contains(this)) OccupationList[column].Add(this);
            }
            else
            {
                OccupationList.Add(column, new List<AppointmentViewModel>() { this });
            }
            // Row is set here only on overlap; for a block that stands alone the caller sets
            // Column and Row.
            if (overLap)
            {
                Row = row;
            }
            return overLap;
        }

        /// <summary>
        /// Two blocks: the neighbour keeps its Column at half width and this block takes the right
        /// half, Column = column * 12 + 6, which is 90 in column 7. Each block is added to the
        /// other's list.
        /// </summary>
        public void TwoAppsShareInterval(AppointmentViewModel avm, int row, int column, int appLength)
        {
            avm.ColumnSpan = SubColumnsNum / 2;
            ColumnSpan = SubColumnsNum / 2;
            Column = column * SubColumnsNum + ColumnSpan;
            Intervals = row.ToString() + "-" + (row + appLength).ToString();
            avm.SharedIntervalApps.Add(this);
            SharedIntervalApps.Add(avm);
        }

        /// <summary>
        /// Three blocks: the neighbour was half width and has one partner, First(). All three get
        /// width 4 and sit at offsets 0, 4 and 8. If the neighbour was on the left it stays at 0,
        /// its partner moves to 4 and this block to 8; otherwise the partner takes 0, the neighbour
        /// 4 and this block 8. In column 7 that is 84, 88 and 92, and every pair is then linked
        /// both ways.
        /// </summary>
        public void ThreeAppsShareInterval(AppointmentViewModel avm, int row, int column, int appLength)
        {
            avm.ColumnSpan = SubColumnsNum / 3;
            if (avm.Column % SubColumnsNum == 0)
            {
                avm.Column = column * SubColumnsNum;
                avm.SharedIntervalApps.First().Column = avm.Column + SubColumnsNum / 3;
                ColumnSpan = SubColumnsNum / 3;
                Column = avm.SharedIntervalApps.First().Column + avm.ColumnSpan;
            }
            else
            {
                avm.Column = column * SubColumnsNum + avm.ColumnSpan;
                avm.SharedIntervalApps.First().Column = column * SubColumnsNum;
                ColumnSpan = SubColumnsNum / 3;
                Column = avm.Column + avm.ColumnSpan;
            }
            avm.SharedIntervalApps.First().ColumnSpan = SubColumnsNum / 3;
            SharedIntervalApps.Add(avm);
            SharedIntervalApps.Add(avm.SharedIntervalApps.First());
            Intervals = row.ToString() + "-" + (row + appLength).ToString();
            avm.SharedIntervalApps.Add(this);
            avm.SharedIntervalApps.First().SharedIntervalApps.Add(this);
        }

        /// <summary>
        /// Four blocks: the neighbour and its partners were third width at offsets 0, 4 or 8, which
        /// map to 0, 3 and 6 at width 3, and this block takes offset 9. In column 7 the layout
        /// becomes 84, 87, 90 and 93. This block is linked to the neighbour and to each of its
        /// partners, and they to it.
        /// </summary>
        public void FourAppsShareInterval(AppointmentViewModel avm, int row, int column, int appLength)
        {
            avm.ColumnSpan = SubColumnsNum / 4;
            if (avm.Column % SubColumnsNum == 0)
            {
                avm.Column = column * SubColumnsNum;
            }
            else if (avm.Column % SubColumnsNum == 4)
            {
                avm.Column = column * SubColumnsNum + SubColumnsNum / 4;
            }
            else if (avm.Column % SubColumnsNum == 8)
            {
                avm.Column = column * SubColumnsNum + 2 * SubColumnsNum / 4;
            }

            SharedIntervalApps.Add(avm);
            foreach (AppointmentViewModel other in avm.SharedIntervalApps)
            {
                if (other.Column % SubColumnsNum == 0)
                { other.Column = column * SubColumnsNum; }
                else if (other.Column % SubColumnsNum == 4)
                { other.Column = column * SubColumnsNum + SubColumnsNum / 4; }
                else if (other.Column % SubColumnsNum == 8)
                { other.Column = column * SubColumnsNum + 2 * SubColumnsNum / 4; }
                other.ColumnSpan = avm.ColumnSpan;
                Intervals = row.ToString() + "-" + (row + appLength).ToString();
                other.SharedIntervalApps.Add(this);
                SharedIntervalApps.Add(other);
            }

            avm.SharedIntervalApps.Add(this);
            ColumnSpan = avm.ColumnSpan;
            Column = column * SubColumnsNum + 3 * SubColumnsNum / 4;
        }

        /// <summary>
        /// There is no fifth slot, so the block is flagged for removal and placed again at its own
        /// day/room column and row; a resize first returns to the mouse-down row span and its
        /// height.
        /// </summary>
        public void TooManyAppointmentsInArea()
        {
            ShouldBeDestroyed = true;
            var colTemp = Column / SubColumnsNum;
            if (CurrentCursor == Cursors.ScrollAll)
            {
                CalculatePlaceInGrid(colTemp, Row);
            }
            else if (CurrentCursor == Cursors.SizeNS)
            {
                RowSpan = RowSpanOld;
                HeightOfAppointment = RowSpan * _heightOfRow;
                CalculatePlaceInGrid(colTemp, Row);
            }
        }
        /// <summary>
        /// Decides how this block fits beside avm, whose rows come from its Intervals text. The
        /// test reduces to rowEnd &gt; from and to &gt; rowStart, so ranges that only touch do not
        /// overlap: "36-40" against rows 40..44 is free, against 38..42 it overlaps. On overlap a
        /// blocking remark throws "AppBlocked"; otherwise this block's earlier sharing is undone,
        /// and the neighbour's width picks the two-, three- or four-way layout, or InEligable when
        /// four already share.
        /// </summary>
        public AppState ProccessAppointment(AppointmentViewModel avm, int row, int column, int appLength, int rowStart, int rowEnd, out bool overLap)
        {
            if (avm != this)
            {
                int from = Convert.ToInt32(avm.Intervals.Split('-')[0]);
                int to = Convert.ToInt32(avm.Intervals.Split('-')[1]);
                if (rowStart >= from || rowEnd > from)
                {


                    if (to > rowStart)
                    {
                        if (avm.AgendaRemark != null)
                        {
                            if (avm.AgendaRemark.BlockAppointments)
                            {
                                // The area is blocked, the move is forbidden
                                throw new Exception("AppBlocked");
                            }

                        }
                        RestoreAppointmentWidths();
                        overLap = true;
                        if (avm.ColumnSpan == avm.SubColumnsNum)
                        {
                            TwoAppsShareInterval(avm, row, column, appLength);
                            return AppState.Proccessed;
                        }
                        else if (avm.ColumnSpan == (SubColumnsNum / 2))
                        {

                            ThreeAppsShareInterval(avm, row, column, appLength);
                            return AppState.Proccessed;
                        }
                        else if (avm.ColumnSpan == (SubColumnsNum / 3))
                        {

                            FourAppsShareInterval(avm, row, column, appLength);
                            return AppState.Proccessed;
                        }
                        else
                        {
                            TooManyAppointmentsInArea();
                            return AppState.InEligable;
                        }
                    }
                }
            }
            overLap = false;
            return AppState.NotProccessed;
        }
        /// <summary>
        /// Registers the block in a day/room column and, when nothing overlaps, gives it that whole
        /// column starting at sub-column columnTemp * 12. The start row is pulled up so the block
        /// ends at the last interval: with 96 intervals and RowSpan 4, row 94 becomes 92.
        /// </summary>
        public void CalculatePlaceInGrid(int columnTemp, int rowTemp)
        {
            try
            {
                if (!CalculateOcuppation(columnTemp, rowTemp, RowSpan))
                {
                    Column = columnTemp * SubColumnsNum;
                    if (rowTemp + RowSpan > AgendaVM.TotalNumOfAppointmentIntervals)
                    {
                        Row = AgendaVM.TotalNumOfAppointmentIntervals - RowSpan;
                    }
                    else
                    {
                        Row = rowTemp;
                    }
                    RestoreAppointmentWidths();
                    ColumnSpan = SubColumnsNum;
                }
            }
            catch (Exception ex)
            {
                // Blocked area: a move reverts to the mouse-down position, while an item still
                // being added is deleted through the appointment endpoint, an error dialog is
                // shown and the block is flagged for removal.
                if (ex.Message == "AppBlocked")
                {
                    if (ActionType == ProcessType.Moving)
                    {
                        Column = ColumnOld;
                        Row = RowOld;
                        RowSpan = RowSpanOld;
                        ColumnSpan = ColumnSpanOld;
                        return;
                    }
                    AgendaVM._endpointFactory.AppointmentEndpoint.DeleteAppointment(Appointment);
                    SELRELIA.CommonViews.Views.ErrorView errorView = new SELRELIA.CommonViews.Views.ErrorView();
                    SELRELIA.CommonViews.ViewModels.ErrorViewModel errorViewMo = new SELRELIA.CommonViews.ViewModels.ErrorViewModel(_endpointFactory, "Fehler", "Termin kann nicht zum Sperrbereich hinzugefügt werden!", ex);
                    ViewModelBinder.Bind(errorViewMo, errorView, null);
                    errorView.ShowDialog();
                    ShouldBeDestroyed = true;
                }
                else
                {
                    ExceptionHelper.ShowErrorView(ex);
                }

            }
        }
        /// <summary>
        /// Takes this block out of its shared interval and widens its partners one step, in Column
        /// order: a half-width partner returns to full width at the column start, third-width
        /// partners become halves at offsets 0 and 6, and quarter-width partners become thirds at
        /// 0, 4 and 8. For example, 84, 88 and this block at 92 leave 84 and 90; 84, 87, 90 and
        /// this block at 93 leave 84, 88 and 92. Only the links to this block are removed.
        /// </summary>
        public void RestoreAppointmentWidths()
        {
            try
            {
                bool flag = true;
                int col = Column;
                SharedIntervalApps = SharedIntervalApps.OrderBy(a => a.Column).ToList();
                foreach (AppointmentViewModel avm in SharedIntervalApps.ToList())
                {
                    if (avm.ColumnSpan == SubColumnsNum / 2)
                    {
                        if (avm.Column % SubColumnsNum == SubColumnsNum / 2)
                        {
                            avm.Column = avm.Column - SubColumnsNum / 2;
                        }
                        avm.ColumnSpan = SubColumnsNum;
                        SharedIntervalApps.Remove(avm);
                        avm.SharedIntervalApps.Remove(this);
                        break;
                    }
                    else if (avm.ColumnSpan == SubColumnsNum / 3)
                    {
                        SharedIntervalApps.Remove(avm);
                        avm.SharedIntervalApps.Remove(this);
                        avm.ColumnSpan = SubColumnsNum / 2;
                        if (avm.Column % SubColumnsNum == SubColumnsNum / 3)
                        {
                            avm.Column = avm.Column - SubColumnsNum / 3;
                        }
                        if (flag)
                        {
                            flag = false;
                            col = avm.Column;
                            continue;
                        }
                        else
                        {
                            col = col + avm.ColumnSpan;
                            avm.Column = col;
                            // Offset 6 means the right half is filled, so no further partner is
                            // repacked.
                            if (avm.Column % 12 == 6)
                                break;
                        }
                    }
                    else if (avm.ColumnSpan == SubColumnsNum / 4)
                    {
                        SharedIntervalApps.Remove(avm);
                        avm.SharedIntervalApps.Remove(this);
                        avm.ColumnSpan = SubColumnsNum / 3;
                        if (avm.Column % SubColumnsNum == SubColumnsNum / 4)
                        {
                            avm.Column = avm.Column - SubColumnsNum / 4;
                        }
                        if (flag)
                        {
                            flag = false;
                            col = avm.Column;
                        }
                        else
                        {
                            col = col + avm.ColumnSpan;
                            avm.Column = col;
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
        /// Picks the practitioner whose working time on the same weekday and in the same room
        /// contains the appointment's end time, takes the first such match, and recolours the
        /// stripe from that practitioner's contract. Nothing changes when no working time matches.
        /// </summary>
        public void CheckIfPractitionerChanged()
        {
            try
            {
                var pwt = AgendaVM.WorkingTimes;
                foreach (PractitionerWorkingTime pwt1 in pwt)
                {
                    if (pwt1.Date.DayOfWeek == Appointment.Date.DayOfWeek)
                    {
                        if (pwt1.IdRoom == Appointment.IdRoom)
                        {
                            if (pwt1.TimeFrom <= Appointment.TimeTo && Appointment.TimeTo <= pwt1.TimeTo)
                            {
                                Appointment.IdEmployee = AgendaVM.ActivePractitioners.Where(r => r.IdEmployee == pwt1.IdEmployee).FirstOrDefault().IdEmployee;
                                PractColor = "#" + RGBManager.ColorToHexString(RGBManager.BGRIntToRGBColor(GetContract().Colour));
                                break;
                            }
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
        /// No hit gives the arrow, the body gives the four-way move cursor, and the bottom edge
        /// gives the north-south resize cursor; the property is written only when the cursor really
        /// changes.
        /// </summary>
        private void SetMouseCursor()
        {
            // See what cursor we should display.
            Cursor desired_cursor = Cursors.Arrow;

            switch (this.MouseHitType)
            {
                case HitType.None:
                    desired_cursor = Cursors.Arrow;
                    break;
                case HitType.Body:
                    desired_cursor = Cursors.ScrollAll;
                    break;
                case HitType.Bottom:
                    desired_cursor = Cursors.SizeNS;
                    break;

            }

            // Display the desired cursor.
            if (CurrentCursor != desired_cursor)
            {
                CurrentCursor = desired_cursor;
            }
        }
        /// <summary>
        /// Rebuilds the block's rectangle in WorkingGrid coordinates from currentPoint minus
        /// gridPoint plus its size, then tests point against it. A point less than 10 px above the
        /// bottom edge is Bottom (resize), one on or below the edge is None, and anything else
        /// inside is Body. An exception falls through to Body.
        /// </summary>
        private HitType SetHitType(Grid rect, Point point)
        {
            try
            {
                double left = currentPoint.X - gridPoint.X;
                double top = currentPoint.Y - gridPoint.Y;
                double right = left + CurrentGrid.ActualWidth;
                double bottom = top + CurrentGrid.Height;

                // See if the mouse is outside the rectangle.
                if (point.X < left) return HitType.None;
                if (point.X > right) return HitType.None;
                if (point.Y < top) return HitType.None;
                if (point.Y > bottom) return HitType.None;


                // See if it's near an edge.
                const double GAP = 10;
                if (bottom - point.Y < GAP && bottom - point.Y > 0)
                {
                    return HitType.Bottom;
                }
                else
                {
                    // See if it's inside the rectangle.
                    if (bottom - point.Y <= 0)
                    {
                        return HitType.None;
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ShowErrorView(ex);
            }
            return HitType.Body;
        }

        private enum HitType
        {
            Bottom,
            Body,
            None
        }
        /// <summary>
        /// Stores the block as both the agenda's and its own CurrentAppVM and clears IsCut.
        /// </summary>
        public void CopyItem(object source)
        {
            try
            {
                AppointmentViewModel.AgendaVM.IsCut = false;
                AgendaVM.CurrentAppVM = source as AppointmentViewModel;
                CurrentAppVM = source as AppointmentViewModel;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ShowErrorView(ex);
            }
        }
        /// <summary>
        /// Like CopyItem but sets IsCut, takes the block's view off the grid, and widens the blocks
        /// that shared this instance's interval.
        /// </summary>
        public void CutItem(object source)
        {
            try
            {
                AgendaVM.IsCut = true;
                AgendaVM.CurrentAppVM = source as AppointmentViewModel;
                CurrentAppVM = source as AppointmentViewModel;
                AgendaVM.WorkingGrid.Children.Remove(CurrentAppVM.GetView() as UIElement);
                RestoreAppointmentWidths();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ShowErrorView(ex);
            }
        }
        /// <summary>
        /// Hands the appointment and the agenda's endpoint factory to the SMS confirmation helper,
        /// with null as the last argument.
        /// </summary>
        public async Task SendSms(object source)
        {
            SendAppointmentSMSHelper.SendAppointmentConfirmationSMS(Appointment, AgendaVM._endpointFactory, null);
        }
        /// <summary>
        /// Only after confirmation: appointments are deactivated (IsActive = false) and saved, not
        /// deleted; remarks are deleted through the endpoint.
        /// </summary>
        public async Task DeleteItem(object source)
        {
            try
            {
                var item = (source as AppointmentViewModel).Appointment;
                if (ViewType == AgendaViewModel.ViewType.Appointment)
                {
                    SELRELIA.CommonViews.Views.ActionConfirmationView cv = new SELRELIA.CommonViews.Views.ActionConfirmationView();
                    SELRELIA.CommonViews.ViewModels.ActionConfirmationViewModel cvm
                        = new SELRELIA.CommonViews.ViewModels.ActionConfirmationViewModel(Resources.appDelete, Resources.appDeleteConfirm);
                    ViewModelBinder.Bind(cvm, cv, null);
                    var reslt = cv.ShowDialog();
                    if (reslt == true)
                    {
                        // The view leaves the grid and the screen closes before the deactivated
                        // appointment is saved.
                        AgendaVM.WorkingGrid.Children.Remove((source as AppointmentViewModel).GetView() as UIElement);
                        TryCloseAsync();
                        Appointment.IsActive = false;
                        await AgendaVM.UpdateAppointment(Appointment);
                    }
                }
                else
                {
                    SELRELIA.CommonViews.Views.ActionConfirmationView cv = new SELRELIA.CommonViews.Views.ActionConfirmationView();
                    SELRELIA.CommonViews.ViewModels.ActionConfirmationViewModel cvm
                        = new SELRELIA.CommonViews.ViewModels.ActionConfirmationViewModel(Resources.deleteAgendaRemark, Resources.deleteAgendaRemarkConfirm);
                    ViewModelBinder.Bind(cvm, cv, null);
                    var reslt = cv.ShowDialog();
                    if (reslt == true)
                    {
                        await AgendaVM._endpointFactory.AgendaRemarkEndpoint.DeleteAgendaRemark((source as AppointmentViewModel).AgendaRemark);
                        TryCloseAsync();
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ErrorHandling(ex, "Failed to delete appointment");
            }
        }
        public void PasteItem(object source)
        {
            try
            {
                var colTemp = Convert.ToInt32(Math.Ceiling(currentPoint.X / CurrentAppVM.CurrentGrid.ActualWidth));
            }
            catch (Exception ex)
            {
                ExceptionHelper.ShowErrorView(ex);
            }
        }
        /// <summary>
        /// Toggles arrival, driven by the current marker visibility: the marker and DidPersonArrive
        /// flip together, and the text switches to the opposite state. The appointment is then
        /// saved through the agenda view model.
        /// </summary>
        public void PatientInClinc(object source)
        {
            try
            {
                if (IsPatientInClinic == Visibility.Hidden)
                {
                    IsPatientInClinic = Visibility.Visible;
                    Appointment.DidPersonArrive = true;
                    PatientInClinicText = Resources.patientNotInHouse;
                }
                else
                {
                    IsPatientInClinic = Visibility.Hidden;
                    Appointment.DidPersonArrive = false;
                    PatientInClinicText = Resources.patientInHouse;
                }
                AgendaVM.UpdateAppointment(Appointment);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ShowErrorView(ex);
            }
        }

        /// <summary>
        /// Convert.ToInt32 rounds to nearest with ties to even, so a 37-minute item (2.47 rows)
        /// gets 2 rows and a 22.5-minute one (1.5 rows) also gets 2.
        /// </summary>
        public int CalculateAppointmentLength(DateTime from, DateTime to)
        {
            return Convert.ToInt32((to - from).TotalMinutes / 15);
        }

        /// <summary>
        /// Start row counted from midnight, e.g. 14:30 is 870 minutes, which is row 58; rounding
        /// works as in CalculateAppointmentLength.
        /// </summary>
        public int CalculateAppointmentStart(DateTime from)
        {
            return Convert.ToInt32((from.TimeOfDay.TotalMinutes) / 15);
        }

        /// <summary>
        /// Also refreshes IsToday; the in-clinic marker is shown only for today's appointments
        /// whose patient has arrived.
        /// </summary>
        public Visibility CalculateIsPatientInClinic()
        {
            IsToday = CalculateIsToday(Appointment.Date);
            if (IsToday && Appointment.DidPersonArrive) return Visibility.Visible;
            else return Visibility.Hidden;
        }

        public bool CalculateIsToday(DateTime date)
        {
            if (date.Date == DateTime.Now.Date)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Two-line label: first name, last name and the person number in brackets on the first
        /// line, and the appointment remark on the second.
        /// </summary>
        public string CreateAppointmentText()
        {
            return string.Concat(Appointment.Person.FirstName + " " + Appointment.Person.LastName + $" ({Appointment.Person.PersonNo})" + Environment.NewLine + Appointment.Remark);
        }

        /// <summary>
        /// Opens the modal details popup for appointments near the pointer; remarks return at once.
        /// Within 500 px of the right edge it moves left by an amount scaled by the screen-to-grid
        /// width ratio and by 7 / NumberOfDaysShown, plus another 100 px for four or five days.
        /// Within 500 px of the bottom it rises by 700 px scaled by the screen-to-grid height
        /// ratio. Near the top it sits 30 px above the pointer, elsewhere 100 px.
        /// </summary>
        public void OpenAppointmentDetailsView(object source, MouseButtonEventArgs args)
        {
            try
            {
                if (ViewType == AgendaViewModel.ViewType.Remark)
                {
                    return;
                }
                Point mousePos = Mouse.GetPosition(Application.Current.MainWindow);
                var screenWidth = Application.Current.Windows[0].ActualWidth;
                var screenHeight = Application.Current.Windows[0].ActualHeight;
                Employee practitioner = SharedData.CompanyPractitioners.Where(p => p.IdEmployee == Appointment.IdEmployee).FirstOrDefault();
                AppointmentDetailsViewModel appointmentDetails = new AppointmentDetailsViewModel(_endpointFactory, AgendaVM, Appointment, practitioner);
                AppointmentDetailsView appointmentDetailsView = new AppointmentDetailsView();
                ViewModelBinder.Bind(appointmentDetails, appointmentDetailsView, null);


                if (mousePos.X > screenWidth - 500)
                {
                    appointmentDetailsView.Left = mousePos.X - (350 / ((AgendaVM.WorkingGrid.Width + 150) / screenWidth) + 50) * (7 / AgendaVM.NumberOfDaysShown);
                    if (AgendaVM.NumberOfDaysShown == 4 || AgendaVM.NumberOfDaysShown == 5)
                    {
                        appointmentDetailsView.Left = appointmentDetailsView.Left - 100;
                    }
                }
                else
                {
                    appointmentDetailsView.Left = mousePos.X - 100;
                }
                if (mousePos.Y > screenHeight - 500)
                {
                    appointmentDetailsView.Top = mousePos.Y - 700 / (AgendaVM.WorkingGrid.Height / screenHeight);
                }
                else if (mousePos.Y < 500)
                {
                    appointmentDetailsView.Top = mousePos.Y - 30;
                }
                else
                {
                    appointmentDetailsView.Top = mousePos.Y - 100;
                }
                appointmentDetailsView.ShowDialog();
                args.Handled = true;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ShowErrorView(ex);
            }
        }

        /// <summary>
        /// Hover variant of OpenAppointmentDetailsView with the same placement rules, but it takes
        /// the practitioner from the agenda's full practitioner list and has no try/catch of its
        /// own.
        /// </summary>
        public void OpenAppointmentDetails(object source, MouseEventArgs args)
        {
            Point mousePos = Mouse.GetPosition(Application.Current.MainWindow);
            var screenWidth = Application.Current.Windows[0].ActualWidth;
            var screenHeight = Application.Current.Windows[0].ActualHeight;

            Employee practitioner = AgendaVM.AllPractitioners.Where(p => p.IdEmployee == Appointment.IdEmployee).FirstOrDefault();
            AppointmentDetailsViewModel appointmentDetails = new AppointmentDetailsViewModel(_endpointFactory, AgendaVM, Appointment, practitioner);
            AppointmentDetailsView appointmentDetailsView = new AppointmentDetailsView();
            ViewModelBinder.Bind(appointmentDetails, appointmentDetailsView, null);

            if (mousePos.X > screenWidth - 500)
            {
                appointmentDetailsView.Left = mousePos.X - (350 / ((AgendaVM.WorkingGrid.Width + 150) / screenWidth) + 50) * (7 / AgendaVM.NumberOfDaysShown);
                if (AgendaVM.NumberOfDaysShown == 4 || AgendaVM.NumberOfDaysShown == 5)
                {
                    appointmentDetailsView.Left = appointmentDetailsView.Left - 100;
                }
            }
            else
            {
                appointmentDetailsView.Left = mousePos.X - 100;
            }

            if (mousePos.Y > screenHeight - 500)
            {
                appointmentDetailsView.Top = mousePos.Y - 700 / (AgendaVM.WorkingGrid.Height / screenHeight);
            }
            else if (mousePos.Y < 500)
            {
                appointmentDetailsView.Top = mousePos.Y - 30;
            }
            else
            {
                appointmentDetailsView.Top = mousePos.Y - 100;
            }

            appointmentDetailsView.ShowDialog();
            args.Handled = true;
        }

        /// <summary>
        /// Remark version of the hover popup, with the same placement rules as the appointment
        /// popups.
        /// </summary>
        public void OpenRemarkDetails(object source, MouseEventArgs args)
        {
            Point mousePos = Mouse.GetPosition(Application.Current.MainWindow);
            var screenWidth = Application.Current.Windows[0].ActualWidth;
            var screenHeight = Application.Current.Windows[0].ActualHeight;

            Employee practitioner = AgendaVM.AllPractitioners.Where(p => p.IdEmployee == AgendaRemark.IdEmployee).FirstOrDefault();
            RemarkDetailsViewModel remarkDetails = new RemarkDetailsViewModel(_endpointFactory, AgendaVM, AgendaRemark, practitioner);
            RemarkDetailsView remarkDetailsView = new RemarkDetailsView();
            ViewModelBinder.Bind(remarkDetails, remarkDetailsView, null);

            if (mousePos.X > screenWidth - 500)
            {
                remarkDetailsView.Left = mousePos.X - (350 / ((AgendaVM.WorkingGrid.Width + 150) / screenWidth) + 50) * (7 / AgendaVM.NumberOfDaysShown);
                if (AgendaVM.NumberOfDaysShown == 4 || AgendaVM.NumberOfDaysShown == 5)
                {
                    remarkDetailsView.Left = remarkDetailsView.Left - 100;
                }
            }
            else
            {
                remarkDetailsView.Left = mousePos.X - 100;
            }

            if (mousePos.Y > screenHeight - 500)
            {
                remarkDetailsView.Top = mousePos.Y - 700 / (AgendaVM.WorkingGrid.Height / screenHeight);
            }
            else if (mousePos.Y < 500)
            {
                remarkDetailsView.Top = mousePos.Y - 30;
            }
            else
            {
                remarkDetailsView.Top = mousePos.Y - 100;
            }

            remarkDetailsView.ShowDialog();
            args.Handled = true;
        }

        /// <summary>
        /// Target of the hover timer: the timer is stopped and discarded first so the popup opens
        /// once per hover, then the item kind picks the details view.
        /// </summary>
        public void OpenAppointmentDetailsViewOnHover(object source, MouseEventArgs args)
        {
            try
            {
                if (hoverTimer != null && hoverTimer.IsEnabled)
                {
                    hoverTimer.Stop();
                    hoverTimer = null;
                }
                if (ViewType == AgendaViewModel.ViewType.Remark)
                {
                    OpenRemarkDetails(source, args);
                    return;
                }
                OpenAppointmentDetails(source, args);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ShowErrorView(ex);
            }
        }
        /// <summary>
        /// Opens the add/edit dialog filled with the appointment's practitioner, room, clinic and
        /// patient. On OK a new block is built from the dialog's appointment and places itself
        /// during construction. Unless it was flagged for removal, it replaces this block's view,
        /// and this block leaves OccupationList and widens its former partners. In both outcomes
        /// the patient is fetched again from the shared people list.
        /// </summary>
        public void OpenEditAppointmentView()
        {
            try
            {
                Practitioner = SharedData.CompanyPractitioners.Where(p => p.IdEmployee == Appointment.IdEmployee).FirstOrDefault();
                CurRoom = AgendaVM.Rooms.Where(r => r.IdRoom == Appointment.IdRoom).FirstOrDefault();
                Clinic = SharedData.UserClinics.Where(c => c.IdClinic == Appointment.IdClinic).FirstOrDefault();
                Person patient = SharedData.People.Where(p => p.IdPerson == Appointment.IdPerson).FirstOrDefault();

                AddAppointmentView addAppView = new AddAppointmentView();
                AddAppointmentViewModel vm = new AddAppointmentViewModel(SharedData.CompanyPractitioners.ToList(), AgendaVM.Rooms.Where(r => r.IdClinic == Appointment.IdClinic).ToList(), default, default, Practitioner, AgendaVM._endpointFactory, Clinic, Appointment, CurRoom, patient, AgendaVM.IsPractitionerView, _liveUpdateService);
                ViewModelBinder.Bind(vm, addAppView, null);
                var dr = addAppView.ShowDialog();
                if (dr == true)
                {
                    Appointment.Person = SharedData.People.Where(p => p.IdPerson == Appointment.Person.IdPerson).FirstOrDefault();
                    AppointmentViewModel tempAPVM = new AppointmentViewModel(AgendaVM, vm.Appointment, AgendaVM.CurrentMode, ViewType);
                    if (!tempAPVM.ShouldBeDestroyed)
                    {
                        AgendaVM.WorkingGrid.Children.Remove(GetView() as UIElement);
                        OccupationList[Column / SubColumnsNum].Remove(this);
                        RestoreAppointmentWidths();
                        AgendaVM.WorkingGrid.Children.Add(tempAPVM.GetView() as UIElement);
                    }
                }
                else
                {
                    Appointment.Person = SharedData.People.Where(p => p.IdPerson == Appointment.Person.IdPerson).FirstOrDefault();
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ShowErrorView(ex);
            }
        }

        /// <summary>
        /// Opens the remark dialog and copies back the chosen room, times, text, practitioner,
        /// blocking flag and type. It then saves once per day of the chosen range: the first day
        /// updates the existing remark and each later day inserts a copy, so Monday to Wednesday is
        /// one update and two inserts. Each result replaces AgendaRemark, so the next insert starts
        /// from it. First() throws when the remark's clinic is not among the user's clinics, and
        /// the catch reports it.
        /// </summary>
        public async Task OpenEditRemarkView()
        {
            try
            {
                Practitioner = AgendaVM.ActivePractitioners.Where(p => p.IdEmployee == AgendaRemark.IdEmployee).FirstOrDefault();
                CurRoom = AgendaVM.Rooms.Where(r => r.IdRoom == AgendaRemark.IdRoom).FirstOrDefault();
                var clinic = SharedData.UserClinics.Where(c => c.IdClinic == AgendaRemark.IdClinic).First();
                var date = AgendaRemark.Date;
                var timeStart = AgendaRemark.TimeFrom;
                var timeEnd = AgendaRemark.TimeTo;
                var selectedTypeObj = SharedData.AgendaRemarkTypes.Where(art => art.IdAgendaRemarkType == AgendaRemark.IdAgendaRemarkType).FirstOrDefault();
                AddRemarkView addRemark = new AddRemarkView();
                AddRemarkViewModel vm = new AddRemarkViewModel(AgendaVM.CurrentMode, AgendaVM.ActivePractitioners.ToList(), Practitioner, date, timeStart, timeEnd, AgendaVM.Rooms.Where(rm => rm.IdClinic == AgendaRemark.IdClinic).ToList(), CurRoom, AgendaRemark, false, clinic, SharedData.AgendaRemarkTypes, selectedTypeObj, _liveUpdateService);
                ViewModelBinder.Bind(vm, addRemark, null);
                if (addRemark.ShowDialog() == true)
                {
                    AgendaRemark.IdRoom = vm.SelectedRoom.IdRoom;
                    AgendaRemark.TimeFrom = vm.SelectedTime;
                    AgendaRemark.TimeTo = vm.SelectedTimeTo;
                    AgendaRemark.Text = vm.Remark;
                    AgendaRemark.IdEmployee = vm.SelectedPractitioner.IdEmployee;
                    AppointmentText = AgendaRemark.Text;
                    AgendaRemark.BlockAppointments = vm.BlockAppointments;
                    AgendaRemark.AgendaRemarkType = vm.SelectedAgendaRemarkType;
                    AgendaRemark.IdAgendaRemarkType = vm.SelectedAgendaRemarkType.IdAgendaRemarkType;
                    SetAgendaRemarkColor();
                    int counter = 0;
                    for (var day = vm.SelectedDate.Date; day.Date <= vm.SelectedDateTo.Date; day = day.AddDays(1))
                    {
                        AgendaRemark.Date = new DateTime(day.Year, day.Month, day.Day);
                        if (counter == 0)
                        {
                            AgendaRemark = await AgendaVM._endpointFactory.AgendaRemarkEndpoint.UpdateAgendaRemark(AgendaRemark);
                        }
                        else
                        {
                            AgendaRemark = await AgendaVM._endpointFactory.AgendaRemarkEndpoint.InsertAgendaRemark(AgendaRemark);
                        }
                        counter++;
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ShowErrorView(ex);
            }
        }

        /// <summary>
        /// Hands off to the agenda view model's add-appointment flow.
        /// </summary>
        public async Task AddAppointment(object sender, EventArgs args)
        {
            try
            {
                AgendaVM.StartAddAppointentViewAsync();
            }
            catch (Exception ex)
            {
                SELRELIA.CommonViews.Common.ExceptionHelper.ShowErrorView(ex);
            }
        }

        /// <summary>
        /// Hands off to the agenda view model's new-remark flow.
        /// </summary>
        public async Task NewRemarkViewOpen()
        {
            try
            {
                AgendaVM.NewRemarkViewOpen();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ShowErrorView(ex);
            }
        }

        /// <summary>
        /// Shows the company selection dialog modally.
        /// </summary>
        public void OpenAddMedicalHistory(object source)
        {
            SELRELIA.CommonViews.Views.SelectCompanyView sc = new SELRELIA.CommonViews.Views.SelectCompanyView();
            SELRELIA.CommonViews.ViewModels.SelectCompanyViewModel scml = new SELRELIA.CommonViews.ViewModels.SelectCompanyViewModel();
            ViewModelBinder.Bind(scml, sc, null);
            sc.ShowDialog();
        }

        /// <summary>
        /// True when the shared phone pattern matches; Regex.IsMatch also accepts a match inside a
        /// longer string unless the pattern is anchored.
        /// </summary>
        public bool ValidateNumber(string num)
        {
            Regex rx = new Regex(SharedData.RegexPhoneValidator);
            if (rx.IsMatch(num))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Modal printer settings for the shared selected clinic.
        /// </summary>
        public async Task OpenPrinterSettings()
        {
            try
            {
                var vm = new SELRELIA.CommonViews.ViewModels.PrinterSettingsViewModel(null, SELRELIA.Library.Classes.SharedData.EndpointFactory, SELRELIA.Library.Classes.SharedData.SelectedClinic);
                SELRELIA.CommonViews.Views.PrinterSettingsView v = new SELRELIA.CommonViews.Views.PrinterSettingsView();
                ViewModelBinder.Bind(vm, v, null);
                v.ShowDialog();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ShowErrorView(ex);
            }
        }
        /// <summary>
        /// With empty card settings it warns and opens the printer settings, then checks again, so
        /// the card prints only if that dialog filled them in.
        /// </summary>
        public async Task ShowAppointmentCard(object source)
        {
            try
            {
                if (ClientSettingsManager.AreAppCardSettingsEmpty())
                {
                    DisplayInfoHelper.ShowShortInfoMessage(Resources.appointmentCardPrinterSettings, true, SELRELIA.CommonViews.Common.InfoType.Warning);
                    await OpenPrinterSettings();
                }
                if (!ClientSettingsManager.AreAppCardSettingsEmpty())
                {
                    await AppCardPrintingManager.PrintAppointmentCard(Appointment, AgendaVM._endpointFactory, false);
                    DisplayInfoHelper.ShowShortInfoMessage(Resources.appointmentCardPrinted, true, SELRELIA.CommonViews.Common.InfoType.Success);
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ErrorHandling(ex, "Card printing error");
            }
        }

        /// <summary>
        /// Appends one entry per appointment to the passed list and returns that same list;
        /// Practitioner is null when no employee matches.
        /// </summary>
        public List<AppointmentData> WrapAppointmentData(List<Appointment> list, List<AppointmentData> data)
        {
            foreach (Appointment app in list)
            {
                data.Add(new AppointmentData() { Appointment = app, Practitioner = SharedData.AllEmployees.Where(p => p.IdEmployee == app.IdEmployee).FirstOrDefault() });
            }
            return data;
        }

        public async Task SelectThisPatientAsync()
        {
            await AgendaVM.SetPatientAsync(Appointment.Person);
        }

        /// <summary>
        /// async void, so errors from selecting the patient or opening the dashboard are caught
        /// here and never reach a caller. The patient is set before the dashboard opens.
        /// </summary>
        public async void OpenPatientDashboard()
        {
            try
            {
                await SelectThisPatientAsync();
                AgendaVM.CallPatientDashboard(Appointment);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ErrorHandling(ex, "Open patient dashboard failed.");
            }
        }
        /// <summary>
        /// Writes this instance's column, row and spans onto vm's view, so another instance passed
        /// in gets this block's position.
        /// </summary>
        public void PlaceControlInGrid(AppointmentViewModel vm)
        {
            Grid.SetColumn(vm.appView, Column);
            Grid.SetColumnSpan(vm.appView, ColumnSpan);
            Grid.SetRow(vm.appView, Row);
            Grid.SetRowSpan(vm.appView, RowSpan);
        }

        /// <summary>
        /// Returns the Json.NET text that IsObjectChanged compares, after normalizing the DateTime
        /// kinds on obj in place; any error is rethrown.
        /// </summary>
        public string Serialize(object obj)
        {
            try
            {
                DataContractJsonSerializer serializer = new DataContractJsonSerializer(obj.GetType());
                using (var ms = new MemoryStream())
                {
                    AdjustDateTimeProperties(obj);
                    return SerializeObjectWithJsonNet(obj);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Relabels each public DateTime or DateTime? property whose kind is Unspecified or Local
        /// as Utc without shifting its clock value, so equal times serialize the same whatever
        /// their kind. Only obj's own properties are visited; nested objects keep their values.
        /// </summary>
        public void AdjustDateTimeProperties(object obj)
        {
            var minDateSpecified = DateTime.SpecifyKind(DateTime.MaxValue.AddYears(-1), DateTimeKind.Utc);
            var maxDateSpecified = DateTime.SpecifyKind(DateTime.MinValue.AddYears(1), DateTimeKind.Utc);

            var properties = obj.GetType().GetProperties();
            foreach (var propertyInfo in properties)
            {
                if (propertyInfo.PropertyType == typeof(DateTime) || propertyInfo.PropertyType == typeof(DateTime?))
                {
                    DateTime? dateTimeValue = (propertyInfo.GetValue(obj) as DateTime?);
                    if (dateTimeValue.HasValue)
                    {
                        if (dateTimeValue.Value.Kind == DateTimeKind.Unspecified || dateTimeValue.Value.Kind == DateTimeKind.Local)
                        {
                            dateTimeValue = DateTime.SpecifyKind(dateTimeValue.Value, DateTimeKind.Utc);
                        }

                        propertyInfo.SetValue(obj, dateTimeValue);
                    }
                }
            }
        }

        /// <summary>
        /// Writes ISO 8601 dates in UTC; since the kinds are already Utc, no conversion shifts the
        /// values.
        /// </summary>
        public string SerializeObjectWithJsonNet(object obj)
        {
            return JsonConvert.SerializeObject(obj, new JsonSerializerSettings { DateFormatHandling = DateFormatHandling.IsoDateFormat, DateTimeZoneHandling = DateTimeZoneHandling.Utc });
        }
    }
}

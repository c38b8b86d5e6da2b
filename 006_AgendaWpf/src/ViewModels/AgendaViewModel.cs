/*
 * Drives a weekly agenda screen for clinics. It loads rooms or clinics, practitioner working
 * times, holidays, appointments and agenda remarks through endpoint objects, and places each item
 * as a view in WPF Grids whose 96 rows are quarter hours and whose columns are days multiplied by
 * rooms (clinic view) or by the user's clinics (practitioner view). The view's Loaded handlers
 * hand over the grids and only act before IsFirstLoadCompleted is set; PractitionersLoaded then
 * rebuilds everything through LoadRoomsOrClinics. A second mode shows a month grid for editing
 * working times. Live-update events reload the week when a change falls inside Monday to Sunday.
 */
#region

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Media;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using AgendaWpf.Views;
using Caliburn.Micro;
using SELRELIA.CommonViews.Common;
using SELRELIA.CommonViews.ViewModels;
using SELRELIA.CommonViews.Views;
using SELRELIA.Library.Api;
using SELRELIA.Library.Classes;
using SELRELIA.Library.Services;
using SELRELIA.Library.Utils;
using SELRELIA.Patients.ViewModels;
using SELRELIA.Patients.Views;
using PelleZo;
using PelleZo.ApiRequest;
using PelleZo.ApiResponse;
using MaterialDesignThemes.Wpf;
using Point = System.Windows.Point;
using Window = System.Windows.Window;

#endregion

namespace AgendaWpf.ViewModels
{
    public class AgendaViewModel : Screen
    {
        /// <summary>
        /// Order matters here. The endpoint factory is assigned before SetSelectedInterval, because
        /// setting Monday starts AddOrDisplay, which calls the note endpoint. SetSelectedInterval
        /// and SignalR are async but contain no await, so both finish before the next line runs.
        /// </summary>
        public AgendaViewModel(EndpointFactory endpointFactory, User user, Clinic clinic, LiveUpdateService liveUpdateService, Window ownerWindow)
        {
            this.liveUpdateService      = liveUpdateService;
            this._ownerWindow           = ownerWindow;
            // Attaches the appointment and remark change handlers, so live updates can reach this
            // instance from the start.
            this.SignalR(liveUpdateService);

            // An empty id means no practitioner is chosen yet. LoadCalendarWorkingTimes tests for
            // this and then falls back to the first active practitioner.
            this.IdSelectedPractitioner = "";
            this.CurrentUser            = user;

            this._endpointFactory                 = endpointFactory;
            // The interval labels are built before any grid, because they supply the text for the
            // 96 quarter-hour rows.
            this.LoadIntervals();
            // The week starts from today. SetSelectedInterval on the next line derives Monday to
            // Sunday from this value.
            this.SelectedDate                     = DateTime.Now;
            this.SetSelectedInterval();
            this.IsClinicView                     = true;
            this.IsEditWorkingTimeMode            = false;
            this._selectedClinic                  = clinic;
            this._idSelectedClinic                = clinic.IdClinic;
            // Uses the same year and month as the currentYearIndex and currentMonthIndex field
            // defaults, so the month grid and its navigation start in step. For example, February
            // of a leap year gives 29 entries.
            this.DaysOfCurrentMonth               = CalculateDaysOfCurrentMonth(DateTime.Now.Year, DateTime.Now.Month);
            this.GifSource                        = _source + "\\circle.gif";
            // Subscribes to a static event, so the shared data holds a reference to this view
            // model from now on.
            SharedData.ReloadPerson               += this.SharedData_ReloadPerson;
            this.IsCalendarOpen                   = true;
        }

        /// <summary>
        /// Runs when a person is reloaded elsewhere. If that person is the selected patient
        /// (matched by IdPerson) or the patient just created in the add-patient window (matched by
        /// PersonNo), the patient panel is refreshed. The week is then reloaded if any loaded
        /// appointment belongs to that person.
        /// </summary>
        private async void SharedData_ReloadPerson(List<Person> people, Person person)
        {
            if (this._selectedPatient?.IdPerson == person.IdPerson ||
                this._selectedPatientTemp?.PersonNo == person.PersonNo)
            {
                await SetPatientAsync(person);
            }

            // A single match is enough: LoadAppointments redraws the whole week, so the loop stops
            // after the first reload.
            foreach (var app in this.Apps)
            {
                if (app.IdPerson == person.IdPerson)
                {
                    await LoadAppointments();
                    break;
                }
            }
        }

        /// <summary>
        /// Only the handler registration happens here; group membership is handled later through
        /// JoinGroup and LeaveGroup in SetClinicView, SetPractitionerView and the view switches.
        /// </summary>
        public async Task SignalR(LiveUpdateService liveUpdateService)
        {
            liveUpdateService.AppointmentChanged   += this.LiveUpdateService_AppointmentChanged;
            liveUpdateService.AgendaRemarkChanged += this.LiveUpdateService_AgendaRemarkChanged;
        }

        /// <summary>
        /// Reloads only for remarks inside the shown week. In clinic view any remark in
        /// Monday..Sunday qualifies. In practitioner view the remark must also belong to the
        /// selected doctor. The Hand sound marks remark changes, while appointment changes use
        /// Beep.
        /// </summary>
        private async void LiveUpdateService_AgendaRemarkChanged(string group, AgendaRemark remark)
        {
            if (this.CurrentMode == Mode.ClinicView)
            {
                // Both bounds are inclusive and compare with midnight of Monday and Sunday. A
                // remark dated Sunday at 00:00 passes, but one carrying a later time on Sunday
                // falls outside.
                if (remark.Date >= this.Monday.Date && remark.Date <= this.Sunday.Date)
                {
                    await LoadAppointments();
                    SystemSounds.Hand.Play();
                    this.SetVisibleGridRange();
                }
            }
            else
            {
                // In practitioner view this reads _selectedDoctor, which LoadPractitioners sets to
                // the first active practitioner on first load.
                if (remark.IdEmployee == this._selectedDoctor.IdEmployee && remark.Date >= this.Monday.Date &&
                    remark.Date <= this.Sunday.Date)
                {
                    await LoadAppointments();
                    SystemSounds.Hand.Play();
                    // After the reload, SetVisibleGridRange scrolls to the earliest hour and
                    // resets the number of visible day columns, since the new data may change
                    // both.
                    this.SetVisibleGridRange();
                }
            }
        }

        /// <summary>
        /// Mirrors the remark handler for appointments. In clinic view it reloads for any
        /// appointment in the shown week; in practitioner view only for the selected doctor's
        /// appointments. Beep distinguishes these changes from remark changes.
        /// </summary>
        private async void LiveUpdateService_AppointmentChanged(string group, Appointment appointment)
        {
            if (this.CurrentMode == Mode.ClinicView)
            {
                if (appointment.Date >= this.Monday.Date && appointment.Date <= this.Sunday.Date)
                {
                    await LoadAppointments();
                    SystemSounds.Beep.Play();
                    this.SetVisibleGridRange();
                }
            }
            else
            {
                if (appointment.IdEmployee == this._selectedDoctor.IdEmployee && appointment.Date >= this.Monday.Date &&
                    appointment.Date <= this.Sunday.Date)
                {
                    await LoadAppointments();
                    SystemSounds.Beep.Play();
                    this.SetVisibleGridRange();
                }
            }
        }
        /// <summary>
        /// Upper limit for the auto-scroll hour. SetVisibleGridRange scrolls to the smaller of this
        /// and the earliest appointment hour.
        /// </summary>
        private const    int                                  _startWorkingHour         = 8;
        /// <summary>
        /// Used to join and leave live-update groups. Group names are "C" plus a clinic id and
        /// "Com" plus a company id.
        /// </summary>
        public LiveUpdateService                              liveUpdateService;
        private readonly Window                               _ownerWindow;
        private readonly object                               _ownerViewModel;
        private          Mode                                 _currentMode;
        private          User                                 _currentUser;
        /// <summary>
        /// Supplies every endpoint used below. It must be assigned before anything that loads data,
        /// including the Monday setter.
        /// </summary>
        public           EndpointFactory                      _endpointFactory;
        private          double                               _heightOfCanvas;
        /// <summary>
        /// Holds the id of the clinic whose rooms form the columns in clinic view. It is also the
        /// key for ClinicHolidays.
        /// </summary>
        private          string                               _idSelectedClinic         = "";
        private          string                               _idSelectedPractitioner   = "";
        private          int                                  _numberOfClinics;
        private          int                                  _numberOfRooms;
        private          double                               _widthOfGrid;
        private          double                               _widthOfLabel             = 50;
        private          Grid                                 _workingGrid;
        private          Grid                                 _timeWorkingGrid;
        private          Grid                                 _calendarWorkingGrid;
        private          Grid                                 _spinnerGrid;
        private          Grid                                 _roomsClinicsGrid;
        private          Grid                                 _mainGrid;
        private          int                                  _temp;
        /// <summary>
        /// The header and working-time grids always span seven days, whatever NumberOfDaysShown
        /// says.
        /// </summary>
        private          int                                  _numberOfDays             = 7;
        /// <summary>
        /// 24 hours times 4 quarter hours gives 96 slots, matching the 96 labels from
        /// LoadIntervals.
        /// </summary>
        private          int                                  _totalNumOfAppointmentIntervals    = 96;
        /// <summary>
        /// Pixel height of one quarter-hour row. The grid builders use a literal 18 for each row,
        /// so the pixel-to-row conversions that divide by HeightOfRow stay aligned only while this
        /// value is 18.
        /// </summary>
        private          double                               _heightOfRow              = 18;
        /// <summary>
        /// Each room column of WorkingGrid is split into this many sub-columns. For example, 3
        /// rooms give 7 × 3 × 12 = 252 columns.
        /// </summary>
        private          int                                  _subColumnsNum            = 12;
        private          bool                                 _isCalendarOpen           = true;
        private          string                               _selectedWeek;
        private          int                                  _selectedDoctorIndex;
        private          bool                                 _staysOpen;
        private          Point                                currentPoint;
        private          AppointmentViewModel                 _currentAppVM;
        private          bool                                 _isAppSelected;
        private          bool                                 _isClinicView             = true;
        private          bool                                 _isPractitionerView       = true;
        private          bool                                 _isEditWorkingTimeMode    = true;
        private          Visibility                           _isWorkingTimeViewActive  = Visibility.Collapsed;
        private          Visibility                           _spinnerGridVisibility    = Visibility.Collapsed;
        private          Visibility                           _selectedPatientVisibility  = Visibility.Collapsed;
        private          Visibility                           _no3RectVisibility        = Visibility.Visible;
        private          Visibility                           _no4RectVisibility        = Visibility.Collapsed;
        private          Visibility                           _isSpinningVisibility     = Visibility.Hidden;
        /// <summary>
        /// Border brush for the room headers in clinic view. Practitioner-view headers use
        /// DodgerBlue instead.
        /// </summary>
        private          Brush                                lineColor                 = (SolidColorBrush) new BrushConverter().ConvertFrom("#FF2463AE");
        public           bool                                 isFirstLoad               = true;
        /// <summary>
        /// Becomes true once WindowLoaded's queued dispatcher callback runs. After that, every
        /// Loaded handler here ignores further calls, so reloading the view does not reset the
        /// grids.
        /// </summary>
        public           bool                                 IsFirstLoadCompleted;
        private          Calendar                             _agendaCalendar;
        /// <summary>
        /// How many of the seven day columns fit the visible width. MinWidth is the usable width
        /// times 7 divided by this value, so 5 makes the content 1.4 times the width and
        /// scrollable.
        /// </summary>
        private          int                                  _numberOfDaysShown        = 5;
        private          DateTime                             _monday;
        private          DateTime                             _tuesday;
        private          DateTime                             _wednesday;
        private          DateTime                             _thursday;
        private          DateTime                             _friday;
        private          DateTime                             _saturday;
        private          DateTime                             _sunday;
        private          DateTime                             _selectedDate;
        /// <summary>
        /// Stores the appointment-mode date while the month working-time grid is active.
        /// EditWorkingTime restores it when switching back.
        /// </summary>
        private          DateTime                             _selectedDateTemp;
        private          double                               _minWidth;
        private          double                               _oldWindowWidth;
        private          double                               _newWindowWidth;
        /// <summary>
        /// X1, X2, Y1 and Y2 are the end points of the current-time line, computed by
        /// CalculateCurrentTimeline and rescaled on resize and column changes.
        /// </summary>
        private          double                               _x1;
        private          double                               _x2;
        private          double                               _y1;
        private          double                               _y2;
        /// <summary>
        /// Width of the vertical scrollbar. Together with twice intervalsWidth (the time label
        /// columns on both sides), it is subtracted from the window width to get the usable grid
        /// width.
        /// </summary>
        private          double                               scrollWidth               = 17;
        private          double                               intervalsWidth            = 40;
        /// <summary>
        /// Background thread from SpinnerGridLoaded that recomputes the time line every minute.
        /// </summary>
        private          Thread                               RefreshThread;
        private          Thread                               CalendarThread;
        /// <summary>
        /// Chooses between moving and copying on paste. When true, the pasted item is updated in
        /// place; otherwise a new record is inserted.
        /// </summary>
        private          bool                                 _isCut;
        private          SolidColorBrush                      _colorMonday;
        private          SolidColorBrush                      _colorTuesday;
        private          SolidColorBrush                      _colorWednesday;
        private          SolidColorBrush                      _colorThursday;
        private          SolidColorBrush                      _colorFriday;
        private          SolidColorBrush                      _colorSaturday;
        private          SolidColorBrush                      _colorSunday;
        private          PackIconKind                         _iconMonday               = PackIconKind.CalendarOutline;
        private          PackIconKind                         _iconTuesday              = PackIconKind.CalendarOutline;
        private          PackIconKind                         _iconWednesday            = PackIconKind.CalendarOutline;
        private          PackIconKind                         _iconThursday             = PackIconKind.CalendarOutline;
        private          PackIconKind                         _iconFriday               = PackIconKind.CalendarOutline;
        private          PackIconKind                         _iconSaturday             = PackIconKind.CalendarOutline;
        private          PackIconKind                         _iconSunday               = PackIconKind.CalendarOutline;
        private          BindableCollection<Note>             _notesMonday;
        private          BindableCollection<Note>             _notesTuesday;
        private          BindableCollection<Note>             _notesWednesday;
        private          BindableCollection<Note>             _notesThursday;
        private          BindableCollection<Note>             _notesFriday;
        private          BindableCollection<Note>             _notesSaturday;
        private          BindableCollection<Note>             _notesSunday;
        private          ListView                             _clinicListView;
        private          bool                                 _isPractitionerViewCurrent;
        private          Person                               _selectedPatient;
        /// <summary>
        /// Holds a person just created in the add-patient window. SharedData_ReloadPerson matches
        /// it by PersonNo and then selects the person fully.
        /// </summary>
        private          Person                               _selectedPatientTemp;
        private          Employee                             _selectedDoctor;
        private          Clinic                               _selectedClinic;
        private          Visibility                           _isCurrentWeek            = Visibility.Visible;
        private          Visibility                           _selectPatVisibility      = Visibility.Visible;
        private          Visibility                           _clinicMenuVisibility     = Visibility.Visible;
        private          Visibility                           _practitionerMenuVisibility = Visibility.Visible;
        private          Visibility                           _isAppointmentViewActive  = Visibility.Visible;
        private          Visibility                           _editWorkingTimeVisibility  = Visibility.Visible;
        private          Visibility                           _showAppointmentsVisibility = Visibility.Visible;
        private          Visibility                           _no5RectVisibility        = Visibility.Visible;
        private          Visibility                           _no7RectVisibility        = Visibility.Visible;
        private          BindableCollection<string>           _intervals;
        private          BindableCollection<Employee>         _allPractitioners;
        private          BindableCollection<Employee>         _activePractitioners;
        private          BindableCollection<DateTime>         _daysOfCurrentMonth;
        /// <summary>
        /// Captured in ScrollLoaded. ScrollToHour returns early while it is null.
        /// </summary>
        private          ScrollViewer                         scrollViewer;
        private          string                               _col3Color;
        private          string                               _col4Color;
        private          string                               _col5Color;
        private          string                               _col7Color;
        private          Image                                _doctorImage;
        private          Image                                _personImage;
        private          string                               _gifSource                = "";
        private          double                               _dayWidth;
        private          double                               _workingCalendarWidth;
        /// <summary>
        /// Size and offsets of the draggable popup. The PopUp_ mouse handlers change the two
        /// offsets while dragging.
        /// </summary>
        private          double                               _popUpHeight              = 280;
        private          double                               _popUpWidth               = 250;
        private          double                               _popUpHorizontalOffset    = 135;
        private          double                               _popUpVerticalOffset      = 360;
        private          Grid                                 _calendarPositionGrid;
        private          TranslateTransform                   _actualRenderTransform;
        /// <summary>
        /// anchorPoint is the last mouse position relative to MainGrid during a drag. Each move
        /// shifts the popup by the difference from it and then replaces it.
        /// </summary>
        private          Point                                anchorPoint;
        private          Point                                startPoint;
        private          Point                                gridPoint;
        private          Point                                nextPoint;
        private          Point                                currPoint;
        private          bool                                 isInDrag;
        /// <summary>
        /// MinWidth from appointment mode, saved while the month grid widens MinWidth to the
        /// calendar width.
        /// </summary>
        private          double                               MinWidthTemp;
        /// <summary>
        /// List of column-count choices whose item Tags hold 5, 6 or 7. SetColumsVisible selects
        /// the item matching the current count.
        /// </summary>
        public           ListView                             SetVisibleColumnsLV;
        private          double                               _appointmentWidth;
        private          string                               _selectedItemColor        = "#328dad";
        public           string                               IdCompany                 = "";
        private          BackgroundWorker                     worker                    = new BackgroundWorker();
        /// <summary>
        /// Month (1..12) and year shown in the month grid. The next/previous loaders wrap them at
        /// the year boundary.
        /// </summary>
        public           int                                  currentMonthIndex         = DateTime.Now.Month;
        public           int                                  currentYearIndex          = DateTime.Now.Year;
        private          string                               _source                   = System.IO.Directory.GetCurrentDirectory() + "\\TextImages";
        /// <summary>
        /// Earliest start hour among the loaded appointments. It changes only when a week has
        /// appointments, so an empty week keeps the previous value.
        /// </summary>
        private          int                                  minAppStartHour           = 8;
        public           string                               path = @"H:/Repo/SELRELIAWebApi/AgendaWpf/Images/";
        string appDataPath = Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData);

        public TranslateTransform ActualRenderTransform
        {
            get => _actualRenderTransform;
            set
            {
                _actualRenderTransform = value;
                NotifyOfPropertyChange(() => ActualRenderTransform);
            }
        }

        public Grid CalendarPositionGrid
        {
            get => _calendarPositionGrid;
            set
            {
                _calendarPositionGrid = value;
                NotifyOfPropertyChange(() => CalendarPositionGrid);
            }
        }

        public string GifSource
        {
            get => _gifSource;
            set
            {
                _gifSource = value;
                NotifyOfPropertyChange(() => GifSource);
            }
        }

        public double DayWidth
        {
            get => _dayWidth;
            set
            {
                _dayWidth = value;
                NotifyOfPropertyChange(() => DayWidth);
            }
        }

        public double AppointmentWidth
        {
            get => _appointmentWidth;
            set
            {
                _appointmentWidth = value;
                NotifyOfPropertyChange(() => AppointmentWidth);
            }
        }

        public Image DoctorImage
        {
            get => _doctorImage;
            set
            {
                _doctorImage = value;
                NotifyOfPropertyChange(() => DoctorImage);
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

        /// <summary>
        /// Creates a new AppointmentViewModel on every read, so two reads never return the same
        /// instance.
        /// </summary>
        public AppointmentViewModel AppViewModel => new AppointmentViewModel(this);

        public int SelectedDoctorIndex
        {
            get => _selectedDoctorIndex;
            set
            {
                _selectedDoctorIndex = value;
                NotifyOfPropertyChange(() => SelectedDoctorIndex);
            }
        }

        /// <summary>
        /// A non-null patient shows the patient panel and hides the select button. Setting null
        /// changes neither visibility, which is why UnSelectPerson collapses the panel itself.
        /// Every assignment also forgets the temporary new patient.
        /// </summary>
        public Person SelectedPatient
        {
            get => _selectedPatient;
            set
            {
                _selectedPatient = value;

                if (SelectedPatient != null)
                {
                    SelectedPatientVisibility = Visibility.Visible;
                    SelectPatVisibility       = Visibility.Collapsed;
                }

                _selectedPatientTemp = null;
                NotifyOfPropertyChange(() => SelectedPatient);
            }
        }

        public bool IsPractitionerViewCurrent
        {
            get => _isPractitionerViewCurrent;
            set
            {
                _isPractitionerViewCurrent = value;
                NotifyOfPropertyChange(() => IsPractitionerViewCurrent);
            }
        }

        public string IdSelectedPractitioner
        {
            get => _idSelectedPractitioner;
            set
            {
                _idSelectedPractitioner = value;
                NotifyOfPropertyChange(() => IdSelectedPractitioner);
            }
        }

        public string IdSelectedClinic
        {
            get => _idSelectedClinic;
            set
            {
                _idSelectedClinic = value;
                NotifyOfPropertyChange(() => IdSelectedClinic);
            }
        }

        public ListView ClinicListView
        {
            get => _clinicListView;
            set
            {
                _clinicListView = value;
                NotifyOfPropertyChange(() => ClinicListView);
            }
        }

        public Mode CurrentMode
        {
            get => _currentMode;
            set
            {
                _currentMode = value;
                NotifyOfPropertyChange(() => CurrentMode);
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

        public double PopUpVerticalOffset
        {
            get => _popUpVerticalOffset;
            set
            {
                _popUpVerticalOffset = value;
                NotifyOfPropertyChange(() => PopUpVerticalOffset);
            }
        }

        public double PopUpHeight
        {
            get => _popUpHeight;
            set
            {
                _popUpHeight = value;
                NotifyOfPropertyChange(() => PopUpHeight);
            }
        }

        public double PopUpWidth
        {
            get => _popUpWidth;
            set
            {
                _popUpWidth = value;
                NotifyOfPropertyChange(() => PopUpWidth);
            }
        }

        public int SubColumnsNum
        {
            get => _subColumnsNum;
            set
            {
                _subColumnsNum = value;
                NotifyOfPropertyChange(() => SubColumnsNum);
            }
        }

        public int Temp
        {
            get => _temp;
            set
            {
                _temp = value;
                NotifyOfPropertyChange(() => Temp);
            }
        }

        /// <summary>
        /// The getter derives the value from CurrentAppVM each time, so a value written through the
        /// setter holds only until the next read.
        /// </summary>
        public bool IsAppSelected
        {
            get
            {
                if (this.CurrentAppVM == null)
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
        /// Also raises IsAppSelected, because that property is computed from this one.
        /// </summary>
        public AppointmentViewModel CurrentAppVM
        {
            get => _currentAppVM;
            set
            {
                _currentAppVM = value;
                NotifyOfPropertyChange(() => CurrentAppVM);
                NotifyOfPropertyChange(() => IsAppSelected);
            }
        }

        /// <summary>
        /// Loads the practitioner's image only for a non-null doctor, but always publishes the
        /// value, null included, to SharedData.SelectedAgendaPractitioner for other screens.
        /// </summary>
        public Employee SelectedDoctor
        {
            get => _selectedDoctor;
            set
            {
                _selectedDoctor = value;
                if (_selectedDoctor != null)
                {
                    DoctorImage = ImageManager.GetPractitionerImageFromLocalFolder(_selectedDoctor);
                }

                SharedData.SelectedAgendaPractitioner = _selectedDoctor;
                NotifyOfPropertyChange(() => SelectedDoctor);
            }
        }

        public Clinic SelectedClinic
        {
            get => _selectedClinic;
            set
            {
                _selectedClinic = value;
                NotifyOfPropertyChange(() => SelectedClinic);
            }
        }

        public int TotalNumOfAppointmentIntervals
        {
            get => _totalNumOfAppointmentIntervals;
            set
            {
                _totalNumOfAppointmentIntervals = value;
                NotifyOfPropertyChange(() => TotalNumOfAppointmentIntervals);
            }
        }

        public Grid WorkingGrid
        {
            get => _workingGrid;
            set
            {
                _workingGrid = value;
                NotifyOfPropertyChange(() => WorkingGrid);
            }
        }

        public Grid MainGrid
        {
            get => _mainGrid;
            set
            {
                _mainGrid = value;
                NotifyOfPropertyChange(() => MainGrid);
            }
        }

        public Grid RoomsClinicsGrid
        {
            get => _roomsClinicsGrid;
            set
            {
                _roomsClinicsGrid = value;
                NotifyOfPropertyChange(() => RoomsClinicsGrid);
            }
        }

        public Grid TimeWorkingGrid
        {
            get => _timeWorkingGrid;
            set
            {
                _timeWorkingGrid = value;
                NotifyOfPropertyChange(() => TimeWorkingGrid);
            }
        }

        public Grid CalendarWorkingGrid
        {
            get => _calendarWorkingGrid;
            set
            {
                _calendarWorkingGrid = value;
                NotifyOfPropertyChange(() => CalendarWorkingGrid);
            }
        }

        public Grid SpinnerGrid
        {
            get => _spinnerGrid;
            set
            {
                _spinnerGrid = value;
                NotifyOfPropertyChange(() => SpinnerGrid);
            }
        }

        public int NumberOfDays
        {
            get => _numberOfDays;
            set
            {
                _numberOfDays = value;
                NotifyOfPropertyChange(() => NumberOfDays);
            }
        }

        public int NumberOfRooms
        {
            get => _numberOfRooms;
            set
            {
                _numberOfRooms = value;
                NotifyOfPropertyChange(() => NumberOfRooms);
            }
        }

        public int NumberOfClinics
        {
            get => _numberOfClinics;
            set
            {
                _numberOfClinics = value;
                NotifyOfPropertyChange(() => NumberOfClinics);
            }
        }

        public double WidthOfGrid
        {
            get => _widthOfGrid;
            set
            {
                _widthOfGrid = value;
                NotifyOfPropertyChange(() => WidthOfGrid);
            }
        }

        public double WidthOfLabel
        {
            get => _widthOfLabel;
            set
            {
                _widthOfLabel = value;
                NotifyOfPropertyChange(() => WidthOfLabel);
            }
        }

        /// <summary>
        /// The getter always derives the height from the 96 rows: 96 × 18 = 1728 pixels by default.
        /// The setter's stored value only raises the change notification.
        /// </summary>
        public double HeightOfCanvas
        {
            get => 96 * HeightOfRow;
            set
            {
                _heightOfCanvas = value;
                NotifyOfPropertyChange(() => HeightOfCanvas);
            }
        }

        public double HeightOfRow
        {
            get => _heightOfRow;
            set
            {
                _heightOfRow = value;
                NotifyOfPropertyChange(() => HeightOfRow);
            }
        }

        public string SelectedWeek
        {
            get => _selectedWeek;
            set
            {
                _selectedWeek = value;
                NotifyOfPropertyChange(() => SelectedWeek);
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

        /// <summary>
        /// Keeps IsPractitionerView as the inverse of this flag. The clinic and practitioner menus
        /// are switched only while the appointment view is active; in working-time mode both menus
        /// stay as EditWorkingTime set them.
        /// </summary>
        public bool IsClinicView
        {
            get => _isClinicView;
            set
            {
                _isClinicView = value;
                NotifyOfPropertyChange(() => IsClinicView);
                this.IsPractitionerView = !_isClinicView;
                if (_isClinicView == true)
                {
                    if (this.IsAppointmentViewActive == Visibility.Visible)
                    {
                        this.ClinicMenuVisibility       = Visibility.Visible;
                        this.PractitionerMenuVisibility = Visibility.Collapsed;
                    }
                }
                else 
                {
                    if (this.IsAppointmentViewActive == Visibility.Visible)
                    {
                        this.ClinicMenuVisibility       = Visibility.Collapsed;
                        this.PractitionerMenuVisibility = Visibility.Visible;
                    }
                }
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

        public bool StaysOpen
        {
            get => _staysOpen;
            set
            {
                _staysOpen = value;
                NotifyOfPropertyChange(() => StaysOpen);
            }
        }

        public Calendar AgendaCalendar
        {
            get => _agendaCalendar;
            set
            {
                _agendaCalendar = value;
                NotifyOfPropertyChange(() => AgendaCalendar);
            }
        }

        /// <summary>
        /// Each new Monday starts AddOrDisplay without awaiting it. That method refreshes the notes
        /// for every day of the week, and its own try/catch reports failures. Its filters for
        /// Tuesday to Sunday run only after the awaited notes request returns.
        /// </summary>
        public DateTime Monday
        {
            get => _monday;
            set
            {
                _monday = value;
                AddOrDisplay();
                NotifyOfPropertyChange(() => Monday);
            }
        }

        public DateTime Tuesday
        {
            get => _tuesday;
            set
            {
                _tuesday = value;
                NotifyOfPropertyChange(() => Tuesday);
            }
        }

        public DateTime Wednesday
        {
            get => _wednesday;
            set
            {
                _wednesday = value;
                NotifyOfPropertyChange(() => Wednesday);
            }
        }

        public DateTime Thursday
        {
            get => _thursday;
            set
            {
                _thursday = value;
                NotifyOfPropertyChange(() => Thursday);
            }
        }

        public DateTime Friday
        {
            get => _friday;
            set
            {
                _friday = value;
                NotifyOfPropertyChange(() => Friday);
            }
        }

        public DateTime Saturday
        {
            get => _saturday;
            set
            {
                _saturday = value;
                NotifyOfPropertyChange(() => Saturday);
            }
        }

        public DateTime Sunday
        {
            get => _sunday;
            set
            {
                _sunday = value;
                NotifyOfPropertyChange(() => Sunday);
            }
        }

        public DateTime SelectedDate
        {
            get => _selectedDate;
            set
            {
                _selectedDate = value;
                NotifyOfPropertyChange(() => SelectedDate);
            }
        }

        public double MinWidth
        {
            get => _minWidth;
            set
            {
                _minWidth = value;
                NotifyOfPropertyChange(() => MinWidth);
            }
        }

        public double WorkingCalendarWidth
        {
            get => _workingCalendarWidth;
            set
            {
                _workingCalendarWidth = value;
                NotifyOfPropertyChange(() => WorkingCalendarWidth);
            }
        }

        public double NewWindowWidth
        {
            get => _newWindowWidth;
            set
            {
                _newWindowWidth = value;
                NotifyOfPropertyChange(() => NewWindowWidth);
            }
        }

        public double OldWindowWidth
        {
            get => _oldWindowWidth;
            set
            {
                _oldWindowWidth = value;
                NotifyOfPropertyChange(() => OldWindowWidth);
            }
        }

        public int NumberOfDaysShown
        {
            get => _numberOfDaysShown;
            set
            {
                _numberOfDaysShown = value;
                NotifyOfPropertyChange(() => NumberOfDaysShown);
            }
        }

        public bool IsCut
        {
            get => _isCut;
            set
            {
                _isCut = value;
                NotifyOfPropertyChange(() => IsCut);
            }
        }

        public double X1
        {
            get => _x1;
            set
            {
                _x1 = value;
                NotifyOfPropertyChange(() => X1);
            }
        }

        public double X2
        {
            get => _x2;
            set
            {
                _x2 = value;
                NotifyOfPropertyChange(() => X2);
            }
        }

        public double Y1
        {
            get => _y1;
            set
            {
                _y1 = value;
                NotifyOfPropertyChange(() => Y1);
            }
        }

        public double Y2
        {
            get => _y2;
            set
            {
                _y2 = value;
                NotifyOfPropertyChange(() => Y2);
            }
        }

        public SolidColorBrush ColorMonday
        {
            get => _colorMonday;
            set
            {
                _colorMonday = value;
                NotifyOfPropertyChange(() => ColorMonday);
            }
        }

        public SolidColorBrush ColorTuesday
        {
            get => _colorTuesday;
            set
            {
                _colorTuesday = value;
                NotifyOfPropertyChange(() => ColorTuesday);
            }
        }

        public SolidColorBrush ColorWednesday
        {
            get => _colorWednesday;
            set
            {
                _colorWednesday = value;
                NotifyOfPropertyChange(() => ColorWednesday);
            }
        }

        public SolidColorBrush ColorThursday
        {
            get => _colorThursday;
            set
            {
                _colorThursday = value;
                NotifyOfPropertyChange(() => ColorThursday);
            }
        }

        public SolidColorBrush ColorFriday
        {
            get => _colorFriday;
            set
            {
                _colorFriday = value;
                NotifyOfPropertyChange(() => ColorFriday);
            }
        }

        public SolidColorBrush ColorSaturday
        {
            get => _colorSaturday;
            set
            {
                _colorSaturday = value;
                NotifyOfPropertyChange(() => ColorSaturday);
            }
        }

        public SolidColorBrush ColorSunday
        {
            get => _colorSunday;
            set
            {
                _colorSunday = value;
                NotifyOfPropertyChange(() => ColorSunday);
            }
        }

        public PackIconKind IconMonday
        {
            get => _iconMonday;
            set
            {
                _iconMonday = value;
                NotifyOfPropertyChange(() => IconMonday);
            }
        }

        public BindableCollection<Note> NotesMonday
        {
            get => _notesMonday;
            set
            {
                _notesMonday = value;
                NotifyOfPropertyChange(() => NotesMonday);
            }
        }

        public PackIconKind IconTuesday
        {
            get => _iconTuesday;
            set
            {
                _iconTuesday = value;
                NotifyOfPropertyChange(() => IconTuesday);
            }
        }

        public BindableCollection<Note> NotesTuesday
        {
            get => _notesTuesday;
            set
            {
                _notesTuesday = value;
                NotifyOfPropertyChange(() => NotesTuesday);
            }
        }

        public PackIconKind IconWednesday
        {
            get => _iconWednesday;
            set
            {
                _iconWednesday = value;
                NotifyOfPropertyChange(() => IconWednesday);
            }
        }

        public BindableCollection<Note> NotesWednesday
        {
            get => _notesWednesday;
            set
            {
                _notesWednesday = value;
                NotifyOfPropertyChange(() => NotesWednesday);
            }
        }

        public PackIconKind IconThursday
        {
            get => _iconThursday;
            set
            {
                _iconThursday = value;
                NotifyOfPropertyChange(() => IconThursday);
            }
        }

        public BindableCollection<Note> NotesThursday
        {
            get => _notesThursday;
            set
            {
                _notesThursday = value;
                NotifyOfPropertyChange(() => NotesThursday);
            }
        }

        public PackIconKind IconFriday
        {
            get => _iconFriday;
            set
            {
                _iconFriday = value;
                NotifyOfPropertyChange(() => IconFriday);
            }
        }

        public BindableCollection<Note> NotesFriday
        {
            get => _notesFriday;
            set
            {
                _notesFriday = value;
                NotifyOfPropertyChange(() => NotesFriday);
            }
        }

        public PackIconKind IconSaturday
        {
            get => _iconSaturday;
            set
            {
                _iconSaturday = value;
                NotifyOfPropertyChange(() => IconSaturday);
            }
        }

        public BindableCollection<Note> NotesSaturday
        {
            get => _notesSaturday;
            set
            {
                _notesSaturday = value;
                NotifyOfPropertyChange(() => NotesSaturday);
            }
        }

        public PackIconKind IconSunday
        {
            get => _iconSunday;
            set
            {
                _iconSunday = value;
                NotifyOfPropertyChange(() => IconSunday);
            }
        }

        public BindableCollection<Note> NotesSunday
        {
            get => _notesSunday;
            set
            {
                _notesSunday = value;
                NotifyOfPropertyChange(() => NotesSunday);
            }
        }

        /// <summary>
        /// The two visibilities below are always opposite: in edit mode the "show appointments"
        /// control is visible, otherwise the "edit working time" control is.
        /// </summary>
        public bool IsEditWorkingTimeMode
        {
            get => _isEditWorkingTimeMode;
            set
            {
                _isEditWorkingTimeMode = value;
                NotifyOfPropertyChange(() => IsEditWorkingTimeMode);
                EditWorkingTimeVisibility  = _isEditWorkingTimeMode ? Visibility.Collapsed : Visibility.Visible;
                ShowAppointmentsVisibility = _isEditWorkingTimeMode ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        public User CurrentUser
        {
            get => _currentUser;
            set
            {
                _currentUser = value;
                NotifyOfPropertyChange(() => CurrentUser);
            }
        }

        public Visibility ClinicMenuVisibility
        {
            get => _clinicMenuVisibility;
            set
            {
                _clinicMenuVisibility = value;
                NotifyOfPropertyChange(() => ClinicMenuVisibility);
            }
        }

        public Visibility PractitionerMenuVisibility
        {
            get => _practitionerMenuVisibility;
            set
            {
                _practitionerMenuVisibility = value;
                NotifyOfPropertyChange(() => PractitionerMenuVisibility);
            }
        }

        public Visibility IsCurrentWeek
        {
            get => _isCurrentWeek;
            set
            {
                _isCurrentWeek = value;
                NotifyOfPropertyChange(() => IsCurrentWeek);
            }
        }

        public Visibility EditWorkingTimeVisibility
        {
            get => _editWorkingTimeVisibility;
            set
            {
                _editWorkingTimeVisibility = value;
                NotifyOfPropertyChange(() => EditWorkingTimeVisibility);
            }
        }

        public Visibility ShowAppointmentsVisibility
        {
            get => _showAppointmentsVisibility;
            set
            {
                _showAppointmentsVisibility = value;
                NotifyOfPropertyChange(() => ShowAppointmentsVisibility);
            }
        }

        public Visibility No3RectVisibility
        {
            get => _no3RectVisibility;
            set
            {
                _no3RectVisibility = value;
                NotifyOfPropertyChange(() => No3RectVisibility);
            }
        }

        public Visibility No4RectVisibility
        {
            get => _no4RectVisibility;
            set
            {
                _no4RectVisibility = value;
                NotifyOfPropertyChange(() => No4RectVisibility);
            }
        }

        public Visibility No5RectVisibility
        {
            get => _no5RectVisibility;
            set
            {
                _no5RectVisibility = value;
                NotifyOfPropertyChange(() => No5RectVisibility);
            }
        }

        public Visibility No7RectVisibility
        {
            get => _no7RectVisibility;
            set
            {
                _no7RectVisibility = value;
                NotifyOfPropertyChange(() => No7RectVisibility);
            }
        }

        public Visibility SpinnerGridVisibility
        {
            get => _spinnerGridVisibility;
            set
            {
                _spinnerGridVisibility = value;
                NotifyOfPropertyChange(() => SpinnerGridVisibility);
            }
        }

        public Visibility IsSpinningVisibility
        {
            get => _isSpinningVisibility;
            set
            {
                _isSpinningVisibility = value;
                NotifyOfPropertyChange(() => IsSpinningVisibility);
            }
        }

        public Visibility IsAppointmentViewActive
        {
            get => _isAppointmentViewActive;
            set
            {
                _isAppointmentViewActive = value;
                NotifyOfPropertyChange(() => IsAppointmentViewActive);
            }
        }

        public Visibility IsWorkingTimeViewActive
        {
            get => _isWorkingTimeViewActive;
            set
            {
                _isWorkingTimeViewActive = value;
                NotifyOfPropertyChange(() => IsWorkingTimeViewActive);
            }
        }

        /// <summary>
        /// Replaced by every LoadAppointments call. It stays null until the first load finishes.
        /// </summary>
        public List<Appointment> Apps { get; set; }
        public List<AgendaRemark> AgendaRemarks { get; set; }

        public Visibility SelectedPatientVisibility
        {
            get => _selectedPatientVisibility;
            set
            {
                _selectedPatientVisibility = value;
                NotifyOfPropertyChange(() => SelectedPatientVisibility);
            }
        }

        public Visibility SelectPatVisibility
        {
            get => _selectPatVisibility;
            set
            {
                _selectPatVisibility = value;
                NotifyOfPropertyChange(() => SelectPatVisibility);
            }
        }

        /// <summary>
        /// Both LoadWorkingTimes (week) and LoadCalendarWorkingTimes (month) overwrite this list.
        /// The FindDefaultRoom methods read whichever load ran last.
        /// </summary>
        public List<PractitionerWorkingTime> WorkingTimes { get; set; }

        public List<Room> Rooms                                         { get; set; }
        public List<Clinic> PractitionerClinics { get; set; }
        /// <summary>
        /// Filled by LoadClinicContracts in clinic view and by LoadPractitionerContracts in
        /// practitioner view, so its meaning follows the current mode.
        /// </summary>
        public List<Employee_Clinic> PractitionerConracts { get; private set; }
        /// <summary>
        /// Holiday lists keyed by IdClinic, filled for every user clinic by LoadHolidaysForClinics.
        /// </summary>
        private Dictionary<string, List<Clinic_Holiday>> _clinicHolidays { get; set; }

        public BindableCollection<DateTime> DaysOfCurrentMonth
        {
            get => _daysOfCurrentMonth;
            set
            {
                _daysOfCurrentMonth = value;
                NotifyOfPropertyChange(() => DaysOfCurrentMonth);
            }
        }

        public BindableCollection<string> Intervals
        {
            get => _intervals;
            set
            {
                _intervals = value;
                NotifyOfPropertyChange(() => Intervals);
            }
        }

        public BindableCollection<Employee> AllPractitioners
        {
            get => _allPractitioners;
            set
            {
                _allPractitioners = value;
                NotifyOfPropertyChange(() => AllPractitioners);
            }
        }

        public BindableCollection<Employee> ActivePractitioners
        {
            get => _activePractitioners;
            set
            {
                _activePractitioners = value;
                NotifyOfPropertyChange(() => ActivePractitioners);
            }
        }

        public Dictionary<string, List<Clinic_Holiday>> ClinicHolidays
        {
            get => _clinicHolidays;
            set
            {
                _clinicHolidays = value;
                NotifyOfPropertyChange(() => ClinicHolidays);
            }
        }

        /// <summary>
        /// Builds 96 labels in 15-minute steps, where index i stands for i × 15 minutes after
        /// midnight. For example, index 34 is 510 minutes, "08:30". The order must match the grid
        /// rows, since row j also starts at j × 15 minutes.
        /// </summary>
        public void LoadIntervals()
        {
            this.Intervals = new BindableCollection<string>();

            this.Intervals.Add("00:00");
            this.Intervals.Add("00:15");
            this.Intervals.Add("00:30");
            this.Intervals.Add("00:45");

            this.Intervals.Add("01:00");
            this.Intervals.Add("01:15");
            this.Intervals.Add("01:30");
            this.Intervals.Add("01:45");

            this.Intervals.Add("02:00");
            this.Intervals.Add("02:15");
            this.Intervals.Add("02:30");
            this.Intervals.Add("02:45");

            this.Intervals.Add("03:00");
            this.Intervals.Add("03:15");
            this.Intervals.Add("03:30");
            this.Intervals.Add("03:45");

            this.Intervals.Add("04:00");
            this.Intervals.Add("04:15");
            this.Intervals.Add("04:30");
            this.Intervals.Add("04:45");

            this.Intervals.Add("05:00");
            this.Intervals.Add("05:15");
            this.Intervals.Add("05:30");
            this.Intervals.Add("05:45");

            this.Intervals.Add("06:00");
            this.Intervals.Add("06:15");
            this.Intervals.Add("06:30");
            this.Intervals.Add("06:45");

            this.Intervals.Add("07:00");
            this.Intervals.Add("07:15");
            this.Intervals.Add("07:30");
            this.Intervals.Add("07:45");

            this.Intervals.Add("08:00");
            this.Intervals.Add("08:15");
            this.Intervals.Add("08:30");
            this.Intervals.Add("08:45");

            this.Intervals.Add("09:00");
            this.Intervals.Add("09:15");
            this.Intervals.Add("09:30");
            this.Intervals.Add("09:45");

            this.Intervals.Add("10:00");
            this.Intervals.Add("10:15");
            this.Intervals.Add("10:30");
            this.Intervals.Add("10:45");

            this.Intervals.Add("11:00");
            this.Intervals.Add("11:15");
            this.Intervals.Add("11:30");
            this.Intervals.Add("11:45");

            this.Intervals.Add("12:00");
            this.Intervals.Add("12:15");
            this.Intervals.Add("12:30");
            this.Intervals.Add("12:45");

            this.Intervals.Add("13:00");
            this.Intervals.Add("13:15");
            this.Intervals.Add("13:30");
            this.Intervals.Add("13:45");

            this.Intervals.Add("14:00");
            this.Intervals.Add("14:15");
            this.Intervals.Add("14:30");
            this.Intervals.Add("14:45");

            this.Intervals.Add("15:00");
            this.Intervals.Add("15:15");
            this.Intervals.Add("15:30");
            this.Intervals.Add("15:45");

            this.Intervals.Add("16:00");
            this.Intervals.Add("16:15");
            this.Intervals.Add("16:30");
            this.Intervals.Add("16:45");

            this.Intervals.Add("17:00");
            this.Intervals.Add("17:15");
            this.Intervals.Add("17:30");
            this.Intervals.Add("17:45");

            this.Intervals.Add("18:00");
            this.Intervals.Add("18:15");
            this.Intervals.Add("18:30");
            this.Intervals.Add("18:45");

            this.Intervals.Add("19:00");
            this.Intervals.Add("19:15");
            this.Intervals.Add("19:30");
            this.Intervals.Add("19:45");

            this.Intervals.Add("20:00");
            this.Intervals.Add("20:15");
            this.Intervals.Add("20:30");
            this.Intervals.Add("20:45");

            this.Intervals.Add("21:00");
            this.Intervals.Add("21:15");
            this.Intervals.Add("21:30");
            this.Intervals.Add("21:45");

            this.Intervals.Add("22:00");
            this.Intervals.Add("22:15");
            this.Intervals.Add("22:30");
            this.Intervals.Add("22:45");

            this.Intervals.Add("23:00");
            this.Intervals.Add("23:15");
            this.Intervals.Add("23:30");
            this.Intervals.Add("23:45");

        }

        /// <summary>
        /// Stores the outer grid. The popup drag handlers measure mouse positions against it.
        /// </summary>
        public void LoadMainGrid(object sender, EventArgs args)
        {
            if (!this.IsFirstLoadCompleted)
            {
                try
                {
                    this.MainGrid = sender as Grid;
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ShowErrorView(ex);
                }
            }

        }

        /// <summary>
        /// Keeps only the first grid handed over, so a later Loaded event cannot replace a grid
        /// that already holds working-time views.
        /// </summary>
        public void LoadWorkingTimesGrid(object sender, EventArgs args)
        {
            if (!this.IsFirstLoadCompleted)
            {
                try
                {
                    if (this.TimeWorkingGrid != null)
                        return;
                    this.TimeWorkingGrid = sender as Grid;
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ShowErrorView(ex);
                }
            }

        }

        /// <summary>
        /// Removes children and both definition lists. Without this, every rebuild would append
        /// more columns and rows to the previous ones.
        /// </summary>
        public void ClearGridRowsColumns(Grid grid)
        {
            grid.Children.Clear();
            grid.ColumnDefinitions.Clear();
            grid.RowDefinitions.Clear();
        }

        /// <summary>
        /// Builds one star-width column per room per day, for example 7 × 3 = 21 columns for three
        /// rooms, with a bordered cell per quarter hour. NumberOfRooms must be set before this
        /// call; SetClinicView and SetPractitionerView do that first.
        /// </summary>
        public async Task DefineWorkingTimesGrid()
        {
            this.ClearGridRowsColumns(this.TimeWorkingGrid);

            for (var i = 0; i < 7 * this.NumberOfRooms; ++i)
            {
                var colDef  = new ColumnDefinition();
                colDef.Width = new GridLength(1, GridUnitType.Star);
                this.TimeWorkingGrid.ColumnDefinitions.Add(colDef);
                for (var j = 0; j < 96; ++j)
                {
                    var rowDef  = new RowDefinition();
                    rowDef.Height = new GridLength(18);
                    this.TimeWorkingGrid.RowDefinitions.Add(rowDef);
                    var border = new Border();
                    double bottom = .1, top = .1, left = .1, right = .1;
                    // Border widths depend on where the cell sits in the room, day and hour
                    // pattern; see SetTimeWorkingGridBorderWidths.
                    this.SetTimeWorkingGridBorderWidths(i, j, ref bottom, ref top, ref left, ref right);
                    border.BorderThickness = new Thickness(left, top, right, bottom);
                    border.BorderBrush = Brushes.SteelBlue;
                    Grid.SetColumn(border, i);
                    Grid.SetRow(border, j);
                    this.TimeWorkingGrid.Children.Add(border);
                }
            }
        }

        /// <summary>
        /// Makes day and hour boundaries thicker (0.3 instead of 0.1). With 3 rooms, columns 2, 5,
        /// 8 and so on end a day and get a thick right edge. Rows 3, 7, 11 and so on end an hour
        /// and get a thick bottom, while rows 0, 4, 8 and so on start one and get a thick top. With
        /// zero rooms the caller's loop never runs, so the modulo by zero is never reached.
        /// </summary>
        public void SetTimeWorkingGridBorderWidths(int i, int j, ref double bottom, ref double top, ref double left, ref double right)
        {
            if ((i + 1) % this.NumberOfRooms == 0)
            {
                right = 0.3;
            }

            if ((j + 1) % 4 == 0)
            {
                bottom = 0.3;
            }
            else if ((j + 1) % 4 == 1)
            {
                top = 0.3;
            }
            if (i == 0)
            {
                left = 0.3;
            }
        }

        /// <summary>
        /// Chooses borders for the month grid. The last day and every Sunday get a thick right edge
        /// and every Monday a thick left edge, so weeks stand apart; hour edges follow the same
        /// every-fourth-row rule as the week grid. The last-day test comes first, so a month ending
        /// on a Monday gets a thick right edge there instead.
        /// </summary>
        public void SetCalendarWorkingGridBorderWidths(int i, int j, ref double bottom, ref double top, ref double left, ref double right)
        {
            if ((j + 1) % 4 == 0)
                bottom = 0.3;
            else if ((j + 1) % 4 == 1)
                top = 0.3;
            if (i == 0)
                left = 0.3;
            else
                left = 0.1;


            if (i == this.DaysOfCurrentMonth.Count - 1)
                right = 0.3;
            else if (this.DaysOfCurrentMonth[i].DayOfWeek == DayOfWeek.Sunday)
                right = 0.3;
            else if (this.DaysOfCurrentMonth[i].DayOfWeek == DayOfWeek.Monday)
                left = 0.3;
            else
                right = 0.1;
        }

        /// <summary>
        /// Stores the grid that receives the appointment and remark views.
        /// </summary>
        public void LoadAppointmentsGrid(object sender, EventArgs args)
        {
            if (!this.IsFirstLoadCompleted)
            {
                this.WorkingGrid = sender as Grid;

            }
        }

        /// <summary>
        /// Only defines columns and rows, with no borders. For 3 rooms that is 7 × 3 × 12 = 252
        /// columns. LoadAppointments later fills the grid with views, which place themselves by
        /// grid position.
        /// </summary>
        public async Task DefineAppointmentsGrid()
        {
            this.ClearGridRowsColumns(this.WorkingGrid);

            for (var i = 0; i < 7 * this.NumberOfRooms * this.SubColumnsNum; ++i)
            {
                // Counts columns created across every rebuild, since Temp is never reset here.
                this.Temp++;
                var colDef = new ColumnDefinition();
                colDef.Width = new GridLength(1, GridUnitType.Star);
                this.WorkingGrid.ColumnDefinitions.Add(colDef);
                for (var j = 0; j < 96; ++j)
                {
                    var rowDef = new RowDefinition();
                    rowDef.Height = new GridLength(18);
                    this.WorkingGrid.RowDefinitions.Add(rowDef);
                }
            }
        }

        /// <summary>
        /// On first load, takes the month grid, fetches rooms for the shared selected clinic, loads
        /// holidays for all user clinics and draws the grid. ClinicHolidays must be filled before
        /// LoadPublicHolidays reads it by key.
        /// </summary>
        public async Task LoadCalendarGrid(object sender, EventArgs args)
        {
            if (!this.IsFirstLoadCompleted)
            {
                try
                {
                    if (this.CalendarWorkingGrid != null)
                        return;
                    this.CalendarWorkingGrid = sender as Grid;

                    this.Rooms = await this._endpointFactory.ClinicEndpoint.RoomsByClinic(SharedData.SelectedClinic.IdClinic);
                    await LoadHolidaysForClinics();
                    await this.DrawCalendarGrid();

                }
                catch (Exception ex)
                {
                    ExceptionHelper.ShowErrorView(ex);
                }
            }
        }

        /// <summary>
        /// Starts one request per user clinic and waits for all of them. A clinic id that appears
        /// twice in UserClinics makes Dictionary.Add throw, which ends the wait with that
        /// exception.
        /// </summary>
        public async Task LoadHolidaysForClinics()
        {
            ClinicHolidays = new Dictionary<string, List<Clinic_Holiday>>();
            await Task.WhenAll(SharedData.UserClinics.Select(async (clinic) =>
            {
                var clinicHolidays = await this._endpointFactory.ClinicHolidayEndpoint.GetByIdClinic(clinic.IdClinic);

                ClinicHolidays.Add(clinic.IdClinic, clinicHolidays);
            }));
        }

        /// <summary>
        /// Builds one column per day of DaysOfCurrentMonth with a bordered cell for each quarter
        /// hour. The working times are then placed on top. DayWidth is the usable width split
        /// evenly, for example 1240 / 31 = 40 pixels per day.
        /// </summary>
        public async Task DrawCalendarGrid()
        {
            this.ClearGridRowsColumns(this.CalendarWorkingGrid);
            this.DayWidth = this.WorkingCalendarWidth / this.DaysOfCurrentMonth.Count;
            for (var i = 0; i < this.DaysOfCurrentMonth.Count; ++i)
            {
                var colDef = new ColumnDefinition();
                colDef.Width = new GridLength(1, GridUnitType.Star);
              
                this.CalendarWorkingGrid.ColumnDefinitions.Add(colDef);
                for (var j = 0; j < 96; ++j)
                {
                    var rowDef = new RowDefinition();
                    rowDef.Height = new GridLength(18);
                    this.CalendarWorkingGrid.RowDefinitions.Add(rowDef);
                    var border = new Border();
                    double bottom = .1, top = .1, left = .1, right = .1;
                    this.SetCalendarWorkingGridBorderWidths(i, j, ref bottom, ref top, ref left, ref right);
                    border.BorderThickness = new Thickness(left, top, right, bottom);
                    border.BorderBrush = Brushes.SteelBlue;
                    Grid.SetColumn(border, i);
                    Grid.SetRow(border, j);
                    this.CalendarWorkingGrid.Children.Add(border);
                }
                
            }

            await LoadCalendarWorkingTimes();
        }

        /// <summary>
        /// The view passes in which mode this header grid stands for, and it becomes the starting
        /// mode.
        /// </summary>
        public async Task RoomsClinicsGridLoaded(object sender, Mode mode)
        {
            if (!this.IsFirstLoadCompleted)
            {
                this.RoomsClinicsGrid = sender as Grid;
                this.CurrentMode      = mode;
            }
        }

        /// <summary>
        /// Adds one header column for a room on a given day. The `first` flag is shared across all
        /// days, so only the very first header gets the thick left edge. The last room of each day,
        /// found through IndexOf in Rooms, gets the thick right edge. colNumTemp advances by one
        /// per call.
        /// </summary>
        public void InitialSetRoomClinicView(Room r, ref bool first, ref int colNumTemp)
        {
            var colDef        = new ColumnDefinition();
            colDef.Width      = new GridLength(1, GridUnitType.Star);
            this.RoomsClinicsGrid.ColumnDefinitions.Add(colDef);
            var tb = new TextBlock
            {
                VerticalAlignment = VerticalAlignment.Center,
                Foreground = (SolidColorBrush)new BrushConverter().ConvertFrom("#2f4068"),
                TextAlignment = TextAlignment.Center,
                Text = r.Name
            };
            var  border = new Border();
            // With a single room, the first day's header takes this branch, and every later day's
            // header takes the "last room" branch.
            if (first == true)
            {
                first = false;
                border.BorderThickness = new Thickness(0.5, 0.1, 0.1, 0.5);
            }
            else if (this.Rooms.IndexOf(r) == this.Rooms.Count - 1)
            {
                border.BorderThickness = new Thickness(0.1, 0.1, 0.5, 0.5);
            }
            else
            {
                border.BorderThickness = new Thickness(0.1, 0.1, 0.1, 0.5);
            }
            border.BorderBrush = lineColor;
            border.Child = tb;
            Grid.SetColumn(border, colNumTemp);
            this.RoomsClinicsGrid.Children.Add(border);
            colNumTemp++;
        }

        /// <summary>
        /// Practitioner-view version of the header builder. Columns are the user's clinics, taken
        /// from SharedData.UserClinics, repeated for each day, with the last clinic of each day
        /// closing the day.
        /// </summary>
        public void InitialSetRoomPractitionerView(Clinic r, ref bool first, ref int colNumTemp)
        {
            var colDef = new ColumnDefinition();
            colDef.Width = new GridLength(1, GridUnitType.Star);
            this.RoomsClinicsGrid.ColumnDefinitions.Add(colDef);
            var tb = new TextBlock
            {
                VerticalAlignment = VerticalAlignment.Center,
                Foreground = (SolidColorBrush)new BrushConverter().ConvertFrom("#2f4068"),
                TextAlignment = TextAlignment.Center,
                Text = r.Name
            };
            var border = new Border();
            if (first == true)
            {
                first = false;
                border.BorderThickness = new Thickness(0.8, 0.2, 0.2, 0.8);
            }
            else if (SharedData.UserClinics.IndexOf(r) == SharedData.UserClinics.Count - 1)
            {
                border.BorderThickness = new Thickness(0.2, 0.2, 0.8, 0.8);
            }
            else
            {
                border.BorderThickness = new Thickness(0.2, 0.2, 0.2, 0.8);
            }
            border.BorderBrush = Brushes.DodgerBlue;
            border.Child = tb;
            Grid.SetColumn(border, colNumTemp);
            this.RoomsClinicsGrid.Children.Add(border);
            colNumTemp++;
        }

        /// <summary>
        /// Rebuilds the headers and then the whole week for the current mode. Headers repeat rooms
        /// or clinics for each of the seven days, for example 7 × 3 = 21 columns, matching the
        /// working-time grid's columns. In practitioner view, LoadRooms is called with the
        /// practitioner id, so Rooms holds that practitioner's rooms instead of a clinic's.
        /// </summary>
        public async Task LoadRoomsOrClinics()
        {
            try
            {
                var colNumTemp = 0;
                if (this.CurrentMode == Mode.ClinicView)
                {
                    this.IsClinicView = true;
                    await this.LoadRooms(this.IdSelectedClinic);
                    await this.LoadClinicContracts(this.IdSelectedClinic);
                    var first = true;
                    this.ClearGridRowsColumns(this.RoomsClinicsGrid);

                    for (var i = 0; i < this.NumberOfDays; ++i)
                    {
                        foreach (var r in this.Rooms)
                        {
                            this.InitialSetRoomClinicView(r, ref first, ref colNumTemp);
                        }
                    }
                    // SetClinicView runs only after Rooms is loaded, because it takes
                    // NumberOfRooms from Rooms.Count.
                    await this.SetClinicView();
                }
                else if (this.CurrentMode == Mode.PractitionerView)
                {
                    this.IsClinicView = false;
                    await this.LoadRooms(this.IdSelectedPractitioner);
                    // Leaves the live groups of the previous clinic list before reloading it, so
                    // SetPractitionerView rejoins the groups for the current list only.
                    await this.LoadPractitionersClinics();
                    await LoadPractitionerContracts(IdSelectedPractitioner);
                    var first = true;
                    this.ClearGridRowsColumns(this.RoomsClinicsGrid);

                    for (var i = 0; i < this.NumberOfDays; ++i)
                    {
                        foreach (var r in SharedData.UserClinics)
                        {
                            this.InitialSetRoomPractitionerView(r, ref first, ref colNumTemp);
                        }
                    }
                    await this.SetPractitionerView();
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ShowErrorView(ex);
            }
        }

        /// <summary>
        /// Fetches the week's appointments and remarks with one request shape: by clinic in clinic
        /// view, by employee otherwise, always Monday.Date to Sunday.Date. It then redraws
        /// WorkingGrid on the UI thread. Errors are shown through ExceptionHelper, and the grid
        /// keeps its previous content.
        /// </summary>
        public async Task LoadAppointments()
        {
            try
            {
                AppointmentsRequest apr;
                if (this.CurrentMode == Mode.ClinicView)
                {
                    apr = new AppointmentsRequest
                          {
                              IdClinic = this.IdSelectedClinic,
                              From     = this.Monday.Date,
                              To       = this.Sunday.Date
                          };
                }
                else
                {
                    apr = new AppointmentsRequest
                          {
                              IdEmployee = this.IdSelectedPractitioner,
                              From       = this.Monday.Date,
                              To         = this.Sunday.Date
                          };
                }
                this.Apps = await this._endpointFactory.AppointmentEndpoint.GetAll(apr);
                if (this.Apps.Any())
                {
                    // Records the earliest appointment hour for SetVisibleGridRange. For example,
                    // appointments at 07:30 and 10:00 give 7.
                    minAppStartHour = Apps.Min(a => a.TimeFrom.Hour);
                }
                this.AgendaRemarks = await this._endpointFactory.AgendaRemarkEndpoint.GetAgendaRemarkForPeriod(apr);
                // Dispatcher.Invoke makes the grid changes run on the UI thread, whichever thread
                // continued after the awaits.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    var appViewModel = new AppointmentViewModel(this._endpointFactory);
                    appViewModel.OccupationList.Clear();

                    // Removes every appointment and remark view before re-adding, so a reload
                    // never shows an item twice.
                    WorkingGrid.Children.Clear();
                    LoadOnlyAppointments();
                    LoadOnlyAgendaRemarks();


                });

            }
            catch (Exception ex)
            {
                ExceptionHelper.ShowErrorView(ex);
            }

        }

        /// <summary>
        /// Adds a view for each appointment dated before midnight after Sunday. Every time on
        /// Sunday passes: with Sunday the 9th, the cutoff is the 10th at 00:00, so an appointment
        /// on the 9th at 18:00 is kept.
        /// </summary>
        public void LoadOnlyAppointments()
        {
            foreach (var app in Apps)
            {
                if (app.Date < Sunday.Date.AddDays(1))
                {
                    AppointmentViewModel avm = new AppointmentViewModel(this, app, this.CurrentMode, ViewType.Appointment);
                    this.WorkingGrid.Children.Add(avm.appView);
                }
            }
        }

        /// <summary>
        /// Remarks are added without a date filter; the request already limits them to
        /// Monday..Sunday.
        /// </summary>
        public void LoadOnlyAgendaRemarks()
        {
            foreach (var rem in AgendaRemarks)
            {
                AppointmentViewModel avm = new AppointmentViewModel(this, rem, this.CurrentMode, ViewType.Remark);
                this.WorkingGrid.Children.Add(avm.appView);
            }
        }

        /// <summary>
        /// Removes only the working-time views from the month grid, keeping the border cells, and
        /// loads one month for the selected clinic and practitioner. If no practitioner is chosen
        /// and the shared active list is not empty, the first active practitioner becomes the
        /// selected one here.
        /// </summary>
        public async Task LoadCalendarWorkingTimes()
        {
            try
            {
                this.ClearCalendarTimeWorkingGrid();

                WorkingTimeRequest wtr = null;
                if (string.IsNullOrEmpty(IdSelectedPractitioner) && SharedData.ActivePractitioners.Count > 0)
                    IdSelectedPractitioner = SharedData.ActivePractitioners[0].IdEmployee;
                // The period runs from the first to the last entry of DaysOfCurrentMonth, so the
                // month must be computed before this call.
                wtr = new WorkingTimeRequest
                {
                    From = DaysOfCurrentMonth[0],
                    To = DaysOfCurrentMonth[DaysOfCurrentMonth.Count - 1],
                    IdClinic = this.IdSelectedClinic,
                    IdEmployee = this.IdSelectedPractitioner
                };

                this.WorkingTimes = await this._endpointFactory.PractitionerWorkingTimeEndpoint.ListForPeriodByContract(wtr);
                foreach (var wt in this.WorkingTimes)
                {
                    WorkingTimeCalendarViewModel wtvm = new WorkingTimeCalendarViewModel(this._endpointFactory, this, wt, this.CurrentMode, false);
                    this.CalendarWorkingGrid.Children.Add(wtvm.wtView);
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ShowErrorView(ex);
            }
        }

        /// <summary>
        /// Steps back to the Monday of the date's week. For a Wednesday (3): (7 + 3 − 1) % 7 = 2,
        /// so two days back. For a Sunday (0): (7 + 0 − 1) % 7 = 6, so back to the Monday six days
        /// earlier. The result has no time part.
        /// </summary>
        private static DateTime GetMonday(DateTime date)
        {
            int diff = (7 + ((int)date.DayOfWeek - (int)DayOfWeek.Monday)) % 7;
            return date.AddDays(-1 * diff).Date;
        }

        /// <summary>
        /// Steps forward to the Sunday ending the date's week. For a Wednesday: (7 + 0 − 3) % 7 = 4
        /// days ahead. For a Sunday: 0, the same day. The result has no time part.
        /// </summary>
        private static DateTime GetSunday(DateTime date)
        {
            int diff = (7 + ((int)DayOfWeek.Sunday - (int)date.DayOfWeek)) % 7;
            return date.AddDays(diff).Date;
        }

        /// <summary>
        /// Replaces the week's working-time views, leaving the border cells, and then redraws
        /// holidays. The request is filtered by clinic in clinic view or by practitioner in
        /// practitioner view, over Monday to Sunday.
        /// </summary>
        public async Task LoadWorkingTimes()
        {
            try
            {
                this.ClearTimeWorkingGrid();

                WorkingTimeRequest wtr = null;
                if (this.CurrentMode == Mode.ClinicView)
                {
                    wtr = new WorkingTimeRequest
                    {
                        From     = this.Monday,
                        To       = this.Sunday,
                        IdClinic = this.IdSelectedClinic
                    };
                }
                if (this.CurrentMode == Mode.PractitionerView)
                {
                    wtr = new WorkingTimeRequest
                    {
                        From       = this.Monday,
                        To         = this.Sunday,
                        IdEmployee = this.IdSelectedPractitioner
                    };
                }

                this.WorkingTimes = await this._endpointFactory.PractitionerWorkingTimeEndpoint.GetAll(wtr);
                foreach (var wt in this.WorkingTimes)
                {
                    WorkingTimeViewModel wtvm = new WorkingTimeViewModel(this._endpointFactory, this, wt, this.CurrentMode, true);
                    this.TimeWorkingGrid.Children.Add(wtvm.wtView);
                }
                // Holidays are drawn after the working times and go into the same TimeWorkingGrid.
                await LoadPublicHolidays();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ShowErrorView(ex);
            }
        }

        /// <summary>
        /// The holiday week is derived again from SelectedDate through GetMonday and GetSunday, not
        /// from the Monday and Sunday properties. In clinic view, a clinic missing from
        /// ClinicHolidays makes the dictionary indexer throw KeyNotFoundException, which the catch
        /// below reports.
        /// </summary>
        public async Task LoadPublicHolidays()
        {
            try
            {
                this.ClearPublicHolidaysGrid();

                var monday = GetMonday(this.SelectedDate);
                var sunday = GetSunday(this.SelectedDate);

                if (CurrentMode == Mode.ClinicView)
                {
                    var clinicHolidays = this.ClinicHolidays[this.IdSelectedClinic];

                    CreateHolidayViewInGrid(monday, sunday, Rooms.Count, 0, clinicHolidays);
                }
                else
                {
                    // In practitioner view each clinic's holidays are drawn into its own column
                    // slot. The slot is the clinic's position in SharedData.UserClinics.
                    var index = 0;
                    foreach (var clinicHoliday in this.ClinicHolidays)
                    {
                        var idClinic = clinicHoliday.Key;
                        var clinicHolidays = clinicHoliday.Value;
                        // A clinic id not present in UserClinics gives IndexOf a result of −1.
                        index = SharedData.UserClinics.Select(c => c.IdClinic).ToList().IndexOf(idClinic);

                        CreateHolidayViewInGrid(monday, sunday, SharedData.UserClinics.Count, index, clinicHolidays);
                        index++;
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ShowErrorView(ex);
            }
        }

        /// <summary>
        /// Adds a NonWorkingTimeView for each holiday date inside Monday..Sunday, with both ends
        /// inclusive. Holidays whose Dates list is null are skipped. The parameters named Monday
        /// and Sunday hide the properties of the same names inside this method.
        /// </summary>
        void CreateHolidayViewInGrid(DateTime Monday, DateTime Sunday, int NumberOfRoomsOrClinic, int clinicIndex, List<Clinic_Holiday> clinicHolidays)
        {
            foreach (var holiday in clinicHolidays)
            {
                if (holiday.Dates != null)
                {
                    foreach (var date in holiday.Dates)
                    {
                        if (Monday <= date && Sunday >= date)
                        {
                            var vm = new NonWorkingTimeViewModel(this._endpointFactory, this, CurrentMode, date, NumberOfRoomsOrClinic, holiday.Name, clinicIndex);
                            this.TimeWorkingGrid.Children.Add(vm.wtView);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Starts the view at row 32: 32 × 18 = 576 pixels, which is 08:00 because 32 quarter hours
        /// make 8 hours.
        /// </summary>
        public void ScrollLoaded(object sender, EventArgs args)
        {
            if (!this.IsFirstLoadCompleted)
            {
                this.scrollViewer = sender as ScrollViewer;
                this.scrollViewer.ScrollToVerticalOffset(Convert.ToDouble(32*this.HeightOfRow));
            }
        }

        /// <summary>
        /// Converts an hour to pixels at four rows per hour. For example, hour 7 gives 7 × 4 × 18 =
        /// 504. Calls from other threads are marshalled to the scroll viewer's dispatcher.
        /// </summary>
        public void ScrollToHour(int hour)
        {
            if (scrollViewer == null)
            {
                return;
            }
            double pixel = hour * 4 * HeightOfRow;
            if (scrollViewer.Dispatcher.CheckAccess())
                scrollViewer.ScrollToVerticalOffset(pixel);
            else
                scrollViewer.Dispatcher.Invoke(() => this.scrollViewer.ScrollToVerticalOffset(pixel));
        }

        /// <summary>
        /// First writes the new room, date and times into CurrentAppVM.Appointment itself, then
        /// builds the pasted view from that same object. A cut updates the existing record. A copy
        /// inserts a new one and switches the pasted view to the returned appointment.
        /// </summary>
        public async Task PasteAppointment(int column, int row, int rowSpan, DateTime targetDate)
        {
            this.CalculateNewControlPositionApp(column, row, rowSpan, targetDate);
            var pastedViewModel = new AppointmentViewModel(this, this.CurrentAppVM.Appointment, this.CurrentMode, ViewType.Appointment);
            if (this.IsCut == true)
            {
                await this._endpointFactory.AppointmentEndpoint.Update(this.CurrentAppVM.Appointment);
            }
            else
            {
                var newApp = await this._endpointFactory.AppointmentEndpoint.Insert(this.CurrentAppVM.Appointment);
                pastedViewModel.Appointment = newApp;
            }
            this.WorkingGrid.Children.Add(pastedViewModel.appView);
        }

        /// <summary>
        /// Works like PasteAppointment for remarks. On copy, only the new IdAgendaRemark is taken
        /// from the inserted record.
        /// </summary>
        public async Task PasteAgendaRemark(int column, int row, int rowSpan, DateTime targetDate)
        {
            this.CalculateNewControlPosition(column, row, rowSpan, targetDate);
            var pastedViewModel = new AppointmentViewModel(this, this.CurrentAppVM.AgendaRemark, this.CurrentMode, ViewType.Remark);
            if (this.IsCut == true)
            {
                await this._endpointFactory.AgendaRemarkEndpoint.UpdateAgendaRemark(this.CurrentAppVM.AgendaRemark);
            }
            else
            {
                var newRem = await this._endpointFactory.AgendaRemarkEndpoint.InsertAgendaRemark(this.CurrentAppVM.AgendaRemark);
                pastedViewModel.AgendaRemark.IdAgendaRemark = newRem.IdAgendaRemark;
            }
            this.WorkingGrid.Children.Add(pastedViewModel.appView);
        }

        /// <summary>
        /// column % NumberOfRooms picks the room slot inside a day. For 3 rooms and column 7, that
        /// is slot 1, the second room. In practitioner view NumberOfRooms equals the user clinic
        /// count, so the slot picks a clinic, and the room comes from that clinic's working time.
        /// The times span row to row + rowSpan quarter hours.
        /// </summary>
        public void CalculateNewControlPosition(int column, int row, int rowSpan, DateTime targetDate)
        {
            this.CurrentAppVM.AgendaRemark.IdRoom   = this.CurrentMode == Mode.PractitionerView
                ? this.FindDefaultRoomPractitionerView(targetDate, this.ConvertToTimeStart(row, targetDate), SharedData.UserClinics[column % this.NumberOfRooms]).IdRoom
                : this.Rooms[column % this.NumberOfRooms].IdRoom;
            this.CurrentAppVM.AgendaRemark.Date     = targetDate;
            this.CurrentAppVM.AgendaRemark.TimeFrom = this.ConvertToTimeStart(row, targetDate);
            this.CurrentAppVM.AgendaRemark.TimeTo   = this.ConvertToTimeEnd(row, rowSpan, targetDate);
        }

        /// <summary>
        /// Same placement as CalculateNewControlPosition, applied to the copied or cut appointment.
        /// For example, row 34 with rowSpan 2 gives 08:30 to 09:00 on the target date.
        /// </summary>
        public void CalculateNewControlPositionApp(int column, int row, int rowSpan, DateTime targetDate)
        {
            this.CurrentAppVM.Appointment.IdRoom    = this.CurrentMode == Mode.PractitionerView
                ? this.FindDefaultRoomPractitionerView(targetDate, this.ConvertToTimeStart(row, targetDate), SharedData.UserClinics[column % this.NumberOfRooms]).IdRoom
                : this.Rooms[column % this.NumberOfRooms].IdRoom;
            this.CurrentAppVM.Appointment.Date      = targetDate;
            this.CurrentAppVM.Appointment.TimeFrom  = this.ConvertToTimeStart(row, targetDate);
            this.CurrentAppVM.Appointment.TimeTo    = this.ConvertToTimeEnd(row, rowSpan, targetDate);
        }

        /// <summary>
        /// Turns the last right-click position into a slot. The width of the first header border is
        /// the width of one room column. With 40 px, x = 130 gives ceil(3.25) = 4, so column 3; y =
        /// 620 gives ceil(34.4) = 35, so row 34. Integer division of the column by NumberOfRooms
        /// gives the day: 3 / 3 = 1, Tuesday.
        /// </summary>
        public async Task PasteItem(object source)
        {
            try
            {
                var stackPanelWidth = ( (RoomsClinicsGrid.Children[0] as Border) as FrameworkElement).ActualWidth;
                var column     = Convert.ToInt32(Math.Ceiling(this.currentPoint.X / stackPanelWidth));
                var row        = Convert.ToInt32(Math.Ceiling(this.currentPoint.Y / this.HeightOfRow));
                var rowSpan    = this.CurrentAppVM.RowSpan;
                column--;
                row--;
                var targetDate = this.ConvertColumnToDate(Convert.ToInt32(column / this.NumberOfRooms));
                if (this.CurrentAppVM.ViewType == ViewType.Appointment)
                {
                    await PasteAppointment(column, row, rowSpan, targetDate);
                }
                else
                {
                    await PasteAgendaRemark(column, row, rowSpan, targetDate);
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ShowErrorView(ex);
            }

        }

        public void GridRightClicked(object sender, MouseButtonEventArgs e)
        {
            // The right-click position is stored for a later paste. It is taken relative to
            // WorkingGrid.
            this.currentPoint = e.GetPosition(this.WorkingGrid);
        }

        /// <summary>
        /// Order matters. NumberOfRooms must be set before the grids are defined, and working
        /// times, appointments and remarks must all be loaded before SetVisibleGridRange reads
        /// them. Afterwards it joins the clinic's live group and the company's group.
        /// </summary>
        public async Task SetClinicView()
        {
            try
            {
                this.NumberOfRooms = this.Rooms.Count;
                await this.DefineWorkingTimesGrid();
                await this.LoadWorkingTimes();
                await this.DefineAppointmentsGrid();
                await this.LoadAppointments();
                SetVisibleGridRange();

                // "C" plus the clinic id is the clinic group that SwitchToPractitionerView and
                // SearchClinic leave later.
                await liveUpdateService.JoinGroup("C" + this.IdSelectedClinic);
                await liveUpdateService.JoinGroup("Com" + this._currentUser.IdCompany);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ShowErrorView(ex);
            }
        }

        /// <summary>
        /// Columns here are the user's clinics, so NumberOfRooms holds the clinic count. After
        /// loading, it joins the live group of each clinic in PractitionerClinics.
        /// </summary>
        public async Task SetPractitionerView()
        {
            try
            {
                this.NumberOfRooms = SharedData.UserClinics.Count();
                await this.DefineWorkingTimesGrid();
                this.IsPractitionerViewCurrent = true;
                await this.LoadWorkingTimes();
                await this.DefineAppointmentsGrid();
                await this.LoadAppointments();
                SetVisibleGridRange();
                if (this.PractitionerClinics != null)
                {
                    foreach (var c in this.PractitionerClinics)
                    {
                        await liveUpdateService.JoinGroup("C" + c.IdClinic);
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ShowErrorView(ex);
            }
        }

        /// <summary>
        /// Row r starts r × 15 minutes after midnight on the given date. For example, row 34 gives
        /// 510 minutes, which is 8 hours 30 minutes. A row of 96 or more gives an hour of 24 or
        /// higher, which the DateTime constructor rejects with ArgumentOutOfRangeException.
        /// </summary>
        public DateTime ConvertToTimeStart(int row, DateTime date)
        {
            var minutes    = 15 * row;
            var hours      = Convert.ToInt32(minutes / 60);
            var remM       = minutes % 60;

            return new DateTime(date.Year, date.Month, date.Day, hours, remM, 0);
        }

        /// <summary>
        /// The end is row + rowspan quarter hours, so row 34 with span 2 gives 09:00. A slot ending
        /// exactly at midnight (row + rowspan = 96) gives hour 24, which the DateTime constructor
        /// rejects.
        /// </summary>
        public DateTime ConvertToTimeEnd(int row, int rowspan, DateTime date)
        {
            var minutes    = 15 * (row + rowspan);
            var hours      = Convert.ToInt32(minutes / 60);
            var remM       = minutes % 60;

            return new DateTime(date.Year, date.Month, date.Day, hours, remM, 0);
        }

        /// <summary>
        /// Day column 0 is Monday and column 6 is Sunday, using the current week's properties. Any
        /// other column returns default(DateTime), the first day of year 1.
        /// </summary>
        public DateTime ConvertColumnToDate(int column)
        {
            switch (column)
            {
                case 0:
                    return this.Monday;
                case 1:
                    return this.Tuesday;
                case 2:
                    return this.Wednesday;
                case 3:
                    return this.Thursday;
                case 4:
                    return this.Friday;
                case 5:
                    return this.Saturday;
                case 6:
                    return this.Sunday;
            }

            return new DateTime();
        }

        public void OpenCalendar(object sender, MouseButtonEventArgs e)
        {
            this.IsCalendarOpen = !this.IsCalendarOpen;
        }

        public void DisplayModeChanged(object sender, MouseEventArgs args)
        {
            this.IsCalendarOpen = true;
        }

        /// <summary>
        /// Queues the completion flag at Loaded priority instead of setting it now, so the other
        /// first-load handlers in the same layout pass still run. The widths come from the usable
        /// width. For a 1400 px window: 1400 − 80 − 17 = 1303, MinWidth = 1303 × 7 / 5 ≈ 1824, and
        /// for a 31-day month DayWidth ≈ 42.
        /// </summary>
        public void WindowLoaded(object sender, EventArgs args)
        {
            if (!this.IsFirstLoadCompleted)
            {
                try
                {
                    Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Loaded, (Action)(() =>
                                                                         {
                                                                             this.IsFirstLoadCompleted = true;
                                                                         }));

                    this.OldWindowWidth = (sender as AgendaWpf.Views.AgendaView).ActualWidth;
                    this.WorkingCalendarWidth = (this.OldWindowWidth - 2 * this.intervalsWidth - this.scrollWidth);
                    this.MinWidth             = ((this.OldWindowWidth - 2 * this.intervalsWidth - this.scrollWidth) * 7 / this.NumberOfDaysShown);
                    this.DayWidth             = (this.OldWindowWidth - 2 * this.intervalsWidth - this.scrollWidth) / this.DaysOfCurrentMonth.Count;
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ShowErrorView(ex);
                }
            }
        }

        /// <summary>
        /// Scales the time-line coordinates and MinWidth by the change in usable width, then makes
        /// the new width the base for the next resize. For example, growing from 1400 to 1600 px
        /// changes the usable width from 1303 to 1503, a ratio of about 1.153. DayWidth is
        /// recomputed only while the month grid is showing.
        /// </summary>
        public void WindowSizeChanged(object sender, EventArgs args)
        {
            try
            {
                // These locals hide the fields of the same names and hold the same values, 40 and
                // 17.
                var intervalsWidth = 40;
                var scrollWidth = 17;
                this.NewWindowWidth = (sender as AgendaWpf.Views.AgendaView).ActualWidth;
                this.WorkingCalendarWidth = (this.NewWindowWidth - 2 * intervalsWidth - scrollWidth);
                var ratio = (this.NewWindowWidth - 2 * intervalsWidth - scrollWidth) / (this.OldWindowWidth - 2 * intervalsWidth - scrollWidth);
                this.X1        *= ratio;
                this.X2        *= ratio;
                this.MinWidth  *= ratio;
                this.OldWindowWidth = this.NewWindowWidth;

                if (this.IsWorkingTimeViewActive == Visibility.Visible)
                {
                    this.DayWidth = this.WorkingCalendarWidth / this.DaysOfCurrentMonth.Count;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ShowErrorView(ex);
            }
        }

        /// <summary>
        /// Shows only the start date's month and year. A week from the 29th to the 4th of the next
        /// month reads as the start month, "29 - 4", and the start year. The month name follows the
        /// current culture.
        /// </summary>
        public string SetIntervalString(DateTime start, DateTime end)
        {
            return $"{start.ToString("MMMM")}, {start.Day} - {end.Day}, {start.Year}";
        }

        /// <summary>
        /// Tuesday to Saturday are offsets from Monday, while Sunday is computed separately from
        /// SelectedDate. Assigning Monday first starts the notes refresh. The method contains no
        /// await, so it finishes before returning to its caller.
        /// </summary>
        public async Task SetSelectedInterval()
        {
            try
            {
                this.Monday    = this.SelectedDate.GetLastWeekday(DayOfWeek.Monday);
                this.Tuesday   = this.Monday.AddDays(1);
                this.Wednesday = this.Monday.AddDays(2);
                this.Thursday  = this.Monday.AddDays(3);
                this.Friday    = this.Monday.AddDays(4);
                this.Saturday  = this.Monday.AddDays(5);
                this.Sunday    = this.SelectedDate.GetNextWeekday(DayOfWeek.Sunday);
                this.SelectedWeek       = this.SetIntervalString(this.Monday, this.Sunday);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ShowErrorView(ex);
            }

        }

        /// <summary>
        /// In appointment mode it recomputes the week and then reloads practitioners, appointments
        /// and working times with the spinner shown. Otherwise it redraws the month containing
        /// SelectedDate. The calendar popup is closed at the end. Callers may pass null arguments,
        /// since they are not read.
        /// </summary>
        public async Task SelectedDatesChanged(object sender, SelectionChangedEventArgs args)
        {
            try
            {
                if (this.IsAppointmentViewActive == Visibility.Visible)
                {
                    StartSpinner();
                    await this.SetSelectedInterval();
                    await this.LoadPractitioners();
                    await this.LoadAppointments();
                    await this.LoadWorkingTimes();
                    this.IsCurrentWeek = this.CalculateIsInCurrentWeek();
                    SetVisibleGridRange();
                    StopSpinner();
                }
                else
                {
                    StartSpinner();
                    await LoadCalendarDaysForSelectedDate();
                    StopSpinner();
                }
                this.IsCalendarOpen = false;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ShowErrorView(ex);
            }

        }

        /// <summary>
        /// Scrolls to the earlier of the first appointment hour and 08:00: an earliest start at
        /// 06:00 scrolls to 6, one at 10:00 scrolls to 8. It then shows as many day columns as
        /// MaxDayOfWeekWithWorkingTime returns for the loaded working times, appointments and
        /// remarks.
        /// </summary>
        private void SetVisibleGridRange()
        {
            this.ScrollToHour(minAppStartHour > _startWorkingHour ? _startWorkingHour : minAppStartHour);
            this.SetColumsVisible(WorkingTimeExtensions.MaxDayOfWeekWithWorkingTime(this.WorkingTimes, this.Apps, this.AgendaRemarks));
        }

        /// <summary>
        /// Accepts "Today", "WeekBackward" and "WeekForward"; any other value does nothing. In
        /// appointment mode only SelectedDate changes here, by seven days or to now. In month mode
        /// the same commands load the current, previous or next month.
        /// </summary>
        public async Task ChangeInterval(string value)
        {
            try
            {
                switch (value)
                {
                    case "Today":
                        if (this.IsAppointmentViewActive == Visibility.Visible)
                        {
                            this.SelectedDate = DateTime.Now;
                        }
                        else
                        {
                            StartSpinner();
                            await LoadCalendarDaysForCurrentMonth();
                            StopSpinner();
                        }

                        break;
                    case "WeekBackward":
                        if (this.IsAppointmentViewActive == Visibility.Visible)
                        {
                            this.SelectedDate = this.SelectedDate.AddDays(-7);
                        }
                        else
                        {
                            StartSpinner();
                            await LoadCalendarDaysForPreviousMonth();
                            StopSpinner();
                        }

                        break;
                    case "WeekForward":
                        if (this.IsAppointmentViewActive == Visibility.Visible)
                        {
                            this.SelectedDate = this.SelectedDate.AddDays(7);
                        }
                        else
                        {
                            StartSpinner();
                            await LoadCalendarDaysForNextMonth();
                            StopSpinner();
                        }

                        break;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ShowErrorView(ex);
            }

        }

        /// <summary>
        /// Advances one month and wraps 12 → 13 → 1, adding one to the year. Rooms are fetched
        /// again for the shared selected clinic before the grid is redrawn.
        /// </summary>
        public async Task LoadCalendarDaysForNextMonth()
        {
            this.Rooms = await this._endpointFactory.ClinicEndpoint.RoomsByClinic(SharedData.SelectedClinic.IdClinic);
            this.currentMonthIndex++;
            if (this.currentMonthIndex == 13)
            {
                this.currentMonthIndex = 1;
                this.currentYearIndex++;
            }

            await DrawCalendarGridAndCalculateMonthDays();
        }

        /// <summary>
        /// Goes back one month and wraps 1 → 0 → 12, subtracting one from the year.
        /// </summary>
        public async Task LoadCalendarDaysForPreviousMonth()
        {
            this.Rooms = await this._endpointFactory.ClinicEndpoint.RoomsByClinic(SharedData.SelectedClinic.IdClinic);
            this.currentMonthIndex--;
            if (this.currentMonthIndex == 0)
            {
                this.currentMonthIndex = 12;
                this.currentYearIndex--;
            }

            await DrawCalendarGridAndCalculateMonthDays();
        }

        public async Task LoadCalendarDaysForCurrentMonth()
        {
            this.Rooms = await this._endpointFactory.ClinicEndpoint.RoomsByClinic(SharedData.SelectedClinic.IdClinic);
            this.currentYearIndex = DateTime.Now.Year;
            this.currentMonthIndex = DateTime.Now.Month;
            await DrawCalendarGridAndCalculateMonthDays();
        }

        public async Task LoadCalendarDaysForSelectedDate()
        {
            this.Rooms = await this._endpointFactory.ClinicEndpoint.RoomsByClinic(SharedData.SelectedClinic.IdClinic);
            this.currentYearIndex = SelectedDate.Year;
            this.currentMonthIndex = SelectedDate.Month;
            await DrawCalendarGridAndCalculateMonthDays();
        }

        /// <summary>
        /// The days must be recomputed before drawing, because the column count and DayWidth come
        /// from DaysOfCurrentMonth. The period label then spans the month's first to last day.
        /// </summary>
        public async Task DrawCalendarGridAndCalculateMonthDays()
        {
            this.DaysOfCurrentMonth = CalculateDaysOfCurrentMonth(this.currentYearIndex, this.currentMonthIndex);
            await this.DrawCalendarGrid();
            this.SelectedWeek = SetIntervalString(this.DaysOfCurrentMonth[0], this.DaysOfCurrentMonth[this.DaysOfCurrentMonth.Count - 1]);
        }

        /// <summary>
        /// Counts quarter hours between the two times. 90 minutes gives 6. Convert.ToInt32 rounds
        /// to the nearest even number at halves, so 22.5 minutes (1.5) gives 2 and 37.5 minutes
        /// (2.5) also gives 2.
        /// </summary>
        public int CalculateAppointmentLength(DateTime from, DateTime to)
        {
            return Convert.ToInt32((to - from).TotalMinutes / 15);
        }

        /// <summary>
        /// Gives the row of a start time. 08:30 is 510 minutes, so row 34.
        /// </summary>
        public int CalculateAppointmentStart(DateTime from)
        {
            return Convert.ToInt32(from.TimeOfDay.TotalMinutes / 15);
        }

        /// <summary>
        /// Walks the children from the end so that removing one does not shift the indexes still to
        /// be visited. Only children whose exact type is WorkingTimeView are removed; the border
        /// cells and holiday views stay.
        /// </summary>
        public void ClearTimeWorkingGrid()
        {
            try
            {
                for (var i = this.TimeWorkingGrid.Children.Count - 1; i >= 0; --i)
                {
                    if (this.TimeWorkingGrid.Children[i].GetType() == typeof(WorkingTimeView))
                    {
                        var child = (WorkingTimeView)this.TimeWorkingGrid.Children[i];
                        this.TimeWorkingGrid.Children.Remove(child);
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ShowErrorView(ex);
            }
        }

        /// <summary>
        /// Same backward removal for the month grid, limited to WorkingTimeCalendarView children,
        /// so the day and hour borders survive.
        /// </summary>
        public void ClearCalendarTimeWorkingGrid()
        {
            try
            {
                for (var i = this.CalendarWorkingGrid.Children.Count - 1; i >= 0; --i)
                {
                    if (this.CalendarWorkingGrid.Children[i].GetType() == typeof(WorkingTimeCalendarView))
                    {
                        var child = (WorkingTimeCalendarView)this.CalendarWorkingGrid.Children[i];
                        this.CalendarWorkingGrid.Children.Remove(child);
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ShowErrorView(ex);
            }
        }

        /// <summary>
        /// Removes only the holiday views from the week grid. Failures open a dedicated error
        /// dialog instead of going through ExceptionHelper.
        /// </summary>
        public void ClearPublicHolidaysGrid()
        {
            try
            {
                for (var i = this.TimeWorkingGrid.Children.Count - 1; i >= 0; --i)
                {
                    if (this.TimeWorkingGrid.Children[i].GetType() == typeof(NonWorkingTimeView))
                    {
                        var child = (NonWorkingTimeView)this.TimeWorkingGrid.Children[i];
                        this.TimeWorkingGrid.Children.Remove(child);
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorView        ewm    = new ErrorView();
                ErrorViewModel   vm     = new ErrorViewModel(this._endpointFactory, "Fehler bei Reinigungsferien", "Bitte versuchen Sie es später noch einmal!", ex);
                ViewModelBinder.Bind(vm, ewm, null);
                ewm.ShowDialog();
            }
        }

        /// <summary>
        /// Turns DayOfWeek, where Sunday is 0, into a Monday-based index: Sunday becomes 6, Monday
        /// becomes 0 and Wednesday becomes 2.
        /// </summary>
        public int CalculateDayIndex()
        {
            var dayIndex = Convert.ToInt32(DateTime.Now.Date.DayOfWeek);
            if (dayIndex == 0)
                dayIndex = 6;
            else
                dayIndex--;
            return dayIndex;
        }

        /// <summary>
        /// Loads a fixed image file, crops it to a circle on a white background and sets it as the
        /// source of the sending Image.
        /// </summary>
        public void LoadCurrentDoctorImage(object sender, EventArgs args)
        {
            System.Drawing.Image img = System.Drawing.Image.FromFile(@"C:/Users/user/Desktop/SELRELIARepo/AgendaWpf/Images/practitioner.png");
            (sender as Image).Source = ImageManager.GetImageStream(ImageManager.CropToCircle(img,System.Drawing.Color.White));
        }

        public void SelectColumnsLoaded(object sender)
        {
            this.SetVisibleColumnsLV = sender as ListView;
        }

        /// <summary>
        /// When called off the UI thread, it reschedules itself through the dispatcher and returns.
        /// Each list item is then selected only if its Tag parses to the requested number, so
        /// exactly one choice appears selected. SetVisibleColumnsLV must have been captured by
        /// SelectColumnsLoaded first.
        /// </summary>
        public void SetColumsVisible(int number)
        {
            if (!Application.Current.Dispatcher.CheckAccess())
            {
                Application.Current.Dispatcher.Invoke((() => this.SetColumsVisible(number)));


                return;
            }
            ChangeNumOfShownColumns(number);
            foreach (var item in this.SetVisibleColumnsLV.Items)
            {
                (item as ListViewItem).IsSelected = int.Parse((item as ListViewItem).Tag.ToString()) == number;
            }

        }

        /// <summary>
        /// The factor is old count over new count and is computed before the count is overwritten.
        /// Going from 5 to 7 gives 5/7 ≈ 0.714, narrowing the time line. MinWidth is recomputed
        /// from the stored window width: at 1303 usable pixels and 7 columns it is 1303.
        /// </summary>
        public void ChangeNumOfShownColumns(int number)
        {
            try
            {
                var multiFactor = Convert.ToDouble(this.NumberOfDaysShown) / Convert.ToDouble(number);
                this.NumberOfDaysShown = number;
                this.X1 *= multiFactor;
                this.X2 *= multiFactor;
                this.MinWidth = (this.OldWindowWidth - 2 * this.intervalsWidth - this.scrollWidth) * 7 / this.NumberOfDaysShown;
                this.SetNumOfShownColumnsBackground(number);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ShowErrorView(ex);
            }
        }

        /// <summary>
        /// Places the current-time line. Its height is the share of the day passed, times the
        /// canvas height: at 12:00, 1728 × 720 / 1440 = 864. It spans the day column from
        /// CalculateDayIndex: on a Wednesday with a 1400 px grid, X runs from 400 to 600.
        /// </summary>
        public void CalculateCurrentTimeline()
        {
            var totalMinutes = 24 * 60;
            var currentMinutes = DateTime.Now.TimeOfDay.TotalMinutes;
            Y1 = HeightOfCanvas * currentMinutes / totalMinutes;
            Y2 = Y1;
            var dayIndex = this.CalculateDayIndex();
            X1                = dayIndex * (TimeWorkingGrid.ActualWidth / 7);
            X2                = X1 + TimeWorkingGrid.ActualWidth / 7;
        }

        /// <summary>
        /// Each supported count collapses one rectangle: 5 collapses No4, 6 collapses No5 and 7
        /// collapses No7; the others are made visible. Any other number leaves all four unchanged.
        /// </summary>
        public void SetNumOfShownColumnsBackground(int number)
        {
            switch (number)
            {
                case 5:
                    this.No3RectVisibility    = Visibility.Visible;
                    this.No4RectVisibility    = Visibility.Collapsed;
                    this.No5RectVisibility    = Visibility.Visible;
                    this.No7RectVisibility    = Visibility.Visible;
                    break;
                case 6:
                    this.No3RectVisibility    = Visibility.Visible;
                    this.No4RectVisibility    = Visibility.Visible;
                    this.No5RectVisibility    = Visibility.Collapsed;
                    this.No7RectVisibility    = Visibility.Visible;
                    break;
                case 7:
                    this.No3RectVisibility    = Visibility.Visible;
                    this.No4RectVisibility    = Visibility.Visible;
                    this.No5RectVisibility    = Visibility.Visible;
                    this.No7RectVisibility    = Visibility.Collapsed;
                    break;
            }
        }

        /// <summary>
        /// Only Monday to Friday count. On Saturday and Sunday of the shown week this returns
        /// Hidden, which keeps the element's layout space.
        /// </summary>
        public Visibility CalculateIsInCurrentWeek()
        {
            if (DateTime.Now.Date >= this.Monday.Date && DateTime.Now.Date <= this.Friday.Date)
            {
                return Visibility.Visible;
            }

            return Visibility.Hidden;
        }

        /// <summary>
        /// Failures open a dedicated error dialog rather than the shared ExceptionHelper view.
        /// </summary>
        public async Task UpdateWorkingTime(PractitionerWorkingTime pwt)
        {
            try
            {
                await this._endpointFactory.PractitionerWorkingTimeEndpoint.Update(pwt);
            }
            catch (Exception ex)
            {
                ErrorView ewm = new ErrorView();
                ErrorViewModel vm = new ErrorViewModel(this._endpointFactory, "Fehler beim Aktualisieren der Arbeitszeit", "Bitte versuchen Sie es später noch einmal!", ex);
                ViewModelBinder.Bind(vm, ewm, null);
                ewm.ShowDialog();
            }
        }

        public async Task UpdateAppointment(Appointment app)
        {
            try
            {
                await this._endpointFactory.AppointmentEndpoint.Update(app);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ShowErrorView(ex);
            }
        }

        public async Task UpdateRemark(AgendaRemark r)
        {
            try
            {
                await this._endpointFactory.AgendaRemarkEndpoint.UpdateAgendaRemark(r);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ShowErrorView(ex);
            }
        }

        /// <summary>
        /// Toggles between the week of appointments and the month grid of working times. Entering
        /// saves SelectedDate and MinWidth, widens MinWidth to the calendar width, shows both
        /// menus, hides the patient controls and redraws the month. Leaving restores the saved
        /// values, the menus for the current view and the patient panel, then reloads the week's
        /// working times.
        /// </summary>
        public async Task EditWorkingTime(object sender, RoutedEventArgs e)
        {
            if (this.IsAppointmentViewActive == Visibility.Visible)
            {
                _selectedDateTemp             = SelectedDate;
                this.ClinicMenuVisibility       = Visibility.Visible;
                this.PractitionerMenuVisibility = Visibility.Visible;
                this.IsAppointmentViewActive    = Visibility.Collapsed;
                this.IsWorkingTimeViewActive    = Visibility.Visible;
                this.MinWidthTemp               = this.MinWidth;
                this.MinWidth                   = WorkingCalendarWidth;
                // This label is built from the month days computed earlier;
                // LoadCalendarDaysForSelectedDate below recomputes them and sets the label again.
                this.SelectedWeek               = SetIntervalString(DaysOfCurrentMonth[0], DaysOfCurrentMonth[DaysOfCurrentMonth.Count - 1]);
                this.IsCurrentWeek              = Visibility.Hidden;
                this.SelectedPatientVisibility = Visibility.Collapsed;
                this.SelectPatVisibility = Visibility.Collapsed;

                StartSpinner();
                await LoadCalendarDaysForSelectedDate();
                StopSpinner();
            }
            else
            {
                if (this.IsClinicView)
                {
                    this.ClinicMenuVisibility = Visibility.Visible;
                    this.PractitionerMenuVisibility = Visibility.Collapsed;
                }
                else
                {
                    this.ClinicMenuVisibility = Visibility.Collapsed;
                    this.PractitionerMenuVisibility = Visibility.Visible;
                }
                this.IsAppointmentViewActive = Visibility.Visible;
                this.IsWorkingTimeViewActive = Visibility.Collapsed;
                if(SelectedPatient != null)
                {
                    SelectedPatientVisibility = Visibility.Visible;
                    SelectPatVisibility = Visibility.Collapsed;
                }
                this.MinWidth                = this.MinWidthTemp;
                // Restoring the date does not recompute Monday to Sunday, so the label below uses
                // the week that was shown before entering month mode.
                this.SelectedDate           = _selectedDateTemp;
                this.SelectedWeek               = SetIntervalString(Monday, Sunday);
                this.IsCurrentWeek              = CalculateIsInCurrentWeek();

                StartSpinner();
                await LoadWorkingTimes();
                StopSpinner();
            }
        }

        public async Task SelectPerson(Object sender, EventArgs args)
        {
            try
            {
                StartSelectPersonView();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ShowErrorView(ex);
            }
        }

        /// <summary>
        /// Collapses the patient panel explicitly, because the SelectedPatient setter does not do
        /// so for null.
        /// </summary>
        public void UnSelectPerson()
        {
            this.SelectedPatient = null;
            this.SelectedPatientVisibility = Visibility.Collapsed;
            this.SelectPatVisibility = Visibility.Visible;
        }

        /// <summary>
        /// Uses the last stored click position, set by a right-click or a double-click on the grid.
        /// </summary>
        public async Task AddAppointment(Object sender, EventArgs args) => await this.StartAddAppointentViewAsync();

        /// <summary>
        /// Reacts only to double-clicks: ClickCount above 1. The position is taken relative to
        /// WorkingGrid before the dialog opens.
        /// </summary>
        public async Task AddAppointmentt(object sender, MouseButtonEventArgs args)
        {               
            try
            {
                if (args.ClickCount > 1)
                {
                    this.currentPoint = args.GetPosition(this.WorkingGrid);
                    await this.StartAddAppointentViewAsync();
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ShowErrorView(ex);
            }
        }

        /// <summary>
        /// Double-clicking an empty month cell opens the working-time dialog. A double-click whose
        /// source is an existing WorkingTimeCalendarView is ignored, so it does not create a second
        /// entry there.
        /// </summary>
        public async Task AddNewWorkingTime(Object sender, MouseButtonEventArgs args)
        {
            try
            {
                var type = (args.Source).GetType();
                if (args.ClickCount > 1 && type != typeof(WorkingTimeCalendarView))
                {
                    this.currentPoint = args.GetPosition(this.CalendarWorkingGrid);
                    await this.StartAddWorkingTimeViewAsync();
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ShowErrorView(ex);
            }
        }

        public async Task LoadAllPeople()
        {
        }

        /// <summary>
        /// A null SharedData.People means the people list is not available yet, so the user is told
        /// to retry. SetPatientAsync is started without awaiting; it reports its own errors.
        /// </summary>
        private void StartSelectPersonView()
        {
            try
            {
                if (SharedData.People != null)
                {
                    var person = PersonViewHelper.SelectPerson(this._endpointFactory, 530, 120);
                    if (person != null)
                    {
                        this.SetPatientAsync(person);
                    }
                }
                else
                {
                    DisplayInfoHelper.ShowShortInfoMessage(SELRELIA.Translations.Resources.pleaseTryAgainInAFewSeconds);
                }

            }
            catch (Exception ex)
            {
                ExceptionHelper.ShowErrorView(ex);
            }
        }

        /// <summary>
        /// IsClinicView is set before the early return, so the view flags are updated even when the
        /// mode is already practitioner. The clinic group is left, but the company group joined in
        /// SetClinicView is kept.
        /// </summary>
        public async Task SwitchToPractitionerView(object sender, EventArgs args)
        {
            try
            {
                this.IsClinicView = false;
                if (this.CurrentMode == Mode.PractitionerView)
                {
                    return;
                }
                await liveUpdateService.LeaveGroup("C" + this._selectedClinic.IdClinic);
                StartSpinner();
                this.CurrentMode               = Mode.PractitionerView;
                this.PractitionerMenuVisibility = Visibility.Visible;
                await this.LoadRoomsOrClinics();
                StopSpinner();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ShowErrorView(ex);
            }
        }

        /// <summary>
        /// Runs through the spinner grid's dispatcher, so it can be called from any thread. It sets
        /// the element's Visibility directly instead of going through SpinnerGridVisibility.
        /// </summary>
        public void StartSpinner()
        {
            SpinnerGrid.Dispatcher.Invoke(() =>
            {
                this.SpinnerGrid.Visibility = Visibility.Visible;
            });
        }

        public void StopSpinner()
        {
            SpinnerGrid.Dispatcher.Invoke(() =>
            {
                this.SpinnerGrid.Visibility = Visibility.Hidden;
            });
        }

        /// <summary>
        /// Leaves the live group of every practitioner clinic before switching. LoadRoomsOrClinics
        /// then runs SetClinicView, which joins the selected clinic's group.
        /// </summary>
        public async Task SwitchToClinicView(object sender, EventArgs args)
        {
            try
            {
                this.IsClinicView = true;
                if (this.CurrentMode == Mode.ClinicView)
                {
                    return;
                }

                if (this.PractitionerClinics != null)
                {
                    foreach (var c in this.PractitionerClinics)
                    {
                        await liveUpdateService.LeaveGroup("C" + c.IdClinic);
                    }
                }
                StartSpinner();
                this.CurrentMode               = Mode.ClinicView;
                this.PractitionerMenuVisibility = Visibility.Collapsed;
                await this.LoadRoomsOrClinics();
                StopSpinner();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ShowErrorView(ex);
            }
        }

        /// <summary>
        /// Copies the shared practitioner collection, loads the practitioners active on Monday for
        /// the user's clinic, and picks the first active one if none is selected. When the active
        /// list is empty, FirstOrDefault gives null and reading IdEmployee throws
        /// NullReferenceException, which the catch below reports.
        /// </summary>
        public async Task LoadPractitioners()
        {
            try
            {
                if (!SharedData.PractitionersBcol.Any())
                {
                    DisplayInfoHelper.ShowShortInfoMessage(SELRELIA.Translations.Resources.noDoctorsAvailableForSelection);
                    return;
                }
                this.AllPractitioners    = SharedData.PractitionersBcol;

                var actives              = await this._endpointFactory.PractitionerEndpoint.GetActiveOnDateByClinicId(CurrentUser.IdClinic, Monday);
                this.ActivePractitioners = new BindableCollection<Employee>(actives);

                if (SelectedDoctor == null)
                {
                    SelectedDoctor = ActivePractitioners.FirstOrDefault();
                    IdSelectedPractitioner = SelectedDoctor.IdEmployee;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ShowErrorView(ex);
            }
        }

        /// <summary>
        /// The id is a clinic id in clinic view and an employee id otherwise, and it selects which
        /// endpoint is asked.
        /// </summary>
        public async Task LoadRooms(string id)
        {
            try
            {
                if (this.CurrentMode == Mode.ClinicView)
                {
                    this.Rooms = await this._endpointFactory.ClinicEndpoint.RoomsByClinic(id);
                }
                else
                {
                    this.Rooms = await this._endpointFactory.RoomEndpoint.GetRoomsForPractitioner(id);
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ShowErrorView(ex);
            }
        }

        /// <summary>
        /// Leaves the groups of the previous list before replacing it, so group membership follows
        /// the current list. The new list holds all clinics of the user's company.
        /// </summary>
        public async Task LoadPractitionersClinics()
        {
            try
            {
                if (this.PractitionerClinics != null)
                {
                    foreach (var c in this.PractitionerClinics)
                    {
                        await liveUpdateService.LeaveGroup("C" + c.IdClinic);
                    }
                }
                this.PractitionerClinics = await this._endpointFactory.CompanyEndpoint.GetClinicsByCompany(this.CurrentUser.IdCompany);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ShowErrorView(ex);
            }
        }

        public async Task LoadPractitionerContracts(string idPract)
        {
            try
            {
                PractitionerConracts = await _endpointFactory.PractitionerClinicEndpoint.GetContractForPractitioner(idPract);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ShowErrorView(ex);
            }
        }

        public async Task LoadClinicContracts(string idClinic)
        {
            try
            {
                PractitionerConracts = await _endpointFactory.PractitionerClinicEndpoint.GetContractForClinic(idClinic);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ShowErrorView(ex);
            }
        }

        /// <summary>
        /// SelectedClinic becomes null if IdSelectedClinic is not among the company's clinics.
        /// </summary>
        public async Task LoadUserClinics()
        {
            try
            {
                SharedData.UserClinics = await this._endpointFactory.CompanyEndpoint.GetClinicsByCompany(this.CurrentUser.IdCompany);
                this.SelectedClinic = SharedData.UserClinics.Where(c => c.IdClinic == this.IdSelectedClinic).FirstOrDefault();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ShowErrorView(ex);
            }
        }

        /// <summary>
        /// Order matters. Practitioners come first because practitioner view needs
        /// IdSelectedPractitioner. The user clinics come next because the headers and NumberOfRooms
        /// read SharedData.UserClinics. The grids are built last.
        /// </summary>
        public async Task PractitionersLoaded(object sender, EventArgs args)
        {
            if (!this.IsFirstLoadCompleted)
            {
                try
                {
                    await this.LoadPractitioners();
                    await this.LoadUserClinics();
                    await LoadRoomsOrClinics();
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ShowErrorView(ex);
                }
            }
        }

        /// <summary>
        /// Matches working times by weekday, not by exact date, and by clinic. It returns the room
        /// of the first match whose span contains startTime; the span test compares full DateTime
        /// values, date parts included. With no covering span, the room of the last matching
        /// working time wins. For example, Tuesday 08–12 in room A and 13–17 in room B at 12:30
        /// give B. With no match at all, the clinic's first room is used, or null.
        /// </summary>
        public Room FindDefaultRoomPractitionerView(DateTime date, DateTime startTime, Clinic c)
        {
            Room firstRoom = null;
            foreach (var pwt in this.WorkingTimes)
            {
                if (pwt.Date.DayOfWeek == date.DayOfWeek && pwt.IdClinic == c.IdClinic)
                {
                    firstRoom = this.Rooms.Where(r => r.IdRoom == pwt.IdRoom).FirstOrDefault();

                    if (pwt.TimeFrom <= startTime && startTime <= pwt.TimeTo)
                    {
                        firstRoom = this.Rooms.Where(r => r.IdRoom == pwt.IdRoom).FirstOrDefault();
                        return firstRoom;
                    }
                }
            }

            if (firstRoom == null)
            {
                firstRoom = this.Rooms.Where(r => r.IdClinic == c.IdClinic).FirstOrDefault();
            }

            return firstRoom;
        }

        /// <summary>
        /// Returns the practitioner whose working time in this room, on this weekday, covers the
        /// start time. It gives null when none covers it, or when that practitioner is not in
        /// ActivePractitioners.
        /// </summary>
        public Employee FindDefaultRoomClinicView(DateTime date, DateTime startTime, Room r)
        {
            Employee firstDoc = null;
            foreach (var pwt in this.WorkingTimes)
            {
                if (pwt.Date.DayOfWeek == date.DayOfWeek && pwt.IdRoom == r.IdRoom && pwt.TimeFrom <= startTime && startTime <= pwt.TimeTo)
                {
                    firstDoc = this.ActivePractitioners.Where(d => d.IdEmployee == pwt.IdEmployee).FirstOrDefault();
                    return firstDoc;
                }
            }
            return firstDoc;
        }

        /// <summary>
        /// Offers only practitioners active at that clinic on that date and only rooms belonging to
        /// that clinic, then shows the dialog modally. SMS sending is allowed but starts unchecked.
        /// </summary>
        public async Task ShowAddAppointmentView(Clinic clinic, DateTime date, DateTime startTime, Employee doc, Room room, bool isPractView)
        {
            var actives = await _endpointFactory.PractitionerEndpoint.GetActiveOnDateByClinicId(clinic.IdClinic, date);
            var vm = new AddAppointmentViewModel(actives.ToList(), this.Rooms.Where(r => r.IdClinic == clinic.IdClinic).ToList(), date,
                                                 startTime, doc, this._endpointFactory, clinic, null, room, this.SelectedPatient, isPractView, this.liveUpdateService);

            var view      = new AddAppointmentView();
            vm.IsSMSAllowed = true;
            vm.IsSMSChecked = false;
            vm.IsAppCardChecked = false;
            ViewModelBinder.Bind(vm, view, null);
            var result   =  view.ShowDialog();
        }

        /// <summary>
        /// Turns the click into a day, room slot and start time. For a 2100 px grid with 3 rooms, a
        /// day is 300 px and a room 100 px. x = 450 gives day ceil(1.5) − 1 = 1, Tuesday, and slot
        /// ceil(4.5) − 1 = 4, so 4 % 3 = 1, the second room. y = 620 gives row 34, 08:30.
        /// </summary>
        public async Task StartAddAppointentViewAsync()
        {
            try
            {
                Employee doctor = null;
                Clinic selectedClinic = null;
                Room selectedRoom = null;

                var row = Convert.ToInt32(Math.Ceiling(this.currentPoint.Y / this.HeightOfRow));
                row--;
                var col       = Convert.ToInt32(Math.Ceiling(this.currentPoint.X / (this.TimeWorkingGrid.ActualWidth / 7)));
                var roomStart = Convert.ToInt32(Math.Ceiling(this.currentPoint.X / (this.TimeWorkingGrid.ActualWidth / (7 * this.NumberOfRooms))));
                col--;
                roomStart--;
                var clickDate = this.ConvertColumnToDate(col);
                var startTime = this.ConvertToTimeStart(row, clickDate);
                

                if (this.CurrentMode == Mode.PractitionerView)
                {
                    doctor = this.SelectedDoctor;
                    var currentRoom = roomStart % this.NumberOfRooms;
                    // The slot indexes PractitionerClinics, which comes from the same company
                    // query as the UserClinics that label the columns.
                    var currentClinic = this.PractitionerClinics[currentRoom];
                    selectedClinic = currentClinic;
                    selectedRoom = this.Rooms.Where(r => r.IdClinic == selectedClinic.IdClinic).FirstOrDefault();
                    selectedRoom = this.FindDefaultRoomPractitionerView(clickDate, startTime, currentClinic);

                    await this.ShowAddAppointmentView(selectedClinic, clickDate, startTime, doctor, selectedRoom, false);
                }
                else
                {
                    selectedClinic = this.SelectedClinic;
                    var currentRoom = roomStart % this.NumberOfRooms;
                    var theRoom     = this.Rooms[currentRoom];
                    selectedRoom    = theRoom;
                    // In clinic view the room is fixed by the column, and the practitioner is
                    // whoever works in that room at that time, or null.
                    doctor          = this.FindDefaultRoomClinicView(clickDate, startTime, theRoom);

                    await this.ShowAddAppointmentView(selectedClinic, clickDate, startTime, doctor, selectedRoom, true);
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ShowErrorView(ex);
            }
        }

        /// <summary>
        /// Maps the click in the month grid to a day and a start time. With a 1240 px grid and 31
        /// days, each day is 40 px: x = 95 gives ceil(2.375) − 1 = 2, the third day, and y = 620
        /// gives 08:30. The month's working times are reloaded only when the dialog returns true.
        /// </summary>
        public async Task StartAddWorkingTimeViewAsync()
        {
            try
            {
                var row       = Convert.ToInt32(Math.Ceiling(this.currentPoint.Y / this.HeightOfRow));
                row--;
                var col    = Convert.ToInt32(Math.Ceiling(this.currentPoint.X / (this.CalendarWorkingGrid.ActualWidth / this.DaysOfCurrentMonth.Count)));
                col--;
                var clickDate = ConvertToTimeStart(row, this.DaysOfCurrentMonth[col]);
                var rooms = await this._endpointFactory.ClinicEndpoint.RoomsByClinic(IdSelectedClinic);
                var message = "";

                var vm     = new ApplyWorkingTimeViewModel(this._endpointFactory, clickDate, this.Rooms, message, this.IdSelectedClinic, this.IdSelectedPractitioner, null);
                var view   = new ApplyWorkingTimeView();

                
                ViewModelBinder.Bind(vm, view, null);
                if (view.ShowDialog() == true)
                    await this.LoadCalendarWorkingTimes();

            }
            catch (Exception ex)
            {
                ExceptionHelper.ShowErrorView(ex);
            }
        }

        /// <summary>
        /// Places the picker near the mouse: 70 px left of it and 75 px from the top. Its height is
        /// 55 px per practitioner plus 20, capped at 400 from seven entries upward; four
        /// practitioners give 240. Choosing a different practitioner reloads both the week and the
        /// month grids.
        /// </summary>
        public async Task SearchPractitioner(object sender, EventArgs args)
        {
            var vm = new SelectDoctorViewModel(this._endpointFactory, this.SelectedDoctor, this.ActivePractitioners, null, null, false, false, null);
            var view = new SelectDoctorView();
            ViewModelBinder.Bind(vm, view, null);
            Point clickPos;
            clickPos = new Point();
            if (IsAppointmentViewActive == Visibility.Visible)
            {
                clickPos = Mouse.GetPosition(WorkingGrid);
            }
            else
            {
               clickPos = Mouse.GetPosition(CalendarWorkingGrid);
            }
            
            view.Left = clickPos.X - 70;
            view.Top = 75;
            view.Height = this.ActivePractitioners.Count >= 7 ? 400 : this.ActivePractitioners.Count * 55 + 20 ;
            var selected = view.ShowDialog() == true;
            if (selected && this.SelectedDoctor.IdEmployee != vm.SelectedDoctor.IdEmployee)
            {
                this.SelectedDoctor         = vm.SelectedDoctor;
                this.IdSelectedPractitioner = SelectedDoctor.IdEmployee;
                StartSpinner();
                await this.LoadRoomsOrClinics();
                await this.LoadCalendarWorkingTimes();
                StopSpinner();
            }
        }


        /// <summary>
        /// Works like SearchPractitioner, with clinics and 22 px of padding. On a change it leaves
        /// the old clinic's live group before switching, and LoadRoomsOrClinics rejoins the new one
        /// when in clinic view.
        /// </summary>
        public async Task SearchClinic(object sender, EventArgs args)
        {
            var viewModel = new SelectDoctorViewModel(this._endpointFactory, null, null, this.SelectedClinic, new BindableCollection<Clinic>(SharedData.UserClinics), true, false, null);
            var view      = new SelectDoctorView();
            ViewModelBinder.Bind(viewModel, view, null);
            Point clickPos;
            clickPos = new Point();
            if (IsAppointmentViewActive == Visibility.Visible)
            {
                clickPos = Mouse.GetPosition(WorkingGrid);
            }
            else
            {
               clickPos = Mouse.GetPosition(CalendarWorkingGrid);
            }
            view.Left = clickPos.X - 70;
            view.Top = 75;
            view.Height = SharedData.UserClinics.Count >= 7 ? 400 : SharedData.UserClinics.Count * 55 + 22;
            var selected = view.ShowDialog() == true;
            if (selected && this.SelectedClinic.IdClinic != viewModel.SelectedClinic.IdClinic)
            {
                await liveUpdateService.LeaveGroup("C" + _selectedClinic.IdClinic);
                this.SelectedClinic       = viewModel.SelectedClinic;
                this.IdSelectedClinic     = SelectedClinic.IdClinic;
                StartSpinner();
                await this.LoadRoomsOrClinics();
                await this.LoadCalendarWorkingTimes();
                StopSpinner();
            }
        }
        /// <summary>
        /// Sends the given date as both FirstDayOfWeek and the period start, with the last day of
        /// the shown month as the end, then reloads the month grid.
        /// </summary>
        public async Task ApplyWorkingTimeUntilEndOfMonth(DateTime date)
        {
            try
            {
                var generateWorkingTimeRequest = new GeneratePractWorkingTimeRequest
                                                {
                                                    IdEmployee        = this.IdSelectedPractitioner,
                                                    FirstDayOfWeek    = date,
                                                    ApplyToPeriodFrom = date,
                                                    ApplyToPeriodTo   = this.DaysOfCurrentMonth[this.DaysOfCurrentMonth.Count - 1]
                                                };
                await this._endpointFactory.PractitionerWorkingTimeEndpoint.ApplyWeekToPeriod(generateWorkingTimeRequest);
                await this.LoadCalendarWorkingTimes();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ShowErrorView(ex);
            }

        }

        /// <summary>
        /// The period ends on December 31 of the given date's year.
        /// </summary>
        public async Task ApplyWorkingTimeUntilEndOfYear(DateTime date)
        {
            try
            {
                var endDate                 = new DateTime(date.Year, 12, 31);
                var generateWorkingTimeRequest = new GeneratePractWorkingTimeRequest
                                                {
                                                    IdEmployee        = this.IdSelectedPractitioner,
                                                    FirstDayOfWeek    = date,
                                                    ApplyToPeriodFrom = date,
                                                    ApplyToPeriodTo   = endDate
                                                };
                await this._endpointFactory.PractitionerWorkingTimeEndpoint.ApplyWeekToPeriod(generateWorkingTimeRequest);
                await this.LoadCalendarWorkingTimes();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ShowErrorView(ex);
            }
        }

        /// <summary>
        /// Uses caller-chosen bounds; startDate also serves as FirstDayOfWeek.
        /// </summary>
        public async Task ApplyWorkingTimeUntilDate(DateTime startDate, DateTime untilDate)
        {
            try
            {
                var generateWorkingTimeRequest = new GeneratePractWorkingTimeRequest
                                                {
                                                    IdEmployee        = this.IdSelectedPractitioner,
                                                    FirstDayOfWeek    = startDate,
                                                    ApplyToPeriodFrom = startDate,
                                                    ApplyToPeriodTo   = untilDate
                                                };
                await this._endpointFactory.PractitionerWorkingTimeEndpoint.ApplyWeekToPeriod(generateWorkingTimeRequest);
                await this.LoadCalendarWorkingTimes();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ShowErrorView(ex);
            }
        }

        public void PeriodLabelLoaded(object sender, EventArgs args)
        {
        }

        /// <summary>
        /// Uses the same click-to-slot mapping as StartAddAppointentViewAsync to prefill a remark
        /// one hour long. In practitioner view the slot picks a clinic and no room; in clinic view
        /// it picks the room and the practitioner working there. After confirmation, one remark is
        /// inserted for each day from SelectedDate to SelectedDateTo inclusive: the 3rd to the 5th
        /// gives three inserts.
        /// </summary>
        public async Task NewRemarkViewOpen()
        {
            try
            {
                var r = new AgendaRemark();

                var row    = Convert.ToInt32(Math.Ceiling(this.currentPoint.Y / this.HeightOfRow));
                row--;
                var col       = Convert.ToInt32(Math.Ceiling(this.currentPoint.X / (this.TimeWorkingGrid.ActualWidth / 7)));
                var roomStart = Convert.ToInt32(Math.Ceiling(this.currentPoint.X / (this.TimeWorkingGrid.ActualWidth / (7 * this.NumberOfRooms))));
                col--;
                roomStart--;
                Room room = null;
                var clickDate = this.ConvertColumnToDate(col);
                var startTime = this.ConvertToTimeStart(row, clickDate);

                Employee doctor;
                Clinic clinic;
                if (this.CurrentMode == Mode.PractitionerView)
                {
                    var currentRoom = roomStart % this.NumberOfRooms;
                    var currentClinic = this.PractitionerClinics[currentRoom];
                    r.IdClinic = currentClinic.IdClinic;
                    doctor     = this.SelectedDoctor;
                    clinic     = currentClinic;
                }
                else
                {
                    clinic = this.SelectedClinic;
                    var currentRoom = roomStart % this.NumberOfRooms;
                    room = this.Rooms[currentRoom];
                    r.IdRoom   = this.Rooms[currentRoom].IdRoom;
                    r.IdClinic = this.Rooms[currentRoom].IdClinic;
                    doctor     = this.FindDefaultRoomClinicView(clickDate, startTime, room);
                }                   
                // The default length is one hour, so a click at 08:30 suggests 08:30 to 09:30.
                var endTime = startTime.AddHours(1);
                r.Date      = clickDate;
                r.EntryDate = DateTime.Now;
                r.ModifyDate = DateTime.Now;
                r.TimeFrom  = startTime;
                r.TimeTo    = endTime;

                AddRemarkView view     = new AddRemarkView();
                // Remark types are loaded for IdSelectedClinic, even in practitioner view where
                // the slot's clinic may differ.
                var remarkTypes = await _endpointFactory.AgendaRemarkTypeEndpoint.GetAllAgendaRemarkTypesByClinic(this.IdSelectedClinic);
                var vm       = new AddRemarkViewModel(this.CurrentMode, this.ActivePractitioners.ToList(), doctor, clickDate, startTime, endTime, this.Rooms.Where(rm => rm.IdClinic == r.IdClinic).ToList(), room, null, true, clinic, remarkTypes, null, liveUpdateService);

                ViewModelBinder.Bind(vm, view, null);
                if (view.ShowDialog() == true)
                {
                    r.IdRoom   = vm.SelectedRoom.IdRoom;
                    r.TimeFrom = vm.SelectedTime;
                    r.TimeTo = vm.SelectedTimeTo;
                    r.Text = vm.Remark;
                    r.IdEmployee = vm.SelectedPractitioner.IdEmployee;
                    r.IdRoom = vm.SelectedRoom.IdRoom;
                    r.BlockAppointments = vm.BlockAppointments;
                    r.IdAgendaRemarkType = vm.SelectedAgendaRemarkType.IdAgendaRemarkType;
                    for (var DATE = vm.SelectedDate.Date; DATE <= vm.SelectedDateTo.Date; DATE = DATE.AddDays(1))
                    {
                        r.Date = new DateTime(DATE.Year, DATE.Month, DATE.Day);
                        // Each insert's result replaces r, so the next day's insert sends the
                        // object returned by the previous one, with its date changed.
                        r = await _endpointFactory.AgendaRemarkEndpoint.InsertAgendaRemark(r);
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ShowErrorView(ex);
            }
        }

        /// <summary>
        /// The agenda handler is attached so that choosing an entry in the waiting list can select
        /// the patient and jump to the appointment's week.
        /// </summary>
        public void OpenWaitingList()
        {
            try
            {
                var vm = new WaitingListViewModel(this._endpointFactory, this, this._ownerWindow);
                var view = new WaitingListView();
                ViewModelBinder.Bind(vm, view, null);
                vm.GoToAgendaEvent += Vm_GoToAgendaEvent;

                view.ShowDialog();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ShowErrorView(ex);
            }
        }

        public void DisplayNotes()
        {
            try
            {
                var vm = new DisplayNoteViewModel(this._endpointFactory);
                var view = new DisplayNoteView();
                ViewModelBinder.Bind(vm, view, null);
                view.ShowDialog();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ShowErrorView(ex);
            }
        }

        /// <summary>
        /// The new person goes into the temporary slot, not SelectedPatient.
        /// SharedData_ReloadPerson later matches it by PersonNo and selects it fully.
        /// </summary>
        public async Task OpenAddNewPatientWindow()
        {
            var view                      = new AddNewPatientView();
            var vm                        = new AddNewPatientViewModel(_endpointFactory, null, SelectedClinic.IdClinic);
            ViewModelBinder.Bind(vm, view, null);
            var result                    = view.ShowDialog();
            if (result.Value)
            {
                this._selectedPatientTemp = vm.Person;
            }

        }

        public async Task SendCustomSms() {
            try
            {
                var view = new SendMessageView();
                view.Owner = _ownerWindow;
                var vm = new SendMessageViewModel(_endpointFactory, null, null, "", null);
                ViewModelBinder.Bind(vm, view, null);
                view.ShowDialog();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ShowErrorView(ex);
            }

        }
        public async Task SendAppointmentSMSreminders()
        {

            try
            {
                var view = new SendAppointmentReminderView();
                view.Owner = _ownerWindow;
                var vm = new SendAppointmentReminderViewModel(_endpointFactory, this._selectedClinic);
                ViewModelBinder.Bind(vm, view, null);
                view.ShowDialog();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ShowErrorView(ex);
            }
        }

        /// <summary>
        /// The log opens on the last 30 days up to now for the shared selected clinic, with the
        /// message categories loaded first.
        /// </summary>
        public async Task OpenMessagesLog()
        {
            try
            {
                var view = new MessageLogView();

                var mlr = new MessageLogRequest();
                mlr.idClinic = SharedData.SelectedClinic.IdClinic;
                mlr.dateTo = DateTime.Now;
                mlr.dateFrom = mlr.dateTo.AddDays(-30);
                var categories = new BindableCollection<MessageCategory>(await this._endpointFactory.MessagesEndPoint.GetMessageCategories());

                var vm = new MessageLogViewModel(this._endpointFactory, categories, mlr);
                ViewModelBinder.Bind(vm, view, null);
                view.ShowDialog();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ShowErrorView(ex);
            }
        }

        /// <summary>
        /// The standard messages are loaded into shared data before the window opens, so it can
        /// read them there.
        /// </summary>
        public async void OpenStandardMessages() {

            await SharedData.LoadStandardMessages(_endpointFactory);
            var view = new StandardMessagesView();
            var vm = new StandardMessagesViewModel(this._endpointFactory);
            ViewModelBinder.Bind(vm, view, null);
            view.ShowDialog();
        }

        public void ShowWeeklyReport()
        {
            var view = new PrintWeeklyPlanView();
            var vm = new PrintWeeklyPlanViewModel(this._endpointFactory, this.AllPractitioners);
            ViewModelBinder.Bind(vm, view, null);
            var result = view.ShowDialog();
        }

        public void Test()
        {
            var view = new TestView();
            var vm = new TestViewModel();
            ViewModelBinder.Bind(vm, view, null);
            var result = view.ShowDialog();
        }

        /// <summary>
        /// When an appointment is given, its practitioner and date are passed to the dashboard;
        /// otherwise both are null. The same agenda handler is attached so the dashboard can jump
        /// back.
        /// </summary>
        public void CallPatientDashboard(Appointment selectedAppointment = null)
        {
            var view = new PatientDashboardView();
            var vm   = new PatientDashboardViewModel(_currentUser, _endpointFactory, SelectedClinic, _selectedPatient, "",liveUpdateService, selectedAppointment?.IdEmployee, selectedAppointment?.Date);
            vm.GoToAgendaEvent += Vm_GoToAgendaEvent;
            ViewModelBinder.Bind(vm, view, null);
            view.Owner = this._ownerWindow;
            view.ShowDialog();
        }

        /// <summary>
        /// Selects the person and, when an appointment is given, moves to its date and rebuilds the
        /// week or month through SelectedDatesChanged. Neither call is awaited, so both continue
        /// after this handler returns.
        /// </summary>
        private void Vm_GoToAgendaEvent(object sender, GoToAgendaParams agendaParams)
        {
            try
            {
                SetPatientAsync(agendaParams.Person);
                if (agendaParams.Appointment != null)
                {
                    SelectedDate = agendaParams.Appointment.Date;
                    SelectedDatesChanged(this, null);
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ShowErrorView(ex);
            }
        }

        /// <summary>
        /// Fetches the profile image only when the person has none, then loads the displayed image
        /// from the local folder. Assigning SelectedPatient last shows the patient panel and clears
        /// the temporary new patient.
        /// </summary>
        public async Task SetPatientAsync(Person person)
        {
            try
            {
                if (person.Image == null)
                {
                    person.Image = await this._endpointFactory.PersonEndpoint.GetProfileImage(person);
                }
                PersonImage      = ImageManager.GetPersonImageFromLocalFolder(person);
                SelectedPatient = person;
            }
            catch (Exception ex)
            {
                ErrorView ewm = new ErrorView();
                ErrorViewModel vm = new ErrorViewModel(this._endpointFactory, "Fehler beim Ausfüllen des Personenbilds", "Bitte versuchen Sie es später noch einmal!", ex);
                ViewModelBinder.Bind(vm, ewm, null);
                ewm.ShowDialog();
            }
        }

        /// <summary>
        /// Lists every date of the month: February of a leap year gives 29 entries. A month outside
        /// 1..12 makes DateTime.DaysInMonth throw ArgumentOutOfRangeException, which is why the
        /// month loaders wrap their index.
        /// </summary>
        public BindableCollection<DateTime> CalculateDaysOfCurrentMonth(int year, int month)
        {
            return new BindableCollection<DateTime>(Enumerable.Range(1, DateTime.DaysInMonth(year, month)).Select(day => new DateTime(year, month, day)).ToList());
        }

        /// <summary>
        /// Besides storing the spinner grid, this starts the minute-by-minute refresh thread once.
        /// It is a background thread, so it does not keep the process alive after the window
        /// closes.
        /// </summary>
        public void SpinnerGridLoaded(Grid gr, EventArgs args)
        {
            if (!this.IsFirstLoadCompleted)
            {
                try
                {
                    this.SpinnerGrid = gr;
                    this.RefreshThread = new Thread(RefreshData);
                    this.RefreshThread.IsBackground = true;
                    this.RefreshThread.Start();
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ShowErrorView(ex);
                }

            }
        }

        /// <summary>
        /// Loops for the life of the thread, recomputing the time line every 60 seconds.
        /// </summary>
        public void RefreshData()
        {
            while (true)
            {
                Thread.Sleep(60000);
                this.CalculateCurrentTimeline();
            }
        }

        /// <summary>
        /// Runs on CalendarThread, so the two-second sleep blocks that thread and not the UI.
        /// </summary>
        public void ShowAndHideCalendar()
        {
            this.IsCalendarOpen = true;
            Thread.Sleep(2000);
            this.IsCalendarOpen = false;
        }

        public void SetCalendar()
        {
            this.CalendarThread              = new Thread(ShowAndHideCalendar);
            this.CalendarThread.IsBackground = true;
            this.CalendarThread.Start();
        }

        /// <summary>
        /// Starts dragging the popup. The mouse is captured so that moves keep arriving when the
        /// pointer leaves the element, and positions are measured against MainGrid so the deltas
        /// stay in one coordinate space.
        /// </summary>
        public void PopUp_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                CalendarPositionGrid    = sender as Grid;
                this.ActualRenderTransform = new TranslateTransform();
                var fe                     = sender as FrameworkElement;
                this.anchorPoint           = e.GetPosition(MainGrid);
                this.startPoint            = this.anchorPoint;
                fe.CaptureMouse();
                this.isInDrag              = true;
                e.Handled                  = true;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ShowErrorView(ex);
            }
        }

        /// <summary>
        /// Moves the popup by the mouse delta since the last move. For example, an anchor at x 300
        /// and a current x of 310 add 10. Leftward moves apply only while the offset is above 0 and
        /// rightward ones only while it is below MainGrid's width. Vertical moves apply only while
        /// the popup's top and bottom edges stay inside MainGrid. The anchor is then updated, so
        /// each delta is counted once.
        /// </summary>
        public void PopUp_MouseMove(object sender, MouseEventArgs e)
        {
            try
            {
                CalendarPositionGrid = sender as Grid;
                this.gridPoint         = e.GetPosition(CalendarPositionGrid);
                this.currPoint         = e.GetPosition(MainGrid);
                if (this.isInDrag)
                {
                    var xdifference = this.currPoint.X - this.anchorPoint.X;
                    if (xdifference < 0)
                    {
                        if (PopUpHorizontalOffset > 0)
                        {
                            PopUpHorizontalOffset += xdifference;
                        }
                    }
                    else if (xdifference > 0)
                    {
                        if (PopUpHorizontalOffset < MainGrid.ActualWidth)
                        {

                            PopUpHorizontalOffset += xdifference;
                        }
                    }
                    var ydifference = this.currPoint.Y - this.anchorPoint.Y;
                    if (ydifference < 0)
                    {
                        if (this.currPoint.Y - this.gridPoint.Y > 0)
                        {
                            PopUpVerticalOffset += ydifference;
                        }
                    }
                    else if (ydifference > 0)
                    {
                        if (this.currPoint.Y + CalendarPositionGrid.ActualHeight - this.gridPoint.Y < MainGrid.ActualHeight)
                        {
                            PopUpVerticalOffset += ydifference;
                        }
                    }
                    this.anchorPoint = this.currPoint;
                }

            }
            catch (Exception ex)
            {
                ExceptionHelper.ShowErrorView(ex);

            }
        }

        /// <summary>
        /// Ends the drag and releases the mouse capture taken at button-down. Without the isInDrag
        /// check, a button-up that did not start a drag would also be handled here.
        /// </summary>
        public void PopUp_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (this.isInDrag)
                {
                    (sender as FrameworkElement).ReleaseMouseCapture();
                    this.isInDrag                    = false;
                    this.ActualRenderTransform = null;
                    e.Handled = true;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ShowErrorView(ex);
            }
        }

        /// <summary>
        /// Opens the recall window with Show, not ShowDialog, so it runs alongside the agenda.
        /// </summary>
        public async Task OpenRecalls()
        {
            try
            {
                var view = new RecallView();
                var vm   = new RecallViewModel(this._endpointFactory, this._selectedClinic, this.liveUpdateService, this._ownerWindow );

                ViewModelBinder.Bind(vm, view, null);
                view.Show();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ShowErrorView(ex);
            }
        }

        /// <summary>
        /// Fetches the clinic's notes once and fills every weekday from that list. A day lists the
        /// unfinished notes due on or before it, so an overdue note appears on each later day too.
        /// An empty day gets the CalendarPlus icon. The colour is Crimson when a note is due
        /// exactly that day and LightSeaGreen otherwise. A note due Wednesday therefore shows
        /// Wednesday to Sunday, with only Wednesday in Crimson.
        /// </summary>
        public async Task AddOrDisplay()
        {
            try
            {
                var notes             = new BindableCollection<Note>(await this._endpointFactory.NoteEndpoint.GetAll(SharedData.SelectedClinic.IdClinic));
                this.NotesMonday      = new BindableCollection<Note>(notes.Where(n => n.FinishedDate == null && n.DateToDo <= Monday.Date));
                this.IconMonday       = this.NotesMonday == null || this.NotesMonday.Count == 0 ? PackIconKind.CalendarPlus : PackIconKind.CalendarOutline;
                this.ColorMonday      = this.NotesMonday.Any(n => n.DateToDo == Monday.Date) ? new SolidColorBrush(Colors.Crimson) : new SolidColorBrush(Colors.LightSeaGreen);
                this.NotesTuesday     = new BindableCollection<Note>(notes.Where(n => n.FinishedDate == null && n.DateToDo <= Tuesday.Date));
                this.IconTuesday      = this.NotesTuesday == null || this.NotesTuesday.Count == 0 ? PackIconKind.CalendarPlus : PackIconKind.CalendarOutline;
                this.ColorTuesday     = this.NotesTuesday.Any(n => n.DateToDo == Tuesday.Date) ? new SolidColorBrush(Colors.Crimson) : new SolidColorBrush(Colors.LightSeaGreen);
                this.NotesWednesday   = new BindableCollection<Note>(notes.Where(n => n.FinishedDate == null && n.DateToDo <= Wednesday.Date));
                this.IconWednesday    = this.NotesWednesday == null || this.NotesWednesday.Count == 0 ? PackIconKind.CalendarPlus : PackIconKind.CalendarOutline;
                this.ColorWednesday   = this.NotesWednesday.Any(n => n.DateToDo == Wednesday.Date) ? new SolidColorBrush(Colors.Crimson) : new SolidColorBrush(Colors.LightSeaGreen);
                this.NotesThursday    = new BindableCollection<Note>(notes.Where(n => n.FinishedDate == null && n.DateToDo <= Thursday.Date));
                this.IconThursday     = this.NotesThursday == null || this.NotesThursday.Count == 0 ? PackIconKind.CalendarPlus : PackIconKind.CalendarOutline;
                this.ColorThursday    = this.NotesThursday.Any(n => n.DateToDo == Thursday.Date) ? new SolidColorBrush(Colors.Crimson) : new SolidColorBrush(Colors.LightSeaGreen);
                this.NotesFriday      = new BindableCollection<Note>(notes.Where(n => n.FinishedDate == null && n.DateToDo <= Friday.Date));
                this.IconFriday       = this.NotesFriday == null || this.NotesFriday.Count == 0 ? PackIconKind.CalendarPlus : PackIconKind.CalendarOutline;
                this.ColorFriday      = this.NotesFriday.Any(n => n.DateToDo == Friday.Date) ? new SolidColorBrush(Colors.Crimson) : new SolidColorBrush(Colors.LightSeaGreen);
                this.NotesSaturday    = new BindableCollection<Note>(notes.Where(n => n.FinishedDate == null && n.DateToDo <= Saturday.Date));
                this.IconSaturday     = this.NotesSaturday == null || this.NotesSaturday.Count == 0 ? PackIconKind.CalendarPlus : PackIconKind.CalendarOutline;
                this.ColorSaturday    = this.NotesSaturday.Any(n => n.DateToDo == Saturday.Date) ? new SolidColorBrush(Colors.Crimson) : new SolidColorBrush(Colors.LightSeaGreen);
                this.NotesSunday      = new BindableCollection<Note>(notes.Where(n => n.FinishedDate == null && n.DateToDo <= Sunday.Date));
                this.IconSunday       = this.NotesSunday == null || this.NotesSunday.Count == 0 ? PackIconKind.CalendarPlus : PackIconKind.CalendarOutline;
                this.ColorSunday      = this.NotesSunday.Any(n => n.DateToDo == Sunday.Date) ? new SolidColorBrush(Colors.Crimson) : new SolidColorBrush(Colors.LightSeaGreen);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ShowErrorView(ex);
            }
        }

        /// <summary>
        /// The icon decides the mode: CalendarOutline means notes exist and opens the list, any
        /// other icon opens the add form. AddOrDisplay afterwards refreshes icons and colours after
        /// any change. The other day methods below follow the same pattern.
        /// </summary>
        public async void OpenMondayNotesView()
        {
            try
            {
                var mode = this.IconMonday == PackIconKind.CalendarOutline ? "DISPLAY" : "ADD";
                await this.OpenNotesView(this.Monday.Date, mode);
                await this.AddOrDisplay();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ShowErrorView(ex);
            }

        }

        public async void OpenTuesdayNotesView()
        {
            try
            {
                var mode = this.IconTuesday == PackIconKind.CalendarOutline ? "DISPLAY" : "ADD";
                await this.OpenNotesView(this.Tuesday.Date, mode);
                await this.AddOrDisplay();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ShowErrorView(ex);
            }

        }

        public async void OpenWednesdayNotesView()
        {
            try
            {
                var mode = this.IconWednesday == PackIconKind.CalendarOutline ? "DISPLAY" : "ADD";
                await this.OpenNotesView(this.Wednesday.Date, mode);
                await this.AddOrDisplay();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ShowErrorView(ex);
            }
        }

        public async void OpenThursdayNotesView()
        {
            try
            {
                var mode = this.IconThursday == PackIconKind.CalendarOutline ? "DISPLAY" : "ADD";
                await this.OpenNotesView(this.Thursday.Date, mode);
                await this.AddOrDisplay();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ShowErrorView(ex);
            }
        }

        public async void OpenFridayNotesView()
        {
            try
            {
                var mode = this.IconFriday == PackIconKind.CalendarOutline ? "DISPLAY" : "ADD";
                await this.OpenNotesView(this.Friday.Date, mode);
                await this.AddOrDisplay();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ShowErrorView(ex);
            }
        }

        public async void OpenSaturdayNotesView()
        {
            try
            {
                var mode = this.IconSaturday == PackIconKind.CalendarOutline ? "DISPLAY" : "ADD";
                await this.OpenNotesView(this.Saturday.Date, mode);
                await this.AddOrDisplay();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ShowErrorView(ex);
            }
        }

        public async void OpenSundayNotesView()
        {
            try
            {
                var mode = this.IconSunday == PackIconKind.CalendarOutline ? "DISPLAY" : "ADD";
                await this.OpenNotesView(this.Sunday.Date, mode);
                await this.AddOrDisplay();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ShowErrorView(ex);
            }
        }
        /// <summary>
        /// "DISPLAY" shows the notes for that day. Any other mode opens the add form, and the note
        /// is inserted only if that dialog returns true.
        /// </summary>
        public async Task OpenNotesView(DateTime day, string mode)
        {
            try
            {
                if (mode == "DISPLAY")
                {
                    var vm = new DisplayNoteViewModel(this._endpointFactory, day);
                    var view = new DisplayNoteView();
                    ViewModelBinder.Bind(vm, view, null);
                    view.ShowDialog();
                }
                else
                {
                    var view = new AddNewNoteView();
                    var vm = new AddNewNoteViewModel(this._endpointFactory);
                    ViewModelBinder.Bind(vm, view, null);
                    if (view.ShowDialog() == true)
                    {
                        await this._endpointFactory.NoteEndpoint.Insert(vm.Note);
                        DisplayInfoHelper.ShowShortInfoMessage(SELRELIA.Translations.Resources.noteSavedSuccessfully, infoType: InfoType.Success);
                    }
                }

            }
            catch (Exception ex)
            {
                ExceptionHelper.ShowErrorView(ex);
            }

        }

        /// <summary>
        /// Selects the column layout: rooms of one clinic, or the user's clinics for one
        /// practitioner.
        /// </summary>
        public enum Mode
        {
            ClinicView, PractitionerView
        }

        public enum MessageType
        {
            Sms,Email
        }

        /// <summary>
        /// Tells AppointmentViewModel whether it wraps an appointment or an agenda remark;
        /// PasteItem branches on it.
        /// </summary>
        public enum ViewType
        {
            Appointment, Remark
        }

    }
}

/*
 * Builds one full-height non-working-time block, such as a holiday, for the agenda grid and places
 * its view inside that grid. The constructor turns the holiday's weekday into a zero-based
 * Monday-first column, scales it by the number of rooms or clinics per day, and sets the span and
 * height. It then binds itself to the NonWorkingTimeView in wtView and sets that view's Grid row
 * and column attached properties. The height comes from the row height held by the owning
 * AgendaViewModel.
 */
using AgendaWpf.Views;
using Caliburn.Micro;
using SELRELIA.CommonViews.Common;
using SELRELIA.Library.Api;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using static AgendaWpf.ViewModels.AgendaViewModel;

namespace AgendaWpf.ViewModels
{
    public class NonWorkingTimeViewModel : Screen
    {
        /// <summary>
        /// Created with the view model; the constructor binds and positions this view.
        /// </summary>
        public NonWorkingTimeView wtView = new NonWorkingTimeView();

        private int _column;
        private int _room;
        public int Room { get { return _room; } set { _room = value; NotifyOfPropertyChange(() => Room); } }
        public int Column { get { return _column; } set { _column = value; NotifyOfPropertyChange(() => Column); } }

        private int _row;
        public int Row { get { return _row; } set { _row = value; NotifyOfPropertyChange(() => Row); } }

        /// <summary>
        /// Defaults that the constructor may overwrite: RowSpan is always set to 96, but ColumnSpan
        /// changes only in the ClinicView case and stays 1 otherwise.
        /// </summary>
        private int _columnSpan = 1;
        public int ColumnSpan { get { return _columnSpan; } set { _columnSpan = value; NotifyOfPropertyChange(() => ColumnSpan); } }

        private int _rowSpan = 5;
        public int RowSpan { get { return _rowSpan; } set { _rowSpan = value; NotifyOfPropertyChange(() => RowSpan); } }

        private double _oldHeightValue;
        public double OldHeightValue
        {
            get
            {
                return _oldHeightValue;
            }
            set
            {
                _oldHeightValue = value;
                NotifyOfPropertyChange(() => OldHeightValue);
            }
        }

        private Point anchorPoint = new Point();
        private Point currentPoint = new Point();
        private Point startPoint = new Point();
        private Point gridPoint = new Point();
        private Point nextPoint = new Point();

        /// <summary>
        /// Derived as RowSpan times AgendaVM.HeightOfRow, so a change to either is not reflected
        /// until it is recomputed.
        /// </summary>
        private double _heightOfAppointment;
        public double HeightOfAppointment
        {
            get
            {
                return _heightOfAppointment;
            }
            set
            {
                _heightOfAppointment = value;
                NotifyOfPropertyChange(() => HeightOfAppointment);
            }
        }

        private double _wtWidth;
        public double WtWidth
        {
            get
            {
                return _wtWidth;
            }
            set
            {
                _wtWidth = value;
                NotifyOfPropertyChange(() => WtWidth);
            }
        }


        private Grid _currentGrid;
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

        private TranslateTransform _actualRenderTransform;
        public TranslateTransform ActualRenderTransform
        {
            get
            {
                return _actualRenderTransform;
            }
            set
            {
                _actualRenderTransform = value;
                NotifyOfPropertyChange(() => ActualRenderTransform);
            }
        }
        /// <summary>
        /// Source of HeightOfRow for the height calculation.
        /// </summary>
        private AgendaViewModel _agendaVM;
        public AgendaViewModel AgendaVM
        {
            get
            {
                return _agendaVM;
            }
            set
            {
                _agendaVM = value;
                NotifyOfPropertyChange(() => AgendaVM);
            }
        }
        private bool isInDrag;

        private Cursor _currentCursor;

        private double diffSum;
        private bool firstResize;
        private int _referentRow;

        public int ReferentRow
        {
            get { return _referentRow; } set { _referentRow = value; NotifyOfPropertyChange(() => ReferentRow); }
        }

        public Cursor CurrentCursor
        {
            get { return _currentCursor; } set { _currentCursor = value; NotifyOfPropertyChange(() => CurrentCursor); }
        }

        /// <summary>
        /// NumberOfRoomsOrClinic is the number of grid columns per weekday, and clinicOrder is the
        /// column offset within that day used outside ClinicView.
        /// </summary>
        public NonWorkingTimeViewModel(EndpointFactory endpointFactory, AgendaViewModel agendaVM, AgendaViewModel.Mode mode, DateTime? holiday = null, int NumberOfRoomsOrClinic = 1, string holidayName = "", int clinicOrder = 0)
        {
            try
            {
                _endpointFactory = endpointFactory;
                AgendaVM = agendaVM;
                HolidayName = holidayName;

                switch (mode)
                {
                    case Mode.ClinicView:
                        {
                            // DayOfWeek runs from Sunday = 0 to Saturday = 6; a null holiday also
                            // converts to 0 and so lands on Sunday.
                            Column = Convert.ToInt32(holiday?.DayOfWeek);
                            // Moving Sunday to 7 and then subtracting 1 gives Monday = 0 through
                            // Sunday = 6.
                            if (Column == 0)
                            {
                                Column = 7;
                            }
                            Column -= 1;
                            // Wednesday (3) becomes column 2; with 4 rooms per day it becomes 8,
                            // and the span of 4 covers columns 8 to 11.
                            Column = Column * NumberOfRoomsOrClinic;
                            ColumnSpan = NumberOfRoomsOrClinic;
                            Row = 0;
                            // Spans every row from row 0.
                            RowSpan = 96;
                            BgColor = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 255, 102, 102));
                            HeightOfAppointment = RowSpan * AgendaVM.HeightOfRow;
                            // Binds this view model to wtView before the grid properties are
                            // applied to it.
                            ViewModelBinder.Bind(this, wtView, null);
                            wtView.VerticalAlignment = System.Windows.VerticalAlignment.Top;
                            Grid.SetColumn(wtView, Column);
                            Grid.SetColumnSpan(wtView, ColumnSpan);
                            Grid.SetRow(wtView, Row);
                            Grid.SetRowSpan(wtView, RowSpan);
                        }
                        break;
                    // Marks only one clinic's column in the day. For example, Wednesday with 3
                    // clinics and clinicOrder 1 gives 2 * 3 + 1 = column 7, with a span of 1.
                    default:
                        {
                            Column = Convert.ToInt32(holiday?.DayOfWeek);
                            if (Column == 0)
                            {
                                Column = 7;
                            }
                            Column -= 1;
                            Column = Column * NumberOfRoomsOrClinic;
                            Column = Column + clinicOrder;
                            Row = 0;
                            RowSpan = 96;
                            BgColor = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 255, 102, 102));
                            HeightOfAppointment = RowSpan * AgendaVM.HeightOfRow;
                            ViewModelBinder.Bind(this, wtView, null);
                            wtView.VerticalAlignment = System.Windows.VerticalAlignment.Top;
                            Grid.SetColumn(wtView, Column);
                            Grid.SetColumnSpan(wtView, ColumnSpan);
                            Grid.SetRow(wtView, Row);
                            Grid.SetRowSpan(wtView, RowSpan);
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                // Any failure while positioning is shown to the user, leaving the block partly set
                // up.
                ExceptionHelper.ShowErrorView(ex);
            }
        }

        private SolidColorBrush _bgColor;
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
        private EndpointFactory _endpointFactory;
        /// <summary>
        /// The setter stores an upper-cased copy using the current culture; a null value would
        /// throw, and inside the constructor that exception lands in its catch.
        /// </summary>
        private string _holidayName = "";
        public string HolidayName
        {
            get
            {
                return _holidayName;
            }
            set
            {
                _holidayName = value.ToUpper();
                NotifyOfPropertyChange(() => HolidayName);
            }
        }
    }
}

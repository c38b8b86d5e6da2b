/*
 * Drives one working-time block in the agenda grid, where each grid row is a 15-minute slot, and
 * lets the user drag the block's top or bottom edge to change its times. The constructor works out
 * the block's column, row, span, colour and owner label from a PractitionerWorkingTime, binds the
 * view and places it with Grid attached properties. While no drag is active, root_MouseMove
 * decides whether the pointer is near the top or bottom edge and sets the cursor.
 * root_MouseLeftButtonDown starts a drag from that result, root_MouseMove resizes by the movement
 * between events, and root_MouseLeftButtonUp snaps the height to whole rows, rebuilds TimeFrom and
 * TimeTo and passes the record to AgendaVM.UpdateWorkingTime. The drag state lives in fields
 * shared by these handlers (start point, hit type, accumulated offset, referent row), so the
 * handlers rely on being called in that order.
 */
using Caliburn.Micro;
using SELRELIA.CommonViews.Common;
using PelleZo.ApiResponse;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Threading.Tasks;
using SELRELIA.Library.Api;
using AgendaWpf.Views;

namespace AgendaWpf.ViewModels
{
    public class WorkingTimeViewModel : Screen
    {
        #region public variables

        /// <summary>
        /// The view this model owns; the constructor binds and positions it, the drag handlers
        /// resize it through GetView(), and DeleteItem removes it from the agenda's grid.
        /// </summary>
        public WorkingTimeView wtView = new WorkingTimeView();

        #endregion

        #region private variables

        /// <summary>
        /// Number of 15-minute rows the block covers; the constructor overwrites this initial value
        /// from the working time's duration.
        /// </summary>
        private int _rowSpan = 5;
        private int _column;
        private int _row;
        private int _room;
        private double _heightOfAppointment;
        private double _wtWidth;
        private double _oldHeightValue;
        private Grid _currentGrid;
        private TranslateTransform _actualRenderTransform;
        private AgendaViewModel _agendaVM;
        /// <summary>
        /// Pointer position in WorkingGrid coordinates at mouse down; it is used only to seed
        /// startPoint.
        /// </summary>
        private Point anchorPoint;
        private Point currentPoint;
        private bool isInDrag;
        private Cursor _currentCursor;
        /// <summary>
        /// Previous pointer position in WorkingGrid coordinates during a drag; each accepted move
        /// event measures deltaY from it and then replaces it, so deltas are per event rather than
        /// per drag.
        /// </summary>
        private Point startPoint;
        /// <summary>
        /// Pointer position relative to the block itself; subtracting it from currentPoint gives
        /// the block's top-left corner in WorkingGrid coordinates, which SetHitType relies on.
        /// </summary>
        private Point gridPoint;
        private Point nextPoint;
        /// <summary>
        /// Running vertical movement during top-edge drags; after each row step it is reduced
        /// modulo HeightOfRow, so it carries only the part not yet turned into rows.
        /// </summary>
        private double diffSum;
        private bool firstResize;
        /// <summary>
        /// Backing field for ReferentRow, the row just below the block's bottom edge, fixed when a
        /// top-edge drag starts; on release the new Row is this value minus the new RowSpan, so the
        /// bottom edge stays where it was.
        /// </summary>
        private int _referentRow;
        private PractitionerWorkingTime _practitionerWorkingTime;
        private string _workingTimeOwner = "";
        private SolidColorBrush _bgColor;
        private EndpointFactory _endpointFactory;
        /// <summary>
        /// Edge under the pointer; it is updated only while no drag is active, so the mouse down
        /// and the whole drag use the value from the last hover.
        /// </summary>
        private HitType MouseHitType = HitType.None;
        private enum HitType
        {
            Bottom,
            Body,
            None,
            Top
        };

        #endregion

        #region constructor

        public WorkingTimeViewModel(EndpointFactory endpointFactory, AgendaViewModel agendaVM, PractitionerWorkingTime pwt, AgendaViewModel.Mode mode, bool IsAppointmentViewActive)
        {
            try
            {
                _endpointFactory = endpointFactory;
                AgendaVM = agendaVM;
                PractitionerWorkingTime = pwt;

                
                if (IsAppointmentViewActive)
                {
                    // DayOfWeek counts Sunday as 0, so this remap gives Monday 0 through Sunday 6;
                    // for example Wednesday (3) becomes column 2.
                    Column = System.Convert.ToInt32(PractitionerWorkingTime.Date.DayOfWeek);
                    if (Column == 0)
                    {
                        Column = 6;
                    }
                    else
                    {
                        Column--;
                    }
                }
                else
                {
                    // Outside the appointment view, columns are days of the month counted from
                    // zero, so the 15th goes to column 14.
                    Column = PractitionerWorkingTime.Date.Day;
                    Column--;
                }

                // Row and span come from the times of day in 15-minute steps; see
                // CalculateAppointmentStart and CalculateAppointmentLength.
                Row = CalculateAppointmentStart(PractitionerWorkingTime.TimeFrom);
                RowSpan = CalculateAppointmentLength(PractitionerWorkingTime.TimeFrom, PractitionerWorkingTime.TimeTo);

                // In clinic view with the appointment view active, the sub-column is the room's
                // index and the label is the practitioner's short name; otherwise the sub-column
                // is the clinic's index in the user's clinics and the label is the room name. A
                // practitioner or room that is not found makes the label lookup throw, and the
                // catch then skips the remaining setup, including binding and grid placement.
                if (mode == AgendaViewModel.Mode.ClinicView & IsAppointmentViewActive)
                {
                    Room = AgendaVM.Rooms.IndexOf(AgendaVM.Rooms.Where(p => p.IdRoom == PractitionerWorkingTime.IdRoom).FirstOrDefault());
                    WorkingTimeOwner = SELRELIA.Library.Classes.SharedData.CompanyPractitioners.Where(p => p.IdEmployee == PractitionerWorkingTime.IdEmployee).FirstOrDefault().ShortName;
                }
                else if (IsAppointmentViewActive)
                {
                    Room = SELRELIA.Library.Classes.SharedData.UserClinics.IndexOf(SELRELIA.Library.Classes.SharedData.UserClinics.Where(p => p.IdClinic == PractitionerWorkingTime.IdClinic).FirstOrDefault());
                    WorkingTimeOwner = AgendaVM.Rooms[AgendaVM.Rooms.IndexOf(AgendaVM.Rooms.Where(p => p.IdRoom == PractitionerWorkingTime.IdRoom).FirstOrDefault())].Name;
                }
                else
                {                   
                    WorkingTimeOwner = AgendaVM.Rooms[AgendaVM.Rooms.IndexOf(AgendaVM.Rooms.Where(p => p.IdRoom == PractitionerWorkingTime.IdRoom).FirstOrDefault())].Name;
                }
                // BitConverter.GetBytes follows the machine's byte order; on a little-endian
                // machine index 3 is the highest byte, so the int is read as 0xAARRGGBB, e.g.
                // 0xFF336699 gives alpha FF, red 33, green 66, blue 99.
                byte[] bgColour = BitConverter.GetBytes(Convert.ToInt32(PractitionerWorkingTime.Colour));
                BgColor = new SolidColorBrush(Color.FromArgb(bgColour[3], bgColour[2], bgColour[1], bgColour[0]));

                // At creation the pixel height matches the span exactly; the drag handlers let it
                // drift between row multiples until the release snaps it back.
                HeightOfAppointment = RowSpan * AgendaVM.HeightOfRow;

                // Caliburn binds this model to the view, then Top alignment pins the block to the
                // top of its row span; mouse down later switches the alignment to match the edge
                // being dragged.
                ViewModelBinder.Bind(this, this.wtView, null);
                wtView.VerticalAlignment = VerticalAlignment.Top;
                if (IsAppointmentViewActive)
                {
                    // Each day column is split into NumberOfRooms sub-columns: with 3 rooms,
                    // Wednesday (2) and room index 1, the block lands in grid column 7.
                    Grid.SetColumn(wtView, (agendaVM.NumberOfRooms * Column) + Room);
                }
                else
                {
                    Grid.SetColumn(wtView, Column);
                }
                Grid.SetRow(wtView, Row);
                Grid.SetRowSpan(wtView, RowSpan);

            }
            catch (Exception e)
            {
                // A setup failure is shown to the user instead of propagating, so the model still
                // exists even when its view was never placed.
                ExceptionHelper.ShowErrorView(e);
            }
        }

        #endregion

        #region properties

        public double WtWidth
        {
            get { return _wtWidth; }
            set
            {
                _wtWidth = value;
                NotifyOfPropertyChange(() => WtWidth);
            }
        }
        public SolidColorBrush BgColor
        {
            get { return _bgColor; }
            set
            {
                _bgColor = value;
                NotifyOfPropertyChange(() => BgColor);
            }
        }
        public string WorkingTimeOwner
        {
            get { return _workingTimeOwner; }
            set
            {
                // The label is stored upper-cased; ToUpper on a null value throws.
                _workingTimeOwner = value.ToUpper();
                NotifyOfPropertyChange(() => WorkingTimeOwner);
            }
        }
        public int Room
        {
            get { return _room; }
            set
            {
                _room = value;
                NotifyOfPropertyChange(() => Room);
            }
        }
        public int Column
        {
            get { return _column; }
            set
            {
                _column = value;
                NotifyOfPropertyChange(() => Column);
            }
        }
        public int Row
        {
            get { return _row; }
            set
            {
                _row = value;
                NotifyOfPropertyChange(() => Row);
            }
        }
        public int RowSpan
        {
            get { return _rowSpan; }
            set
            {
                _rowSpan = value;
                NotifyOfPropertyChange(() => RowSpan);
            }
        }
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

        public double HeightOfAppointment
        {
            get { return _heightOfAppointment; }
            set
            {
                _heightOfAppointment = value;
                NotifyOfPropertyChange(() => HeightOfAppointment);
            }
        }
        public Grid CurrentGrid
        {
            get { return _currentGrid; }
            set
            {
                _currentGrid = value;
                NotifyOfPropertyChange(() => CurrentGrid);
            }
        }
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
        public Cursor CurrentCursor
        {
            get { return _currentCursor; }
            set
            {
                _currentCursor = value;
                NotifyOfPropertyChange(() => CurrentCursor);
            }
        }
        public int ReferentRow
        {
            get { return _referentRow; }
            set
            {
                _referentRow = value;
                NotifyOfPropertyChange(() => ReferentRow);
            }
        }
        public PractitionerWorkingTime PractitionerWorkingTime
        {
            get { return _practitionerWorkingTime; }
            set
            {
                _practitionerWorkingTime = value;
                NotifyOfPropertyChange(() => PractitionerWorkingTime);
            }

        }
        

        #endregion

        #region functions

        public void root_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                OldHeightValue = HeightOfAppointment;
                // The sender is taken as the block's Grid; root_MouseMove reassigns CurrentGrid on
                // every event as well.
                CurrentGrid = sender as Grid;

                ActualRenderTransform = new TranslateTransform();
                var FrameworkElement = sender as FrameworkElement;


                // Positions are taken relative to the agenda's WorkingGrid so they stay comparable
                // while the block itself moves and resizes.
                anchorPoint = e.GetPosition(AgendaVM.WorkingGrid);
                startPoint = anchorPoint;
                // A top-edge drag aligns the block to the bottom, so height changes move the top
                // edge, and it records the bottom row in ReferentRow; a bottom-edge drag aligns
                // the block to the top.
                if (MouseHitType == HitType.Top)
                {
                    CurrentGrid.VerticalAlignment = VerticalAlignment.Bottom;

                    ReferentRow = Row + RowSpan;
                    firstResize = true;
                }
                else if (MouseHitType == HitType.Bottom)
                {
                    CurrentGrid.VerticalAlignment = VerticalAlignment.Top;

                    firstResize = true;
                }
                // Capturing the mouse keeps move and button-up events coming to this element after
                // the pointer leaves it, which the drag needs in order to finish.
                FrameworkElement.CaptureMouse();

                isInDrag = true;

                // Marking the press handled keeps parent elements from acting on it too.
                e.Handled = true;
            }
            catch (Exception f)
            {
                ExceptionHelper.ShowErrorView(f);
            }

        }
        public void root_MouseMove(object sender, MouseEventArgs e)
        {
            try
            {
                CurrentGrid = sender as Grid;
                gridPoint = e.GetPosition(CurrentGrid);
                currentPoint = e.GetPosition(AgendaVM.WorkingGrid);
                if (isInDrag == true)
                {


                    // Resizing happens only under the resize cursor, which SetMouseCursor sets for
                    // top and bottom hits; a press on the body sets isInDrag but changes nothing
                    // here.
                    if (CurrentCursor == Cursors.SizeNS)
                    {

                        nextPoint = e.GetPosition(AgendaVM.WorkingGrid);

                        var deltaY = nextPoint.Y - startPoint.Y;

                        //To resize the grid from the bottom
                        if (MouseHitType == HitType.Bottom)
                        {
                            if (deltaY > 0)
                            {

                                // Downward growth stops once the block's bottom edge (its top in
                                // WorkingGrid coordinates plus its Height) reaches the
                                // WorkingGrid's height.
                                if (((currentPoint.Y + CurrentGrid.Height) - gridPoint.Y) < AgendaVM.WorkingGrid.Height)
                                {
                                    var eventHeight = HeightOfAppointment + deltaY;
                                    // When the new height passes the current span, the span grows
                                    // by the rounded rows moved plus one (Convert.ToInt32 rounds
                                    // halves to even). Example with 20-pixel rows: span 4 (80 px),
                                    // height 78 and deltaY 5 give 83 > 80, so the span becomes 4 +
                                    // round(0.25) + 1 = 5 and the height 83.
                                    if (eventHeight > (AgendaVM.HeightOfRow * RowSpan))
                                    {
                                        RowSpan = RowSpan + System.Convert.ToInt32((deltaY / AgendaVM.HeightOfRow)) + 1;

                                        Grid.SetRowSpan(GetView() as UIElement, RowSpan);
                                        HeightOfAppointment = HeightOfAppointment + deltaY;
                                    }
                                    else
                                    {
                                        HeightOfAppointment = HeightOfAppointment + deltaY;
                                    }
                                }

                            }
                            else
                            {
                                // Moving the bottom edge up: a height that would turn negative
                                // collapses to one row.
                                var eventHeight = HeightOfAppointment + deltaY;
                                if (eventHeight < 0)
                                {
                                    RowSpan = 1;
                                    Grid.SetRowSpan(GetView() as UIElement, RowSpan);
                                    HeightOfAppointment = AgendaVM.HeightOfRow;
                                }
                                else
                                {
                                    // While the height stays above the last row but one, only the
                                    // pixel height changes; below that the span shrinks by the
                                    // rounded rows moved plus one. Example: 20-pixel rows, span 5,
                                    // height 85, deltaY -6 give 79, not above 80, so the span
                                    // becomes 5 - 0 - 1 = 4 and the height 79.
                                    if (eventHeight > (AgendaVM.HeightOfRow * (RowSpan - 1)))
                                    {
                                        HeightOfAppointment = HeightOfAppointment + deltaY;
                                    }
                                    else
                                    {
                                        RowSpan = RowSpan - System.Convert.ToInt32(Math.Abs(deltaY) / AgendaVM.HeightOfRow) - 1;
                                        // A span below one row is clamped to a single row.
                                        if (RowSpan < 1)
                                        {
                                            RowSpan = 1;
                                            Grid.SetRowSpan(GetView() as UIElement, RowSpan);
                                            HeightOfAppointment = AgendaVM.HeightOfRow;
                                        }
                                        else
                                        {
                                            Grid.SetRowSpan(GetView() as UIElement, RowSpan);
                                            HeightOfAppointment = HeightOfAppointment + deltaY;
                                        }
                                    }
                                }
                            }

                        }
                        //To shrink the grid from the top
                        else if (deltaY > 0)
                        {
                            // Top-edge shrink: diffSum collects the movement, and once it exceeds
                            // a row, Row moves down by the rounded whole rows and the remainder is
                            // kept; e.g. with 20-pixel rows, a diffSum of 27 gives Row + 1 and
                            // leaves 7.
                            diffSum += deltaY;
                            if (Math.Abs(diffSum) > AgendaVM.HeightOfRow)
                            {
                                int incrementRow = System.Convert.ToInt32(diffSum / AgendaVM.HeightOfRow);
                                if (incrementRow == 0)
                                {
                                    Row = Row + 1;
                                }
                                else
                                {
                                    Row = Row + incrementRow;
                                }
                                diffSum = diffSum % AgendaVM.HeightOfRow;

                            }

                            // The block never shrinks below one row; returning here also skips
                            // updating startPoint, so the next event measures deltaY from the last
                            // accepted position.
                            if (HeightOfAppointment - deltaY < AgendaVM.HeightOfRow)
                            {
                                return;
                            }
                            // The render offset and the height change by the same amount in
                            // opposite directions.
                            ActualRenderTransform.Y += deltaY;
                            HeightOfAppointment -= deltaY;
                        }
                        //To resize the entire grid from the top
                        else if (deltaY < 0)
                        {
                            // Top-edge growth: the span grows on every upward event, by one row
                            // when diffSum rounds to zero rows and otherwise by the rounded row
                            // count. Example with 20-pixel rows: a diffSum of -5 gives span + 1,
                            // and -45 gives span + 2 with -5 kept. Row itself is set only on
                            // release, from ReferentRow.
                            diffSum += deltaY;
                            var check = System.Convert.ToInt32(diffSum / AgendaVM.HeightOfRow);

                            if (System.Convert.ToInt32(diffSum / AgendaVM.HeightOfRow) == 0)
                            {
                                RowSpan += 1;
                            }

                            else
                            {
                                RowSpan += System.Math.Abs(check);
                            }
                            Grid.SetRowSpan(GetView() as UIElement, RowSpan);
                            diffSum = diffSum % AgendaVM.HeightOfRow;
                            firstResize = false;
                            HeightOfAppointment -= deltaY;
                            ActualRenderTransform.Y += deltaY;
                        }

                        // Only events that get past the checks above advance the reference point.
                        startPoint = nextPoint;
                    }

                }

                else
                {
                    // Outside a drag, every move reclassifies the pointer against the block's
                    // bounds and updates the cursor, and this is what prepares the next mouse
                    // down.
                    MouseHitType = SetHitType(CurrentGrid, Mouse.GetPosition(AgendaVM.WorkingGrid));
                    SetMouseCursor();
                }
            }
            catch (Exception f)
            {
                ExceptionHelper.ShowErrorView(f);
            }
        }

        public async Task root_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Only a drag started in root_MouseLeftButtonDown is finished here; a release
                // without one does nothing.
                if (isInDrag)
                {

                    (sender as FrameworkElement).ReleaseMouseCapture();
                    isInDrag = false;
                    // How far the height extends past a whole number of rows.
                    var modulus = HeightOfAppointment % AgendaVM.HeightOfRow;
                    if (CurrentCursor == Cursors.SizeNS && MouseHitType == HitType.Bottom)
                    {
                        // Bottom edge: the height snaps to the nearest row multiple, rounding up
                        // when past half a row and down otherwise, but never below one row. With
                        // 20-pixel rows, a height of 93 snaps to 100 (span 5) and 87 snaps to 80
                        // (span 4).
                        if (modulus > AgendaVM.HeightOfRow / 2)
                        {
                            HeightOfAppointment += AgendaVM.HeightOfRow - modulus;
                        }
                        else if (modulus > 0)
                        {
                            HeightOfAppointment -= modulus;
                            RowSpan--;
                            if (HeightOfAppointment == 0)
                            {
                                HeightOfAppointment = AgendaVM.HeightOfRow;
                                RowSpan++;
                            }
                        }
                        // The span is set from the snapped height, which replaces the decrement
                        // and increment made above.
                        RowSpan = System.Convert.ToInt32(HeightOfAppointment / AgendaVM.HeightOfRow);
                        Grid.SetRowSpan(GetView() as UIElement, RowSpan);
                    }
                    else if (CurrentCursor == Cursors.SizeNS && MouseHitType == HitType.Top)
                    {
                        // Top edge: the same snapping, with the render offset taking the
                        // correction. Rounding up shifts the block up by the missing amount, and
                        // rounding down shifts it down by the excess.
                        var newModulus = HeightOfAppointment % AgendaVM.HeightOfRow;
                        double Yplus = 0;
                        double hplus = 0;
                        if (newModulus > AgendaVM.HeightOfRow / 2)
                        {
                            Yplus = AgendaVM.HeightOfRow - newModulus;
                            ActualRenderTransform.Y -= Yplus;
                        }
                        else if (newModulus > 0)
                        {
                            hplus = newModulus;
                            ActualRenderTransform.Y += hplus;
                        }

                        HeightOfAppointment += Yplus - hplus;
                        RowSpan = System.Convert.ToInt32(HeightOfAppointment / AgendaVM.HeightOfRow);

                        // The bottom row stays where the drag started and the top row is derived
                        // from it, then both are kept inside the day's 96 quarter-hour rows; e.g.
                        // ReferentRow 50 with span 14 gives Row 36.
                        Row = ReferentRow - RowSpan;
                        if (Row < 0)
                        {
                            Row = 0;
                        }
                        if (Row + RowSpan > 96)
                        {
                            RowSpan = 96 - Row;
                        }

                        Grid.SetRow(GetView() as UIElement, Row);
                        Grid.SetRowSpan(GetView() as UIElement, RowSpan);

                    }

                    // The transform is dropped because Row and RowSpan now hold the position; the
                    // times are then rebuilt from them and saved through AgendaVM after every
                    // finished drag, including drags that did not resize.
                    ActualRenderTransform = null;
                    PractitionerWorkingTime.TimeFrom = ConvertToWorkingTimeStart();
                    PractitionerWorkingTime.TimeTo = ConvertToWorkingTimeEnd();
                    await AgendaVM.UpdateWorkingTime(PractitionerWorkingTime);
                }

            }
            catch (Exception f)
            {
                ExceptionHelper.ShowErrorView(f);
            }
        }

        private void SetMouseCursor()
        {
            // Body has no case, so it also gets the Arrow cursor; only the two edges get the
            // vertical resize cursor.
            var cursor = Cursors.Arrow;
            switch (MouseHitType)
            {
                case HitType.None:
                    cursor = Cursors.Arrow;
                    break;
                case HitType.Bottom:
                    cursor = Cursors.SizeNS;
                    break;
                case HitType.Top:
                    cursor = Cursors.SizeNS;
                    break;
            }

            // Assigning only on change avoids redundant property change notifications.
            if (CurrentCursor != cursor)
            {
                CurrentCursor = cursor;
            }
        }
        /// <summary>
        /// Rebuilds the block's rectangle in WorkingGrid coordinates from the last move's positions
        /// and CurrentGrid's actual size, then tests the point against a 15-pixel band at each
        /// edge. The bottom band is checked first, so on a block shorter than 30 pixels the overlap
        /// counts as Bottom; points outside the block or exactly on an edge give None. Example: top
        /// 100, height 80; a point at 170 is 10 above the bottom and gives Bottom, 110 gives Top,
        /// 140 gives None.
        /// </summary>
        private HitType SetHitType(Grid rect, Point point)
        {
            var HitX = currentPoint.X - gridPoint.X;
            var HitY = currentPoint.Y - gridPoint.Y;
            var HitX2 = HitX + CurrentGrid.ActualWidth;
            var HitY2 = HitY + CurrentGrid.ActualHeight;

            if (point.X < HitX)
            {
                return HitType.None;
            }
            else if (point.X > HitX2)
            {
                return HitType.None;
            }

            if (point.Y < HitY)
            {
                return HitType.None;
            }
            else if (point.Y > HitY2)
            {
                return HitType.None;
            }

            if (HitY2 - point.Y < 15 && (HitY2 - point.Y) > 0)
            {
                return HitType.Bottom;
            }

            if (Math.Abs(HitY - point.Y) < 15 && Math.Abs(HitY - point.Y) > 0)
            {
                return HitType.Top;
            }

            return HitType.None;
        }

        #endregion

        #region functions (other)

        /// <summary>
        /// Example: 09:00 to 12:30 is 210 minutes, which is 14 rows; the division is rounded, so
        /// times off the quarter hour land on the nearest row count.
        /// </summary>
        public int CalculateAppointmentLength(DateTime from, DateTime to)//This function calculate the number of rows that an appointment occupies (from same date and time)
        {
            return System.Convert.ToInt32((to - from).TotalMinutes / 15);
        }
        /// <summary>
        /// Only the time of day counts: 09:00 is 540 minutes, which is row 36.
        /// </summary>
        public int CalculateAppointmentStart(DateTime from)//This function calculate the starting row of an appointment (from time) if we had 1 colummn per day and 15 min lines format
        {
            return System.Convert.ToInt32(from.TimeOfDay.TotalMinutes / 15);
        }

        /// <summary>
        /// Rebuilds the start time from Row on TimeTo's date: row 36 gives 09:00. A row of 96 or
        /// more produces an hour the DateTime constructor rejects; the catch reports it and TimeTo
        /// is returned unchanged.
        /// </summary>
        public DateTime ConvertToWorkingTimeStart()
        {
            DateTime to = PractitionerWorkingTime.TimeTo;
            try
            {
                int totalMinutes = 15 * Row;
                int hours = System.Convert.ToInt32(totalMinutes / 60);
                int minutes = totalMinutes % 60;

                to = new DateTime(PractitionerWorkingTime.TimeTo.Year, PractitionerWorkingTime.TimeTo.Month, PractitionerWorkingTime.TimeTo.Day, hours, minutes, 0);
            }
            catch (Exception f)
            {
                ExceptionHelper.ShowErrorView(f);
            }
            return to;

        }

        /// <summary>
        /// Example: Row 36 and RowSpan 14 give 750 minutes, which is 12:30 on TimeTo's date; if the
        /// calculation throws, TimeTo is returned unchanged.
        /// </summary>
        public DateTime ConvertToWorkingTimeEnd()
        {
            DateTime to = PractitionerWorkingTime.TimeTo;
            try
            {
                // If Row + RowSpan reaches 96, the hour is 24, which gives midnight of the
                // following day.
                int totalMinutes = 15 * ((Row) + RowSpan);

                int hours = System.Convert.ToInt32(totalMinutes / 60);
                int minutes = totalMinutes % 60;

                to = new DateTime(PractitionerWorkingTime.TimeTo.Year, PractitionerWorkingTime.TimeTo.Month, PractitionerWorkingTime.TimeTo.Day, 0, 0, 0).AddHours(hours).AddMinutes(minutes);
            }
            catch (Exception f)
            {
                ExceptionHelper.ShowErrorView(f);
            }
            return to;
        }

        #endregion

        /// <summary>
        /// Removes the block from the agenda's grid, drops its record from the agenda's list and
        /// asks the working-time endpoint to delete it by id. A source that is not a
        /// WorkingTimeViewModel becomes null, throws inside the try and is reported.
        /// </summary>
        public void DeleteItem(object source)
        {
            try
            {
                WorkingTimeViewModel wt = source as WorkingTimeViewModel;

                AgendaVM.TimeWorkingGrid.Children.Remove(wt.GetView() as UIElement);
                AgendaVM.WorkingTimes.Remove(wt.PractitionerWorkingTime);
                AgendaVM._endpointFactory.PractitionerWorkingTimeEndpoint.DeletePractitionerWorkingTimeById(wt.PractitionerWorkingTime.IdPractitionerWorkingTime);

            }
            catch (Exception f)
            {
                ExceptionHelper.ShowErrorView(f);
            }

        }



        /// <summary>
        /// Stores a new day-column width in WtWidth so that bindings to it update.
        /// </summary>
        private void WidthDayChanged(object sender, double width)
        {
            WtWidth = width;
        }

    }
}

/*
 * Draws one practitioner working-time block on the agenda grid, lets the user drag its top or
 * bottom edge to resize it, and saves the new times. The constructor turns the block's date and
 * its TimeFrom/TimeTo into a grid column, a start row and a row span of 15-minute slots. It also
 * picks a room or clinic sub-column and an owner label, then binds itself to its own view placed
 * in that cell. The mouse handlers share drag state in fields: MouseMove sets the hit type and
 * cursor while idle, and MouseLeftButtonDown starts a drag only when the cursor is already the
 * vertical-resize one. MouseMove then changes height, rows and a translate offset, and
 * MouseLeftButtonUp snaps to whole rows, turns rows back into times and calls
 * AgendaVM.UpdateWorkingTime. Double-click editing and DeleteItem open dialogs and reload agenda
 * data when they report success.
 */
using Caliburn.Micro;
using SELRELIA.CommonViews.Common;
using SELRELIA.CommonViews.ViewModels;
using SELRELIA.CommonViews.Views;
using SELRELIA.Library.Api;
using SELRELIA.Library.Classes;
using PelleZo.ApiResponse;
using Microsoft.IdentityModel.Tokens;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace AgendaWpf.ViewModels
{
    using Common = SELRELIA.CommonViews.Common;
    /// <summary>
    /// Caliburn Screen whose property setters raise NotifyOfPropertyChange, so anything bound to
    /// them in the view is refreshed whenever a handler changes a value.
    /// </summary>
    public class WorkingTimeCalendarViewModel : Screen
    {
        #region Variables
        private int _column;
        private int _row;
        /// <summary>
        /// The default of 5 is replaced in the constructor by the span computed from the working
        /// time.
        /// </summary>
        private int _rowSpan=5;
        private int _room;
        private string _workingTimeOwner = "";
        /// <summary>
        /// Set on mouse down to the press position in WorkingGrid coordinates; only startPoint is
        /// read afterwards.
        /// </summary>
        private Point anchorPoint;
        /// <summary>
        /// Mouse position in WorkingGrid coordinates, refreshed on every move; SetHitType subtracts
        /// gridPoint from it to get the block's top-left corner.
        /// </summary>
        private Point currentPoint;
        /// <summary>
        /// Position of the previous drag event; it is moved forward after each handled move, so
        /// every diff is an increment rather than a total from the press.
        /// </summary>
        private Point startPoint;
        /// <summary>
        /// Mouse position relative to the block's own grid, refreshed on every move.
        /// </summary>
        private Point gridPoint;
        private Point nextPoint;
        private double _heightOfAppointment;
        private double _wtWidth;
        /// <summary>
        /// Holds the height the block had when a resize began.
        /// </summary>
        private double _oldHeightValue;
        private Grid _currentGrid;
        /// <summary>
        /// Created on mouse down and cleared on release; during a top-edge drag its Y is shifted by
        /// the same amounts the height changes by, in the opposite sense.
        /// </summary>
        private TranslateTransform _actualRenderTransform;
        /// <summary>
        /// Which part of the block the mouse is over; only Top and Bottom lead to a resize cursor.
        /// </summary>
        private enum HitType
        {
            Bottom, Body, None, Top
        };
        private HitType MouseHitType = HitType.None;
        private AgendaViewModel _agendaVM;
        private bool isInDrag;
        private System.Windows.Input.Cursor _currentCursor;
        /// <summary>
        /// Top-edge movement not yet turned into whole rows; after each conversion it is reduced to
        /// the remainder modulo the row height.
        /// </summary>
        double diffSum = 0;
        private bool firstResize = false;
        /// <summary>
        /// Row just below the block, captured when a top-edge drag starts; on release the start row
        /// is recomputed from it so the end of the block stays fixed.
        /// </summary>
        private int _referentRow;
        /// <summary>
        /// View instance owned by this view model; the constructor binds it and sets its grid
        /// position and span.
        /// </summary>
        public Views.WorkingTimeCalendarView wtView= new Views.WorkingTimeCalendarView();
        private PractitionerWorkingTime _practitionerWorkingTime;
        private SolidColorBrush _bgColor;
        private readonly EndpointFactory _endpointFactory;

        #endregion

        public WorkingTimeCalendarViewModel(EndpointFactory endpointFactory,AgendaViewModel agendaVM, PractitionerWorkingTime pwt, AgendaViewModel.Mode mode,bool IsAppointmentViewActive)
        {
            try
            {
               
                _endpointFactory = endpointFactory;

                AgendaVM = agendaVM;

                PractitionerWorkingTime = pwt;

                if (IsAppointmentViewActive)
                {
                        // Appointment view columns start on Monday: DayOfWeek gives Sunday as 0,
                        // which becomes 6, and every other day drops by one, so Monday (1) becomes
                        // 0.
                        Column = Convert.ToInt32(PractitionerWorkingTime.Date.DayOfWeek);
                        if (Column == 0)
                            Column = 6;
                        else
                            Column -= 1;
                }
                else
                {
                    // Month view uses one column per day of the month, so the 15th goes to column
                    // 14.
                    Column = PractitionerWorkingTime.Date.Day;
                    Column -= 1;
                }

                // Each row is a 15-minute slot counted from midnight, so 08:30 (510 minutes)
                // starts at row 34.
                Row = CalculateAppointmentStart(PractitionerWorkingTime.TimeFrom);
                
                // For 08:30 to 12:00 the span is 210 / 15 = 14 rows.
                RowSpan = CalculateAppointmentLength(PractitionerWorkingTime.TimeFrom, PractitionerWorkingTime.TimeTo);
                
                // In clinic view the sub-column is the room's index in AgendaVM.Rooms and the
                // label is the practitioner's ShortName.
                if (mode==AgendaViewModel.Mode.ClinicView & IsAppointmentViewActive)
                {
                        Room = AgendaVM.Rooms.IndexOf(AgendaVM.Rooms.Where(p => p.IdRoom == PractitionerWorkingTime.IdRoom).FirstOrDefault());
                        WorkingTimeOwner = AgendaVM.AllPractitioners[AgendaVM.AllPractitioners.IndexOf(AgendaVM.AllPractitioners.Where(p => p.IdEmployee == PractitionerWorkingTime.IdEmployee).FirstOrDefault())].ShortName;
                }
                else if (IsAppointmentViewActive)
                {
                        // In the other appointment mode the sub-column is the clinic's index in
                        // SharedData.UserClinics and the label is the room name; outside the
                        // appointment view Room stays 0 and only the label is set.
                        Room = SharedData.UserClinics.IndexOf(SharedData.UserClinics.Where(p => p.IdClinic == PractitionerWorkingTime.IdClinic).FirstOrDefault());
                        WorkingTimeOwner = AgendaVM.Rooms[AgendaVM.Rooms.IndexOf(AgendaVM.Rooms.Where(p => p.IdRoom == PractitionerWorkingTime.IdRoom).FirstOrDefault())].Name;
                }
                else
                    WorkingTimeOwner = AgendaVM.Rooms[AgendaVM.Rooms.IndexOf(AgendaVM.Rooms.Where(p => p.IdRoom == PractitionerWorkingTime.IdRoom).FirstOrDefault())].Name;

                //Color
                var colour = BitConverter.GetBytes(Convert.ToInt32(PractitionerWorkingTime.Colour));
                // The colour is taken as a 32-bit integer and split with BitConverter, whose byte
                // order follows the machine; on a little-endian machine byte 3 is the most
                // significant, so the value is read as alpha, red, green, blue from high byte to
                // low.
                BgColor = new SolidColorBrush(Color.FromArgb(colour[3], colour[2], colour[1], colour[0]));


                // Pixel height is the span times the row height, e.g. 14 rows of 20 pixels gives
                // 280.
                HeightOfAppointment = RowSpan * AgendaVM.HeightOfRow;

                #region WorkintTimeCalendarView

                // Binding connects the view's controls and handlers to this view model's members.
                ViewModelBinder.Bind(this, wtView, null);

                // Top alignment lets the block extend downward from its start row.
                wtView.VerticalAlignment = VerticalAlignment.Top;

                // The appointment grid has NumberOfRooms sub-columns per day, so with 3 rooms,
                // Wednesday (column 2) and room index 1 the block goes to column 3 * 2 + 1 = 7.
                if (IsAppointmentViewActive)
                    Grid.SetColumn(wtView, (agendaVM.NumberOfRooms * Column) + Room);
                else
                    Grid.SetColumn(wtView, Column);

                

                Grid.SetRow(wtView, Row);
                Grid.SetRowSpan(wtView, RowSpan);

            

            #endregion

        }
            catch (Exception ex)
            {
                // Any failure during setup is shown in the shared error view, and the object keeps
                // whatever values were set before the failure.
                Common.ExceptionHelper.ShowErrorView(ex);
            }
        }
    

    #region Properties
    /// <summary>
    /// Updated by WidthDayChanged with the reported day width.
    /// </summary>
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

        public string WorkingTimeOwner
        {
            get
            {
                return _workingTimeOwner;
            }
            set
            {
                // The owner label is stored in upper case.
                _workingTimeOwner = value.ToUpper();
                NotifyOfPropertyChange(() => WorkingTimeOwner);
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

        public int Column
        {
            get
            {
                return _column;
            }
            set
            {
                _column = value;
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
        public System.Windows.Input.Cursor CurrentCursor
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
        public int ReferentRow
        {
            get
            {
                return _referentRow;
            }
            set
            {
                _referentRow = value;
                NotifyOfPropertyChange(() => ReferentRow);
            }
        }
        public PractitionerWorkingTime PractitionerWorkingTime
        {
            get
            {
                return _practitionerWorkingTime;
            }
            set
            {
                _practitionerWorkingTime = value;
                this.NotifyOfPropertyChange(() => PractitionerWorkingTime);
            }
        }
        #endregion
        #region Methods

        #region Resizing Methods
        /// <summary>
        /// Starts a resize only when an earlier MouseMove has already set the SizeNS cursor, which
        /// SetMouseCursor does only over the top or bottom edge.
        /// </summary>
        public void root_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (CurrentCursor == System.Windows.Input.Cursors.SizeNS)
                {
                    OldHeightValue = HeightOfAppointment;
                    CurrentGrid = sender as Grid;
                    ActualRenderTransform = new TranslateTransform();
                    var control = sender as FrameworkElement;
                    // Positions are taken relative to WorkingGrid so they stay comparable while
                    // the block itself changes size.
                    anchorPoint = e.GetPosition(AgendaVM.WorkingGrid);
                    startPoint = anchorPoint;
                    if (MouseHitType == HitType.Top)
                    {
                        // Bottom alignment while dragging the top edge keeps the block's lower
                        // edge in place as the height changes.
                        CurrentGrid.VerticalAlignment = VerticalAlignment.Bottom;
                        ReferentRow = Row + RowSpan;
                        firstResize = true;
                    }
                    else if (MouseHitType == HitType.Bottom)
                    {
                        CurrentGrid.VerticalAlignment = VerticalAlignment.Top;
                        firstResize = true;
                    }
                    // Capturing the mouse makes the later move and release events reach this
                    // element even when the pointer leaves the block.
                    control.CaptureMouse();
                    isInDrag = true;
                    e.Handled = true;
                }
            }
            catch (Exception ex)
            {
                Common.ExceptionHelper.ShowErrorView(ex);
            }
        }
        public void root_MouseMove(object sender, MouseEventArgs e)
        {
            try
            {
                // These positions are refreshed on every move, dragging or not, because SetHitType
                // relies on them.
                CurrentGrid = sender as Grid;
                gridPoint = e.GetPosition(CurrentGrid);
                currentPoint = e.GetPosition(AgendaVM.WorkingGrid);
                if (isInDrag)
                {
                    if (CurrentCursor == System.Windows.Input.Cursors.SizeNS)
                    {
                        nextPoint = e.GetPosition(AgendaVM.WorkingGrid);
                        // Vertical movement since the previous event; for example moving from 48
                        // to 53 gives 5.
                        double diff = nextPoint.Y - startPoint.Y;
                        double newHeight = 0;
                        if (MouseHitType == HitType.Bottom)
                        {
                            if (diff > 0)
                            {
                                // Growth is allowed only while the block's bottom (its top in
                                // WorkingGrid plus its Height) is still above the WorkingGrid's
                                // height.
                                if (currentPoint.Y + CurrentGrid.Height - gridPoint.Y < AgendaVM.WorkingGrid.Height)
                                {
                                    newHeight = HeightOfAppointment + diff;
                                    // Once the height passes the current span, rows are added:
                                    // diff divided by the row height, rounded to nearest, plus
                                    // one, so a 5-pixel move with 20-pixel rows adds 0 + 1 = 1
                                    // row.
                                    if (newHeight > (AgendaVM.HeightOfRow * RowSpan))
                                    {
                                        RowSpan += Convert.ToInt32(diff / AgendaVM.HeightOfRow) + 1;
                                        Grid.SetRowSpan(GetView() as UIElement, RowSpan);
                                        HeightOfAppointment += diff;
                                    }
                                    else
                                        HeightOfAppointment += diff;
                                }
                            }
                            else//diff<0
                            {
                                newHeight = HeightOfAppointment + diff;
                                // Shrinking past zero height clamps the block to a single row.
                                if (newHeight < 0)
                                {
                                    RowSpan = 1;
                                    Grid.SetRowSpan(GetView() as UIElement, RowSpan);
                                    HeightOfAppointment = AgendaVM.HeightOfRow;
                                }
                                else if (newHeight <= (AgendaVM.HeightOfRow * (RowSpan - 1)))
                                {
                                    RowSpan -= Convert.ToInt32(System.Math.Abs(diff) / AgendaVM.HeightOfRow) + 1;
                                    if (RowSpan < 1)
                                    {
                                        RowSpan = 1;
                                        Grid.SetRowSpan(GetView() as UIElement, RowSpan);
                                        HeightOfAppointment = AgendaVM.HeightOfRow;
                                    }
                                    else
                                    {
                                        Grid.SetRowSpan(GetView() as UIElement, RowSpan);
                                        HeightOfAppointment += diff;
                                    }
                                }
                                else
                                {
                                    HeightOfAppointment += diff;
                                }
                            }
                        }
                        else
                        {
                           
                                // This branch handles the top edge; moving down pushes the start
                                // row down by each whole row collected in diffSum, shifts the
                                // block down and reduces its height.
                                if (diff > 0)
                                {
                                    diffSum += diff;
                                    if (System.Math.Abs(diffSum) > AgendaVM.HeightOfRow)
                                    {
                                            // With 20-pixel rows, a diffSum of 25 moves Row down
                                            // by 1 and leaves 5.
                                            var widthHours = Convert.ToInt32(diffSum / AgendaVM.HeightOfRow);
                                            int newRow = Convert.ToInt32(diffSum / AgendaVM.HeightOfRow);
                                            if (newRow == 0)
                                                Row += 1;
                                            else
                                                Row += newRow;
                                            diffSum %= AgendaVM.HeightOfRow;                                       
                                    }
                                        // Returning here keeps the block at least one row high and
                                        // skips the startPoint update, so the next diff is
                                        // measured from the last applied position.
                                        if (HeightOfAppointment - diff < AgendaVM.HeightOfRow)
                                            return;
                                        ActualRenderTransform.Y += diff;
                                        HeightOfAppointment -= diff;
                                }
                                else if (diff < 0)
                                {
                                        // Moving the top edge up adds at least one row to the span
                                        // on each event, raises the block by the same amount and
                                        // increases its height.
                                        diffSum += diff;
                                        int widthHours = Convert.ToInt32(diffSum / AgendaVM.HeightOfRow);
                                        
                                    //This is necessary if do resize for decreasing the Height and increasing the Top.....
                                    if (Convert.ToInt32(diffSum / AgendaVM.HeightOfRow) == 0)
                                            RowSpan += 1;
                                        else
                                            RowSpan += System.Math.Abs(widthHours);

                                        Grid.SetRowSpan(GetView() as UIElement, RowSpan);
                                        // The C# remainder keeps the sign of diffSum, so -25 % 20
                                        // leaves -5.
                                        diffSum %= AgendaVM.HeightOfRow;
                                        firstResize = false;
                                        HeightOfAppointment -= diff;
                                        ActualRenderTransform.Y += diff;
                                    
                                }
                                
                        }
                        // Advancing startPoint makes the next diff incremental.
                        startPoint = nextPoint;
                    }
                }
                else
                {
                    // While no drag is in progress the handler only updates the hit type and
                    // cursor from the current pointer position.
                    MouseHitType = SetHitType(CurrentGrid, System.Windows.Input.Mouse.GetPosition(AgendaVM.WorkingGrid));
                    SetMouseCursor();
                }
            }
            catch (Exception ex)
            {
                Common.ExceptionHelper.ShowErrorView(ex);
            }
        }
        /// <summary>
        /// Ends a drag: releases capture, snaps the height to whole rows, recomputes Row and
        /// RowSpan, converts them back to times and saves them.
        /// </summary>
        public async System.Threading.Tasks.Task root_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (isInDrag)
                {
                    var control = sender as FrameworkElement;
                    control.ReleaseMouseCapture();
                    isInDrag = false;
                    var diff = startPoint.Y - currentPoint.Y;

                    // Leftover pixels beyond the last whole row; the snap goes to the nearer row
                    // boundary.
                    double toAdd = HeightOfAppointment % AgendaVM.HeightOfRow;
                    if (CurrentCursor == System.Windows.Input.Cursors.SizeNS && MouseHitType==HitType.Bottom)
                    {
                        // With 20-pixel rows a height of 93 leaves 13, more than half a row, so 7
                        // is added to reach 100 (5 rows); a height of 87 leaves 7 and drops to 80
                        // (4 rows).
                        if (toAdd > AgendaVM.HeightOfRow / 2)
                        {
                            HeightOfAppointment += (AgendaVM.HeightOfRow - toAdd);
                        }
                        else if (toAdd > 0)
                        {
                            HeightOfAppointment -= toAdd;
                            RowSpan--;
                            if (HeightOfAppointment == 0)
                            {
                                HeightOfAppointment = AgendaVM.HeightOfRow;
                                RowSpan++;
                            }
                        }
                        // The span is recomputed from the snapped height, which overrides the
                        // decrement and increment above.
                        RowSpan = Convert.ToInt32(HeightOfAppointment / AgendaVM.HeightOfRow);
                        Grid.SetRowSpan(GetView() as UIElement, RowSpan);
                    }
                    else if (CurrentCursor == System.Windows.Input.Cursors.SizeNS && MouseHitType==HitType.Top)
                        {
                            // The same snap for the top edge, moving the translate offset the
                            // opposite way so the bottom edge stays put.
                            var toAdd2 = HeightOfAppointment % AgendaVM.HeightOfRow;

                            double adding = 0;
                            double subtract = 0;

                            if (toAdd2 > AgendaVM.HeightOfRow / 2)
                            {
                                adding = AgendaVM.HeightOfRow - toAdd2;
                                ActualRenderTransform.Y -= adding;
                            }
                            else if (toAdd2 > 0)
                            {
                                subtract = toAdd2;
                                ActualRenderTransform.Y += subtract;
                            }
                            HeightOfAppointment += adding - subtract;
                            RowSpan = Convert.ToInt32(HeightOfAppointment / AgendaVM.HeightOfRow);
                            //Calcolare Row
                            Row = ReferentRow - RowSpan;
                            if (Row < 0)
                                Row = 0;
                            // 96 rows of 15 minutes make 24 hours, so the block is clipped at the
                            // end of the day.
                            if ((Row + RowSpan) > 96)
                                RowSpan = 96 - Row;


                            Grid.SetRow(GetView() as UIElement, Row);
                            Grid.SetRowSpan(GetView() as UIElement, RowSpan);
                        }
                    // Row and RowSpan are final at this point, and the times are converted from
                    // them before the save.
                    ActualRenderTransform = null;
                    PractitionerWorkingTime.TimeFrom = ConvertToWorkingTimeStart();
                    PractitionerWorkingTime.TimeTo = ConvertToWorkingTimeEnd();

                    //Update practitioner working time on DB
                    await AgendaVM.UpdateWorkingTime(PractitionerWorkingTime);
                    e.Handled = true;
                   
                }
            }
            catch (Exception ex)
            {
                Common.ExceptionHelper.ShowErrorView(ex);
            }
        }
        private void SetMouseCursor()
        {
            // Body and None both map to the arrow cursor.
            var desiredCursor = System.Windows.Input.Cursors.Arrow;
            switch (MouseHitType)
            {
                case HitType.None:
                    desiredCursor = System.Windows.Input.Cursors.Arrow;
                    break;
                case HitType.Bottom:
                    desiredCursor = System.Windows.Input.Cursors.SizeNS;
                    break;
                case HitType.Top:
                    desiredCursor = System.Windows.Input.Cursors.SizeNS;
                    break;
            }
            // The cursor is assigned only when it changes, avoiding repeated change notifications
            // on every move.
            if (CurrentCursor != desiredCursor)
                CurrentCursor = desiredCursor;
        }
        /// <summary>
        /// Hit test against the block's bounds, which are rebuilt from currentPoint minus gridPoint
        /// plus CurrentGrid's actual size; the rect argument is not read.
        /// </summary>
        private HitType SetHitType(Grid rect, Point point)
        {
            double left = currentPoint.X - gridPoint.X;
            double top = currentPoint.Y - gridPoint.Y;
            double right = left + CurrentGrid.ActualWidth;
            double bottom = top + CurrentGrid.ActualHeight;
            if (point.X < left) return HitType.None;
            if (point.X > right) return HitType.None;
            if (point.Y < top) return HitType.None;
            if (point.Y > bottom) return HitType.None;
            // Within 15 pixels of an edge counts as that edge, and a distance of exactly 0 counts
            // as none; the bottom is checked first, so on a block shorter than 30 pixels the
            // overlap goes to Bottom.
            if (bottom - point.Y < 15 && (bottom - point.Y) > 0) return HitType.Bottom;
            if (System.Math.Abs(top - point.Y) < 15 && System.Math.Abs(top - point.Y) > 0) return HitType.Top;
            int widthHours = Convert.ToInt32(bottom - point.Y);
            return HitType.None;
        }
        /// <summary>     
        /// Calculate the rowSpan Based on Time From/To.
        /// Business Rule --> RowSpan Max=96..... 15 min for RowSpan 1
        /// </summary>
        /// <param name="from"></param>
        /// <param name="to"></param>
        /// <returns></returns>
        public int CalculateAppointmentLength(DateTime from, DateTime to)
        {
            // The length is rounded to the nearest 15-minute slot with banker's rounding, so 22.5
            // minutes gives 2 and 7.5 minutes gives 0; an end before the start gives a negative
            // span.
            double minute = (to - from).TotalMinutes;
            return Convert.ToInt32(minute /15);
        }


        /// <summary>
        /// Calculate the Row  Based on Time From
        /// </summary>
        /// <param name="from"></param>
        /// <returns></returns>
        public int CalculateAppointmentStart(DateTime from)
        {
            // Only the time of day matters; 08:30 gives 510 / 15 = 34.
            double minute = from.TimeOfDay.TotalMinutes;
            return Convert.ToInt32(minute / 15);
        }
        /// <summary>
        /// Turns Row back into a start time on TimeTo's date; for example row 34 gives 510 minutes,
        /// i.e. 08:30. If this fails, TimeTo is returned unchanged.
        /// </summary>
        public DateTime ConvertToWorkingTimeStart()
        {
            DateTime timeFrom = PractitionerWorkingTime.TimeTo;
            try
            {
                int minute = 15 * Row;
                int h = Convert.ToInt32(minute / 60);
                int m = minute % 60;
                 timeFrom = new DateTime(PractitionerWorkingTime.TimeTo.Year, PractitionerWorkingTime.TimeTo.Month, PractitionerWorkingTime.TimeTo.Day, h, m, 0);
            }
            catch (Exception ex)
            {
                Common.ExceptionHelper.ShowErrorView(ex);
            }
            return timeFrom;
        }
        /// <summary>
        /// Turns the row after the block into an end time, e.g. Row 34 plus RowSpan 14 gives 48 *
        /// 15 = 720 minutes, i.e. 12:00.
        /// </summary>
        public DateTime ConvertToWorkingTimeEnd()
        {
            DateTime timeTo = PractitionerWorkingTime.TimeTo;
            try
            {
                // When Row + RowSpan is 96 the hour comes out as 24, which gives midnight of the
                // following day.
                int minute = 15 * (Row + RowSpan);
                int h = Convert.ToInt32(minute / 60);
                int m = minute % 60;
                // Adding hours and minutes to midnight, rather than passing them to the
                // constructor, lets an hour of 24 carry into the next day.
                timeTo = new DateTime(PractitionerWorkingTime.TimeTo.Year, PractitionerWorkingTime.TimeTo.Month, PractitionerWorkingTime.TimeTo.Day, 0, 0, 0).AddHours(h).AddMinutes(m);
            }
            catch (Exception ex)
            {
                Common.ExceptionHelper.ShowErrorView(ex);
            }
            return timeTo;
        }

        #endregion

        #region Appointment Methods
        /// <summary>
        /// With no header id the working time is a single day, deleted by id after a confirmation;
        /// otherwise a dialog handles the choice of one day or the whole series. The month is
        /// reloaded after a deletion.
        /// </summary>
        public async System.Threading.Tasks.Task DeleteItem(object source)
        {
            try
            {
                if (CollectionUtilities.IsNullOrEmpty(PractitionerWorkingTime.IdWorkingTimeHeader))
                {
                    //Show Dialog Delete working Time only for 1 day
                    if (WorkingTimeHelper.WorkingTimeDeleteUserConfirmation())
                    {
                        await AgendaVM._endpointFactory.PractitionerWorkingTimeEndpoint.DeletePractitionerWorkingTimeById(PractitionerWorkingTime.IdPractitionerWorkingTime);
                        await AgendaVM.LoadCalendarDaysForCurrentMonth();
                        return;
                    }
                }
                else
                {
                    //Show DialoG Delete Working Time with selection About user choose for the entire serie or not
                    var wt = new DeleteWorkingTimeView();
                    var vm = new DeleteWorkingTimeViewModel(AgendaVM._endpointFactory,AgendaVM.IdSelectedClinic, AgendaVM.IdSelectedPractitioner, PractitionerWorkingTime);
                    ViewModelBinder.Bind(vm, wt, null);
                    // A dialog result of null counts as not deleted.
                    bool isDelete = wt.ShowDialog().GetValueOrDefault();
                    if (isDelete)
                    {
                        await AgendaVM.LoadCalendarDaysForCurrentMonth();
                    }
                }
            }
            catch (Exception ex)
            {
                Common.ExceptionHelper.ShowErrorView(ex);
            }
        }
        /// <summary>
        /// Stores the day width passed by the caller in WtWidth.
        /// </summary>
        private void WidthDayChanged(object sender, double width)
        {
            WtWidth = width;
        }

        #endregion

        /// <summary>
        /// Reacts only to double-clicks, opening the working-time editor for this block's date,
        /// rooms, clinic and employee.
        /// </summary>
        public async System.Threading.Tasks.Task EditCalendarWorkingTime(object sender, MouseButtonEventArgs e)
        {
            if (e.ClickCount>1)
            {
                ApplyWorkingTimeView applyWorkingTimeView = new ApplyWorkingTimeView();
                ApplyWorkingTimeViewModel applyWorkingTimeViewModel = new ApplyWorkingTimeViewModel(AgendaVM._endpointFactory, PractitionerWorkingTime.Date, AgendaVM.Rooms, PractitionerWorkingTime.IdRoom, PractitionerWorkingTime.IdClinic, PractitionerWorkingTime.IdEmployee, PractitionerWorkingTime);
                ViewModelBinder.Bind(applyWorkingTimeViewModel, applyWorkingTimeView, null);
                // Working times are reloaded only when the dialog returns true.
                bool calendarWasUpdated = applyWorkingTimeView.ShowDialog().GetValueOrDefault();
                if (calendarWasUpdated)
                {
                    await AgendaVM.LoadCalendarWorkingTimes();
                }
            }
        }
    }

    #endregion
}

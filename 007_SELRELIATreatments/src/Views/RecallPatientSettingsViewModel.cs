/*
 * Shows and saves one person's recall settings for one clinic, kept twice in parallel: a dentist
 * side (DEN) and a non-dentist side (DH), each with its own bindable properties that raise change
 * notifications for the view. WindowLoaded fetches the clinic's recall types, recall codes and
 * periods, fills both sides with new defaults, then overwrites them with any recalls already
 * stored for the person in this clinic. The view changes selections, dates and the stopped flag
 * through the action methods, and a period change or reset recomputes the next recall date from
 * that side's start date. Save copies the selected ids into the two Recall objects and updates or
 * inserts each one before closing with a true result. WindowLoaded must finish before Save or the
 * other actions run, because they dereference the selections it sets.
 */
using Caliburn.Micro;
using SELRELIA.CommonViews;
using SELRELIA.CommonViews.Common;
using SELRELIA.Library.Api;
using SELRELIA.Library.Classes;
using PelleZo.ApiResponse;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;

namespace SELRELIA.Treatments.Views
{
    /// <summary>
    /// A Caliburn.Micro Screen, so TryCloseAsync closes the hosting dialog with the given result.
    /// </summary>
    public class RecallPatientSettingsViewModel : Screen
    {
        /// <summary>
        /// Supplies RecallEndpoint for every load and save, and is also passed to SettingsManagment
        /// when settings are not yet loaded.
        /// </summary>
        private EndpointFactory _endpointFactory;

        private Person? _person;

        public Person? Person
        {
            get { return _person; }
            set
            {
                _person = value;
                NotifyOfPropertyChange(() => Person);
            }
        }
        /// <summary>
        /// Fixed at construction; it scopes the recall types, the settings load and the filter on
        /// the person's stored recalls.
        /// </summary>
        public string IdClinic { get; }

        private BindableCollection<Recall> _ListRecallPerPerson;

        public BindableCollection<Recall> ListRecallPerPerson
        {
            get { return _ListRecallPerPerson; }
            set
            {
                _ListRecallPerPerson = value;
                NotifyOfPropertyChange(() => ListRecallPerPerson);
            }
        }

        private BindableCollection<ClinicRecallType> _ClinicRecallTypes;

        public BindableCollection<ClinicRecallType> ClinicRecallTypes

        {
            get { return _ClinicRecallTypes; }
            set
            {
                _ClinicRecallTypes = value;
                NotifyOfPropertyChange(() => ClinicRecallTypes);
            }
        }

        private BindableCollection<ClinicRecallType> _ClinicRecallTypesDEN;

        /// <summary>
        /// Holds the clinic types with IsDentist true, while ClinicRecallTypesDH holds those with
        /// false, so each type appears on exactly one side.
        /// </summary>
        public BindableCollection<ClinicRecallType> ClinicRecallTypesDEN

        {
            get { return _ClinicRecallTypesDEN; }
            set
            {
                _ClinicRecallTypesDEN = value;
                NotifyOfPropertyChange(() => ClinicRecallTypesDEN);
            }
        }

        private ClinicRecallType _SelectClinicRecallTypeDEN;

        public ClinicRecallType SelectClinicRecallTypeDEN
        {
            get { return _SelectClinicRecallTypeDEN; }
            set
            {
                _SelectClinicRecallTypeDEN = value;
                NotifyOfPropertyChange(() => SelectClinicRecallTypeDEN);
            }
        }

        private BindableCollection<ClinicRecallType> _ClinicRecallTypesDH;

        public BindableCollection<ClinicRecallType> ClinicRecallTypesDH

        {
            get { return _ClinicRecallTypesDH; }
            set
            {
                _ClinicRecallTypesDH = value;
                NotifyOfPropertyChange(() => ClinicRecallTypesDH);
            }
        }

        private ClinicRecallType _SelectClinicRecallTypeDH;

        public ClinicRecallType SelectClinicRecallTypeDH
        {
            get { return _SelectClinicRecallTypeDH; }
            set
            {
                _SelectClinicRecallTypeDH = value;
                NotifyOfPropertyChange(() => SelectClinicRecallTypeDH);
            }
        }

        private BindableCollection<RecallCode> _RecallCodes;

        /// <summary>
        /// One shared list of codes; each side keeps its own selection from it.
        /// </summary>
        public BindableCollection<RecallCode> RecallCodes
        {
            get { return _RecallCodes; }
            set
            {
                _RecallCodes = value;
                NotifyOfPropertyChange(() => RecallCodes);
            }
        }

        private RecallCode _SelectRecallCodeDEN;

        public RecallCode SelectRecallCodeDEN
        {
            get { return _SelectRecallCodeDEN; }
            set
            {
                _SelectRecallCodeDEN = value;
                NotifyOfPropertyChange(() => SelectRecallCodeDEN);
            }
        }

        private RecallCode _SelectRecallCodeDH;

        public RecallCode SelectRecallCodeDH
        {
            get { return _SelectRecallCodeDH; }
            set
            {
                _SelectRecallCodeDH = value;
                NotifyOfPropertyChange(() => SelectRecallCodeDH);
            }
        }

        private BindableCollection<RecallPeriod> _RecallPeriods;

        /// <summary>
        /// Shared by both sides; the period setters look up their revert target here, so it must be
        /// filled before a period is selected.
        /// </summary>
        public BindableCollection<RecallPeriod> RecallPeriods
        {
            get { return _RecallPeriods; }
            set
            {
                _RecallPeriods = value;
                NotifyOfPropertyChange(() => RecallPeriods);
            }
        }

        private RecallPeriod _selectRecallPeriodDEN;

        /// <summary>
        /// The setter first records the id of the outgoing selection, then applies the revert rule.
        /// Example: the current period is 1 and the user picks 3, so the tracker becomes 1;
        /// declining brings period 1 back, while confirming keeps 3, and a later change away from 3
        /// asks nothing.
        /// </summary>
        public RecallPeriod SelectRecallPeriodDEN
        {
            get { return _selectRecallPeriodDEN; }
            set
            {
                // Replacing an empty selection leaves the tracker as it was, so the first
                // assignment during loading, made while the tracker is still unset, never prompts.
                if (_selectRecallPeriodDEN != null)
                {
                    _previousRecallPeriodIdDEN = _selectRecallPeriodDEN.IdRecallPeriod;
                }
                _selectRecallPeriodDEN = value;

                // Leaving period 1 asks for confirmation from
                // RecallHelper.RecalDentistSetUserConfirmation. When the user declines, period 1
                // is selected again; the RecallPeriods items themselves are not changed.
                if (_previousRecallPeriodIdDEN == 1 && _selectRecallPeriodDEN.IdRecallPeriod != 1 && !RecallHelper.RecalDentistSetUserConfirmation())
                {
                    // After a decline the tracker still holds 1, so this lookup finds period 1,
                    // and the notification below makes the view show it again.
                    _selectRecallPeriodDEN = RecallPeriods.FirstOrDefault(x => x.IdRecallPeriod == _previousRecallPeriodIdDEN);
                }
                NotifyOfPropertyChange(() => SelectRecallPeriodDEN);
            }
        }

        private RecallPeriod _selectRecallPeriodDH;

        public RecallPeriod SelectRecallPeriodDH
        {
            get { return _selectRecallPeriodDH; }
            set
            {
                if (_selectRecallPeriodDH != null)
                {
                    _previousRecallPeriodIdDH = _selectRecallPeriodDH.IdRecallPeriod;
                }
                _selectRecallPeriodDH = value;

                // Same rule as the dentist setter, with the confirmation from
                // RecallHelper.RecalDHSetUserConfirmation. The confirmation is asked only when
                // leaving period 1.
                if (_previousRecallPeriodIdDH == 1 && _selectRecallPeriodDH.IdRecallPeriod != 1 && !RecallHelper.RecalDHSetUserConfirmation())
                {
                    // The revert works as on the dentist side: the tracker is 1 here, so period 1
                    // is selected again when it exists in RecallPeriods.
                    _selectRecallPeriodDH = RecallPeriods.FirstOrDefault(x => x.IdRecallPeriod == _previousRecallPeriodIdDH);
                }
               
                NotifyOfPropertyChange(() => SelectRecallPeriodDH);
            }
        }

        private Recall _SelectRecallDEN;

        /// <summary>
        /// The Recall object that Save writes for the dentist side. It is either a new default from
        /// SetDefaultDEN or the stored recall found by WindowLoaded, and an empty IdRecall means it
        /// is inserted rather than updated.
        /// </summary>
        public Recall SelectRecallDEN
        {
            get { return _SelectRecallDEN; }
            set
            {
                _SelectRecallDEN = value;
                NotifyOfPropertyChange(() => SelectRecallDEN);
            }
        }

        private Recall _SelectRecallDH;

        public Recall SelectRecallDH
        {
            get { return _SelectRecallDH; }
            set
            {
                _SelectRecallDH = value;
                NotifyOfPropertyChange(() => SelectRecallDH);
            }
        }

        private int _countInDB;

        /// <summary>
        /// The number of the person's recalls in this clinic, counted at load time after the clinic
        /// filter.
        /// </summary>
        public int CountInDB
        {
            get { return _countInDB; }
            set
            {
                _countInDB = value;
                NotifyOfPropertyChange(() => CountInDB);
            }
        }

        private string _textActivDEN;

        /// <summary>
        /// Label text from TextActiv, "STOPPED" or "ACTIV", kept in step with the recall's
        /// IsStopped flag.
        /// </summary>
        public string TextActivDEN
        {
            get { return _textActivDEN; }
            set
            {
                _textActivDEN = value;
                NotifyOfPropertyChange(() => TextActivDEN);
            }
        }

        private string _textActivDH;

        public string TextActivDH
        {
            get { return _textActivDH; }
            set
            {
                _textActivDH = value;
                NotifyOfPropertyChange(() => TextActivDH);
            }
        }

        private bool _isDENActive;

        /// <summary>
        /// Set at load as the inverse of the recall's IsStopped, and to false for a new default.
        /// </summary>
        public bool IsDENActive
        {
            get
            {
                return _isDENActive;
            }
            set
            {
                _isDENActive = value;
                NotifyOfPropertyChange(() => IsDENActive);
            }
        }

        private bool _isDHActive;

        public bool IsDHActive
        {
            get
            {
                return _isDHActive;
            }
            set
            {
                _isDHActive = value;
                NotifyOfPropertyChange(() => IsDHActive);
            }
        }

        private DateTime _DENStart;

        /// <summary>
        /// Mirrors the recall's StartDate and is the base from which PeriodChanged and
        /// ResetStartDEN compute the next recall date.
        /// </summary>
        public DateTime DENStart
        {
            get
            {
                return _DENStart;
            }
            set
            {
                _DENStart = value;
                NotifyOfPropertyChange(() => DENStart);
            }
        }

        private DateTime _DHStart;

        public DateTime DHStart
        {
            get
            {
                return _DHStart;
            }
            set
            {
                _DHStart = value;
                NotifyOfPropertyChange(() => DHStart);
            }
        }

        public DateTime? _nextRecallDateDEN;

        /// <summary>
        /// Save copies this property into the recall, so it decides the stored next date. For a new
        /// default it stays null until a period change, a reset or a calendar pick sets it.
        /// </summary>
        public DateTime? NextRecallDateDEN
        {
            get
            {
                return _nextRecallDateDEN;
            }
            set
            {
                _nextRecallDateDEN = value;
                NotifyOfPropertyChange(() => NextRecallDateDEN);
            }
        }

        public DateTime? _nextRecallDateDH;

        public DateTime? NextRecallDateDH
        {
            get
            {
                return _nextRecallDateDH;
            }
            set
            {
                _nextRecallDateDH = value;
                NotifyOfPropertyChange(() => NextRecallDateDH);
            }
        }

        private Calendar _calendarDEN;

        /// <summary>
        /// The Calendar control instance captured by CalendarLoadedDEN; ClearDateDEN and
        /// SelectedDatesChangedDEN read it.
        /// </summary>
        public Calendar CalendarDEN
        {
            get
            {
                return _calendarDEN;
            }
            set
            {
                _calendarDEN = value;
                NotifyOfPropertyChange(() => CalendarDEN);
            }
        }

        private Calendar _calendarDH;

        public Calendar CalendarDH
        {
            get
            {
                return _calendarDH;
            }
            set
            {
                _calendarDH = value;
                NotifyOfPropertyChange(() => CalendarDH);
            }
        }

        private bool _isCalendarOpenDEN;

        /// <summary>
        /// Flipped by OpenCalendarDEN and set to false once a date is picked.
        /// </summary>
        public bool IsCalendarOpenDEN
        {
            get
            {
                return _isCalendarOpenDEN;
            }
            set
            {
                _isCalendarOpenDEN = value;
                NotifyOfPropertyChange(() => IsCalendarOpenDEN);
            }
        }

        private bool _isCalendarOpenDH;

        public bool IsCalendarOpenDH
        {
            get
            {
                return _isCalendarOpenDH;
            }
            set
            {
                _isCalendarOpenDH = value;
                NotifyOfPropertyChange(() => IsCalendarOpenDH);
            }
        }

        private double _popUpHorizontalOffset200;

        /// <summary>
        /// The getter adds 200 to the stored value, so setting 50 reads back as 250. The setter
        /// stores the raw value, so writing back a value that was read raises it by 200.
        /// </summary>
        public double PopUpHorizontalOffset200
        {
            get
            {
                return _popUpHorizontalOffset200 + 200;
            }
            set
            {
                _popUpHorizontalOffset200 = value;
                NotifyOfPropertyChange(() => PopUpHorizontalOffset200);
            }
        }

        private bool _staysOpen;

        /// <summary>
        /// Follows the pointer: true after MouseEnter and false after MouseLeave.
        /// </summary>
        public bool StaysOpen
        {
            get
            {
                return _staysOpen;
            }
            set
            {
                _staysOpen = value;
                NotifyOfPropertyChange(() => StaysOpen);
            }
        }

        /// <summary>
        /// Holds the id of the period that was selected before the last change. It stays null until
        /// a selection has been replaced or is seeded from a loaded recall.
        /// </summary>
        private int? _previousRecallPeriodIdDEN;

        private int? _previousRecallPeriodIdDH;

        /// <summary>
        /// Only stores its arguments; nothing is fetched until WindowLoaded runs.
        /// </summary>
        public RecallPatientSettingsViewModel(EndpointFactory endpointFactory, Person person, string idClinic)
        {
            _endpointFactory = endpointFactory;
            Person = person;
            IdClinic = idClinic;
        }

        public async Task WindowLoaded()
        {
            try
            {
                var _recalls = new List<Recall>();
                var _clinicRecallTypes = new List<ClinicRecallType>();
                var _recallcodes = new List<RecallCode>();
                var _recallPeriods = new List<RecallPeriod>();

                // Types are fetched first because SetDefaultDEN and SetDefaultDH index the
                // filtered type lists, and codes and periods must be present before the stored
                // recalls are matched against them.
                _clinicRecallTypes = await _endpointFactory.RecallEndpoint.GetClinicRecallTypesByClinic(IdClinic);
                ClinicRecallTypes = new BindableCollection<ClinicRecallType>(_clinicRecallTypes);
                ClinicRecallTypesDEN = new BindableCollection<ClinicRecallType>(ClinicRecallTypes.Where(x => x.IsDentist == true));
                ClinicRecallTypesDH = new BindableCollection<ClinicRecallType>(ClinicRecallTypes.Where(x => x.IsDentist == false));

                _recallcodes = await _endpointFactory.RecallEndpoint.GetRecallCodeTranslated(2);
                RecallCodes = new BindableCollection<RecallCode>(_recallcodes);

                _recallPeriods = await _endpointFactory.RecallEndpoint.GetRecallPeriodTranslated(2);
                RecallPeriods = new BindableCollection<RecallPeriod>(_recallPeriods);

                // The settings live on SettingsManagment and are loaded only when absent, so a
                // later dialog reuses what an earlier one loaded.
                if (SettingsManagment.Settings == null)
                {
                    await SettingsManagment.LoadSettings(_endpointFactory, IdClinic);
                }

                // Both sides start with the code named by this setting. If no code has that id,
                // FirstOrDefault leaves the selection null.
                int DefaultRecallCode = SettingsManagment.GetByName("RecallDefaultMessageType").GetDynamic(typeof(int));

                SelectRecallCodeDEN = RecallCodes.FirstOrDefault(x => x.IdRecallCode == DefaultRecallCode);
                SelectRecallCodeDH = RecallCodes.FirstOrDefault(x => x.IdRecallCode == DefaultRecallCode);

                // Defaults are set before the stored recalls are read, so a stored recall
                // overwrites them. A side with no stored recall keeps its new unsaved Recall,
                // which Save then inserts.
                SetDefaultDEN();
                SetDefaultDH();

                _recalls = await _endpointFactory.RecallEndpoint.GetRecallsByPerson(Person.IdPerson);
                // The endpoint returns the person's recalls across clinics; only those of this
                // clinic are kept.
                _recalls = _recalls.Where(x => x.IdClinic == IdClinic).ToList();
                CountInDB = _recalls.Count();

                if (CountInDB > 0 && _recalls != null)
                {
                    foreach (var recall in _recalls)
                    {
                        // The side is chosen by the type's IsDentist flag. A recall whose type is
                        // not among this clinic's types is skipped and that side keeps its
                        // default, and if one side has several recalls the last one in the list
                        // wins.
                        var clinicRecall = ClinicRecallTypes.FirstOrDefault(x => x.IdClinicRecallType == recall.IdClinicRecallType);

                        if (clinicRecall != null)
                        {
                            if (clinicRecall.IsDentist)
                            {
                                SelectClinicRecallTypeDEN = ClinicRecallTypesDEN.FirstOrDefault(x => x.IdClinicRecallType == recall.IdClinicRecallType);
                                SelectRecallPeriodDEN = RecallPeriods.FirstOrDefault(x => x.IdRecallPeriod == recall.IdRecallPeriod);
                                SelectRecallCodeDEN = RecallCodes.FirstOrDefault(x => x.IdRecallCode == recall.IdRecallCode);

                                SelectRecallDEN = recall;
                                IsDENActive = !SelectRecallDEN.IsStopped;
                                DENStart = SelectRecallDEN.StartDate;
                                NextRecallDateDEN = SelectRecallDEN.NextRecallDate;
                                TextActivDEN = TextActiv(SelectRecallDEN.IsStopped);
                                // The previous-period tracker is reseeded from the loaded recall,
                                // so the setter's revert rule compares against the saved period
                                // rather than the default one. A period id not in the list leaves
                                // it unset, and the fallback below selects period 1.
                                _previousRecallPeriodIdDEN = SelectRecallPeriodDEN?.IdRecallPeriod;
                            }
                            else
                            {
                                SelectClinicRecallTypeDH = ClinicRecallTypesDH.FirstOrDefault(x => x.IdClinicRecallType == recall.IdClinicRecallType);
                                SelectRecallPeriodDH = RecallPeriods.FirstOrDefault(x => x.IdRecallPeriod == recall.IdRecallPeriod);
                                SelectRecallCodeDH = RecallCodes.FirstOrDefault(x => x.IdRecallCode == recall.IdRecallCode);

                                SelectRecallDH = recall;
                                IsDHActive = !SelectRecallDH.IsStopped;
                                DHStart = SelectRecallDH.StartDate;
                                NextRecallDateDH = SelectRecallDH.NextRecallDate;
                                TextActivDH = TextActiv(SelectRecallDH.IsStopped);
                                _previousRecallPeriodIdDH = SelectRecallPeriodDH?.IdRecallPeriod;
                            }
                        }
                    }
                }
                
                // Period 1 is the fallback when no stored recall, or no known period id, supplied
                // a period. The tracker is still unset at this point, so no confirmation is asked.
                if(SelectRecallPeriodDEN == null)
                {
                    SelectRecallPeriodDEN = RecallPeriods.FirstOrDefault(x => x.IdRecallPeriod == 1);
                }
                if (SelectRecallPeriodDH == null)
                {
                    SelectRecallPeriodDH = RecallPeriods.FirstOrDefault(x => x.IdRecallPeriod == 1);
                }
            }
            catch (Exception ex)
            {
                // A half-loaded dialog would save default recalls, so it closes after the error.
                ExceptionHelper.ErrorHandling(ex, "Loading recall settings failed");
                TryCloseAsync(false);
            }
        }

        /// <summary>
        /// Builds a new, stopped DH recall for this person and clinic that starts today with the
        /// counter at 0 and takes the first DH type. Indexing an empty ClinicRecallTypesDH throws,
        /// and WindowLoaded's catch then reports the error and closes the dialog.
        /// </summary>
        private void SetDefaultDH()
        {
            SelectRecallDH = new Recall();
            SelectRecallDH.IdPerson = Person.IdPerson;
            SelectRecallDH.IdClinic = IdClinic;
            SelectRecallDH.IsStopped = true;
            IsDHActive = false;
            TextActivDH = TextActiv(true);
            SelectRecallDH.StartDate = DateTime.Today;
            DHStart = DateTime.Today;
            SelectRecallDEN.NextRecallDate = DateTime.Today;
            SelectRecallDH.NoAppRecallNo = 0;
            SelectClinicRecallTypeDH = ClinicRecallTypesDH[0];
        }
        /// <summary>
        /// The dentist counterpart: a new stopped recall starting today, with the next date set to
        /// today and the first dentist type. It throws the same way when the clinic has no dentist
        /// type.
        /// </summary>
        private void SetDefaultDEN()
        {
            SelectRecallDEN = new Recall();
            SelectRecallDEN.IdPerson = Person.IdPerson;
            SelectRecallDEN.IdClinic = IdClinic;
            SelectRecallDEN.IsStopped = true;
            IsDENActive = false;
            TextActivDEN =TextActiv(true);
            SelectRecallDEN.StartDate = DateTime.Today;
            SelectRecallDEN.NextRecallDate = DateTime.Today;
            DENStart = DateTime.Today;
            SelectRecallDEN.NoAppRecallNo = 0;
            SelectClinicRecallTypeDEN = ClinicRecallTypesDEN[0];
        }

        public async Task Save()
        {
            try
            {
                // The view's selections are copied into the recall objects only here. A null
                // selection throws, the catch reports it, and the dialog stays open.
                SelectRecallDEN.IdClinicRecallType = SelectClinicRecallTypeDEN.IdClinicRecallType;
                SelectRecallDEN.IdRecallCode = SelectRecallCodeDEN.IdRecallCode;
                SelectRecallDEN.IdRecallPeriod = SelectRecallPeriodDEN.IdRecallPeriod;
                SelectRecallDEN.NextRecallDate = NextRecallDateDEN;

                SelectRecallDH.IdClinicRecallType = SelectClinicRecallTypeDH.IdClinicRecallType;
                SelectRecallDH.IdRecallCode = SelectRecallCodeDH.IdRecallCode;
                SelectRecallDH.IdRecallPeriod = SelectRecallPeriodDH.IdRecallPeriod;
                SelectRecallDH.NextRecallDate = NextRecallDateDH;

                // A null or empty IdRecall marks a recall that was never stored, so it is
                // inserted; any other value updates the existing record.
                if (!string.IsNullOrEmpty(SelectRecallDEN.IdRecall))
                {
                    await _endpointFactory.RecallEndpoint.UpdateRecall(SelectRecallDEN);
                }
                else
                {
                    await _endpointFactory.RecallEndpoint.InsertRecall(SelectRecallDEN);
                }

                // The dentist side is written first. If the DH write then fails, the dentist write
                // has already been sent and the dialog stays open.
                if (!string.IsNullOrEmpty(SelectRecallDH.IdRecall))
                {
                    await _endpointFactory.RecallEndpoint.UpdateRecall(SelectRecallDH);
                }
                else
                {
                    await _endpointFactory.RecallEndpoint.InsertRecall(SelectRecallDH);
                }

                // The dialog closes with a true result only after both writes have completed.
                TryCloseAsync(true);
            }
            catch (Exception ex)
            {
                // On failure the dialog stays open with the user's choices intact, so Save can be
                // pressed again.
                ExceptionHelper.ErrorHandling(ex, "Saving recall failed");
            }
        }

        public void CalendarLoadedDH(object sender, EventArgs args)
        {
            // The `as` cast gives null when the sender is not a Calendar, and the methods that
            // read CalendarDH then fail.
            CalendarDH = sender as Calendar;
        }

        public void CalendarLoadedDEN(object sender, EventArgs args)
        {
            CalendarDEN = sender as Calendar;
        }

        /// <summary>
        /// Clears the date in the recall, in the bound property and in the calendar control. It
        /// relies on CalendarLoadedDEN having captured the calendar.
        /// </summary>
        public void ClearDateDEN()
        {
            SelectRecallDEN.NextRecallDate = null;
            NextRecallDateDEN = null;
            CalendarDEN.SelectedDate = null;
        }
        public void ClearDateDH()
        {
            SelectRecallDH.NextRecallDate = null;
            NextRecallDateDH = null;
            CalendarDH.SelectedDate = null;
        }

        public void OpenCalendarDEN()
        {
            // Opens the popup when it is closed and closes it when it is open.
            IsCalendarOpenDEN = !IsCalendarOpenDEN;
        }

        public void OpenCalendarDH()
        {
            IsCalendarOpenDH = !IsCalendarOpenDH;
        }

        public void MouseEnter(object sender)
        {
            StaysOpen = true;
        }

        public void MouseLeave(object sender)
        {
            StaysOpen = false;
        }

        /// <summary>
        /// A pick closes the popup and becomes the next recall date. The date is null when the
        /// calendar selection was cleared.
        /// </summary>
        public void SelectedDatesChangedDH()
        {
            IsCalendarOpenDH = false;
            NextRecallDateDH = CalendarDH.SelectedDate;
        }

        public void SelectedDatesChangedDEN()
        {
            IsCalendarOpenDEN = false;
            NextRecallDateDEN = CalendarDEN.SelectedDate;
        }

        /// <summary>
        /// Flips IsStopped on the recall object itself, so Save stores the new state, and
        /// recomputes the label from it.
        /// </summary>
        public void ToggleDENPressed()
        {
            SelectRecallDEN.IsStopped = !SelectRecallDEN.IsStopped;
            TextActivDEN = TextActiv(SelectRecallDEN.IsStopped);
        }

        public void ToggleDHPressed()
        {
            SelectRecallDH.IsStopped = !SelectRecallDH.IsStopped;
            TextActivDH = TextActiv(SelectRecallDH.IsStopped);
        }

        /// <summary>
        /// True maps to "STOPPED" and false to "ACTIV", matching the IsStopped flag passed in.
        /// </summary>
        private string TextActiv(bool value)
        {
            if (value)
            {
                return "STOPPED";
            }
            return "ACTIV";
        }

        /// <summary>
        /// Restarts the side from today with the counter reset to 0 and recomputes the next date
        /// from the current period. For example, a period of 6 months gives today plus six months.
        /// </summary>
        public void ResetStartDEN()
        {
            SelectRecallDEN.StartDate = DateTime.Today;
            SelectRecallDEN.NoAppRecallNo = 0;
            DENStart = SelectRecallDEN.StartDate;
            NextRecallDateDEN = calculateNextRecallDate(DENStart, SelectRecallPeriodDEN);
        }

        public void ResetStartDH()
        {
            SelectRecallDH.StartDate = DateTime.Today;
            SelectRecallDH.NoAppRecallNo = 0;
            DHStart = SelectRecallDH.StartDate;
            NextRecallDateDH = calculateNextRecallDate(DHStart, SelectRecallPeriodDH);
        }

        /// <summary>
        /// Closes with a true result, as a successful Save does, but writes nothing.
        /// </summary>
        public void Close()
        {
            TryCloseAsync(true);
        }

        /// <summary>
        /// The side is chosen by the sender's Tag: "DEN" selects the dentist side, and any other
        /// Tag, including null, selects DH. The sender must be a Control, since the cast result is
        /// dereferenced.
        /// </summary>
        public void PeriodChanged(object source)
        {
            var s = source as Control;
            if ((string)s.Tag == "DEN")
            {
                // The date is computed from the side's start date, not from today, so changing the
                // period keeps the schedule anchored where the recall began.
                SelectRecallDEN.NextRecallDate = calculateNextRecallDate(DENStart, SelectRecallPeriodDEN);
                NextRecallDateDEN = SelectRecallDEN.NextRecallDate;
            }
            else
            {
                SelectRecallDH.NextRecallDate = calculateNextRecallDate(DHStart, SelectRecallPeriodDH);
                NextRecallDateDH = SelectRecallDH.NextRecallDate;
            }
        }

        /// <summary>
        /// Adds days, then months, then years; AddMonths clamps to the end of a shorter month, so
        /// the order can change the result. Example: a period of 10 days and 2 months from the 5th
        /// of a month gives the 15th two months later. The period must not be null.
        /// </summary>
        private DateTime calculateNextRecallDate(DateTime dt, RecallPeriod period)
        {
            DateTime newDate = dt.AddDays(period.Days);
            newDate = newDate.AddMonths(period.Months);
            return newDate.AddYears(period.Years);
        }
    }
}

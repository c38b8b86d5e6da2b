/*
 * Lets the user choose a date range, loads the shared selected clinic's appointments in it, and
 * sends each appointment's person a reminder SMS, logging every SMS that goes out. Dates arrive as
 * dd.MM.yyyy text, either typed or picked from a calendar. The text setters parse them and set a
 * border brush, the brush setters set the IsBorderRed flags, and those flags either clear the list
 * with a hint or start a new load. Loads run without being awaited, and a shared counter lets only
 * the latest one set Appointments. Send walks the list one appointment at a time and reports how
 * many SMS succeeded.
 */
using SELRELIA.CommonViews.Common;
using SELRELIA.Library.Api;
using SELRELIA.Library.Classes;
using SELRELIA.Translations;
using PelleZo.ApiRequest;
using PelleZo.ApiResponse;
using Microsoft.IdentityModel.Tokens;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows.Media;

namespace AgendaWpf.ViewModels
{
    public class SendAppointmentReminderViewModel : Caliburn.Micro.Screen
    {
        #region properties
        public EndpointFactory _endpointFactory;
        private Clinic _selectedClinic;
        private DateTime _selectedDate;
        private DateTime _selectedDateTo;
        /// <summary>
        /// Holds whichever calendar control last raised CalendarLoaded; both the from and the to
        /// selection handlers read from it.
        /// </summary>
        private System.Windows.Controls.Calendar _CalendarDateOn;
        private bool _isCalendarOpen;
        private bool _isCalendarToOpen;
        /// <summary>
        /// _isBorderRed and _isBorderToRed are true when the from or to date is invalid or in the
        /// past; a range loads only while both are false.
        /// </summary>
        private bool _isBorderRed;
        private bool _isBorderToRed;
        private string _dateFromString;
        private SolidColorBrush _dateFromBorder;
        private string _dateToString;
        private SolidColorBrush _dateToBorder;
        private Caliburn.Micro.BindableCollection<Appointment> _appointments;
        private Appointment _selectedAppointment;
        private Caliburn.Micro.BindableCollection<Employee> _practitioners;
        private string _appText;
        /// <summary>
        /// Incremented by each LoadAppointments call; a load whose number is no longer current
        /// discards its result.
        /// </summary>
        private int _appointmentsLoadId;
        #endregion
        #region getters n setters
        public DateTime SelectedDate
        {
            get { return _selectedDate; }
            set
            {
                _selectedDate = value;
                NotifyOfPropertyChange(() => SelectedDate);
            }
        }

        public DateTime SelectedDateTo
        {
            get { return _selectedDateTo; }
            set
            {
                _selectedDateTo = value;
                NotifyOfPropertyChange(() => SelectedDateTo);
            }
        }

        public System.Windows.Controls.Calendar CalendarDateOn
        {
            get { return _CalendarDateOn; }
            set
            {
                _CalendarDateOn = value;
                NotifyOfPropertyChange(() => CalendarDateOn);
            }
        }

        public bool IsCalendarOpen
        {
            get { return _isCalendarOpen; }
            set
            {
                _isCalendarOpen = value;
                NotifyOfPropertyChange(() => IsCalendarOpen);
            }
        }

        public bool IsCalendarToOpen
        {
            get { return _isCalendarToOpen; }
            set
            {
                _isCalendarToOpen = value;
                NotifyOfPropertyChange(() => IsCalendarToOpen);
            }
        }

        public bool IsBorderRed
        {
            get { return _isBorderRed; }
            set
            {
                _isBorderRed = value;
                // Either date being invalid blocks the range: the list is cleared and the hint
                // asks for a present or future date.
                if (value || IsBorderToRed)
                {
                    AppText = Resources.selectValidDatePresentFuture;
                    Appointments = null;
                }
                else
                {
                    // Starts the load without awaiting; several loads can overlap, but only the
                    // most recently started one sets the list.
                    LoadAppointments();
                }
                NotifyOfPropertyChange(() => IsBorderRed);
            }
        }

        public bool IsBorderToRed
        {
            get { return _isBorderToRed; }
            set
            {
                _isBorderToRed = value;
                if (value || IsBorderRed)
                {
                    AppText = Resources.selectValidDatePresentFuture;
                    Appointments = null;
                } else
                {
                    LoadAppointments();
                }
                NotifyOfPropertyChange(() => IsBorderToRed);
            }
        }

        public string DateFromString
        {
            get { return _dateFromString; }
            set
            {
                // Lengths 8 and 10 are parsed, a length below 8 or of 9 turns the border red
                // without parsing, and longer text changes nothing but the stored string; because
                // the format needs a two-digit day and month, every 8-character entry fails to
                // parse and turns red.
                _dateFromString = value;
                /// check if dateIn has correct length
                if (!CollectionUtilities.IsNullOrEmpty(value) && (value.Length == 8 || value.Length == 10))
                {
                    DateTime parsedDate;
                    bool success = DateTime.TryParseExact(DateFromString, "dd.MM.yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out parsedDate);
                    // SelectedDate is set even when parsing fails, and then becomes
                    // DateTime.MinValue.
                    SelectedDate = parsedDate;
                    if (success)
                    {
                        // Today counts as valid; only dates before today turn red, and the border
                        // setter then decides whether appointments load.
                        DateFromBorder = parsedDate < DateTime.Today ? new SolidColorBrush(Colors.Red) : new SolidColorBrush(Colors.LightBlue);
                    }
                    else
                    {
                        DateFromBorder = new SolidColorBrush(Colors.Red);
                    }
                }
                else if (value != null && (value.Length < 8 || value.Length == 9))
                {
                    DateFromBorder = new SolidColorBrush(Colors.Red);
                }
                NotifyOfPropertyChange(() => DateFromString);
            }
        }

        public SolidColorBrush DateFromBorder
        {
            get { return _dateFromBorder; }
            set
            {
                _dateFromBorder = value;
                // Colours are compared, not brush instances, because every assignment creates a
                // new brush; LightBlue means valid, and any other colour marks the from date
                // invalid and, through IsBorderRed, clears the list.
                if (value.Color == new SolidColorBrush(Colors.LightBlue).Color)
                {
                    IsBorderRed = false;
                } else
                {
                    IsBorderRed = true;
                }
                NotifyOfPropertyChange(() => DateFromBorder);
                NotifyOfPropertyChange(() => IsBorderRed);
            }
        }

        public string DateToString
        {
            get { return _dateToString; }
            set
            {
                // Same length and parsing rules as DateFromString, but for the end of the range
                // and SelectedDateTo.
                _dateToString = value;
                /// check if dateIn has correct length
                if (!CollectionUtilities.IsNullOrEmpty(value) && (value.Length == 8 || value.Length == 10))
                {
                    DateTime parsedDate;
                    bool success = DateTime.TryParseExact(DateToString, "dd.MM.yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out parsedDate);
                    SelectedDateTo = parsedDate;
                    if (success)
                    {
                        DateToBorder = parsedDate < DateTime.Today ? new SolidColorBrush(Colors.Red) : new SolidColorBrush(Colors.LightBlue);
                    }
                    else
                    {
                        DateToBorder = new SolidColorBrush(Colors.Red);
                    }
                }
                else if (value != null && (value.Length < 8 || value.Length == 9))
                {
                    DateToBorder = new SolidColorBrush(Colors.Red);
                }
                NotifyOfPropertyChange(() => DateToString);
            }
        }

        public SolidColorBrush DateToBorder
        {
            get { return _dateToBorder; }
            set
            {
                _dateToBorder = value;
                if (value.Color == new SolidColorBrush(Colors.LightBlue).Color)
                {
                    IsBorderToRed = false;
                } else
                {
                    IsBorderToRed = true;
                }
                NotifyOfPropertyChange(() => DateToBorder);
                NotifyOfPropertyChange(() => IsBorderToRed);
            }
        }

        public bool HasAppointments => Appointments != null && Appointments.Count > 0;

        public int Count => Appointments?.Count ?? 0;

        public Caliburn.Micro.BindableCollection<Appointment> Appointments
        {
            get { return _appointments; }
            set
            {
                _appointments = value;
                // HasAppointments and Count are computed from the list, so they are re-announced
                // whenever it is replaced.
                NotifyOfPropertyChange(() => Appointments);
                NotifyOfPropertyChange(() => HasAppointments);
                NotifyOfPropertyChange(() => Count);
            }
        }

        public Appointment SelectedAppointment
        {
            get { return _selectedAppointment; }
            set
            {
                _selectedAppointment = value;
                NotifyOfPropertyChange(() => SelectedAppointment);
            }
        }

        public Caliburn.Micro.BindableCollection<Employee> Practitioners
        {
            get { return _practitioners; }
            set
            {
                _practitioners = value;
                NotifyOfPropertyChange(() => Practitioners);
            }
        }

        public Clinic SelectedClinic
        {
            get { return _selectedClinic; }
            set
            {
                _selectedClinic = value;
                NotifyOfPropertyChange(() => SelectedClinic);
            }
        }

        public string AppText
        {
            get { return _appText; }
            set
            {
                _appText = value;
                NotifyOfPropertyChange(() => AppText);
            }
        }
        #endregion

        #region ctor
        public SendAppointmentReminderViewModel(EndpointFactory endpointFactory, Clinic selectedClinic)
        {
            _endpointFactory = endpointFactory;
            _selectedClinic = selectedClinic;
            // With tomorrow in both fields, each assignment starts a load, the first one while
            // SelectedDateTo is still DateTime.MinValue; the explicit call below gets the highest
            // load number, so only its result is kept.
            DateFromString = DateTime.Today.AddDays(1).ToString("dd.MM.yyyy");
            DateToString = DateTime.Today.AddDays(1).ToString("dd.MM.yyyy");
            LoadAppointments();
            // Neither load is awaited; the constructor returns while both are still running.
            LoadPractitioners();
        }
        #endregion


        #region Loaders
        public async Task LoadAppointments()
        {
            // Example: loads 1, 2 and 3 start; if load 2 finishes after load 3 has begun, its
            // number 2 no longer matches 3 and its result is dropped.
            int loadId = ++_appointmentsLoadId;
            var appointments = await SharedData.EndpointFactory.AppointmentEndpoint.GetAll(new AppointmentsRequest() { From = SelectedDate, To = SelectedDateTo, IdClinic = SharedData.SelectedClinic.IdClinic });
            if (loadId != _appointmentsLoadId)
            {
                return;
            }
            // Keeps appointments before midnight at the end of the to day, so with a to date at
            // 00:00 every appointment on that day stays and the next day's are dropped.
            appointments = appointments.Where(a => a.Date < SelectedDateTo.AddDays(1)).ToList();
            Appointments = new Caliburn.Micro.BindableCollection<Appointment>(appointments);
            // AppText is only written for an empty result; a non-empty list leaves the previous
            // text in place.
            if((Appointments == null || Appointments.Count == 0 ))
            {
                AppText = Resources.noAppointmentsFound;
            }
        }

        public async Task LoadPractitioners()
        {
            // Loads every practitioner of the company that owns the clinic given to the
            // constructor.
            var result = await _endpointFactory.PractitionerEndpoint.GetAllPractitionersFromCompany(SelectedClinic.IdCompany);
            Practitioners = new Caliburn.Micro.BindableCollection<Employee>(result);
        }
        #endregion


        #region calendarhelpers
        public void OpenCalendar()
        {
            // Toggles, so the same action both opens and closes the popup.
            IsCalendarOpen = !IsCalendarOpen;
        }

        public void OpenCalendarTo()
        {
            IsCalendarToOpen = !IsCalendarToOpen;
        }

        public void SelectedDatesChanged()
        {
            IsCalendarOpen = false;
            // A cleared calendar selection yields null, which is stored but changes neither the
            // border nor the list.
            DateFromString = CalendarDateOn.SelectedDate?.ToString("dd.MM.yyyy");
        }

        public void SelectedDatesToChanged()
        {
            IsCalendarToOpen = false;
            DateToString = CalendarDateOn.SelectedDate?.ToString("dd.MM.yyyy");
        }

        public void CalendarLoaded(object sender, EventArgs args)
        {
            // The cast yields null for a sender that is not a Calendar.
            CalendarDateOn = sender as System.Windows.Controls.Calendar;
        }

        public void ResetCalendar()
        {
            // Today is not before today, so the reset always gives a valid from date and starts a
            // load if the to date is valid too.
            DateFromString = DateTime.Today.ToString("dd.MM.yyyy");
            IsCalendarOpen = false;
        }
        public void ResetCalendarTo()
        {
            DateToString = DateTime.Today.ToString("dd.MM.yyyy");
            IsCalendarToOpen = false;
        }
        #endregion

        public void Close()
        {
            TryCloseAsync(false);
        }




        /// <summary>
        /// Returns true only if the SMS was sent; logging runs afterwards and its failure does not
        /// change the result. Any exception, including a missing template, is reported with the
        /// person and gives false.
        /// </summary>
        public async Task<bool> SendAppointmentReminderSMS(Appointment appointment, ClinicMessageStandardText reminderSMSTextTemplate)
        {
            try
            {
                // Placeholders in the template are filled from both the person and the
                // appointment.
                var placeholderObjects = new List<object>() { appointment.Person, appointment };

                var sms = new SmsMessage();
                sms.Text = SELRELIA.CommonViews.Message.PlaceHolderHelper.ReplacePlaceHolders(reminderSMSTextTemplate.Text, placeholderObjects);
                // The number is built from the person's first phone prefix and number.
                sms.To = SELRELIA.CommonViews.Common.Phone.JoinPhoneNumber(appointment.Person.PrefixPhone1, appointment.Person.Phone1);
                sms.IdClinic = SELRELIA.Library.Classes.SharedData.SelectedClinic.IdClinic;

                bool success = await SELRELIA.CommonViews.Message.MessageHelper.TrySendSms(SELRELIA.Library.Classes.SharedData.EndpointFactory, appointment.Person, sms);
                if (success)
                {
                    await InsertMessageLog(sms, appointment.Person);
                    return true;
                }
                else
                {
                    return false;
                }
            } catch (Exception ex)
            {
                SELRELIA.CommonViews.Common.ExceptionHelper.ErrorHandling(ex, $"{Resources.sendSMSfailedFor} {appointment.Person}");
                return false;
            }
        }

        private async Task InsertMessageLog(SmsMessage sms, PelleZo.ApiResponse.Person person)
        {
            try
            {
                // The entry is recorded as delivered, at the local time of insertion, in the
                // appointment reminder category.
                MessageLog log = new MessageLog();
                log.Contact = sms.To;
                log.IdClinic = SharedData.SelectedClinic.IdClinic;
                log.IdPerson = person.IdPerson;
                log.IdMessageType = (int)Enums.MessageTypes.Sms;
                log.Title = Enums.MessageTypes.Sms.ToString();
                log.Text = sms.Text;
                log.Date = DateTime.Now;
                log.Delivered = true;
                log.IdMessageCategory = (int)Enums.MessageCategory.AppointmentReminder;
                log.IdPractitoner = "";
                await SharedData.EndpointFactory.MessagesEndPoint.InsertMessageLog(log);
            } catch(Exception ex)
            {
                // Errors are reported and swallowed here, so a failed log never turns a sent SMS
                // into a failure.
                SELRELIA.CommonViews.Common.ExceptionHelper.ErrorHandling(ex, "Failed to insert message log");
                return;
            }
        }

        /// <summary>
        /// Declared async void, so callers cannot await it and its errors are caught here;
        /// appointments are sent one after another, each awaited before the next.
        /// </summary>
        public async void Send()
        { 
            int count = 0;
            try
            {
                // FirstOrDefault gives null when no reminder template exists; reading its Text
                // then throws inside SendAppointmentReminderSMS, so each send returns false and
                // counts as unsent.
                var reminderSMSTextTemplate = SharedData.StandardMessages.Where(sm => sm.IdMessageCategory == Convert.ToInt32(Enums.MessageCategory.AppointmentReminder)).FirstOrDefault();

                foreach (var appointment in Appointments)
                {
                    bool success = await SendAppointmentReminderSMS(appointment, reminderSMSTextTemplate);
                    count = success ? count + 1 : count;
                }
                // Example: five appointments with four successful sends shows 4/5.
                DisplayInfoHelper.ShowShortInfoMessage($"{Resources.sentAppointments} {count}/{Count}");
            }
            catch (Exception ex)
            {
                // A failure outside the per-appointment handling, such as no loaded list, still
                // reports how many were sent before it.
                ExceptionHelper.ShowErrorView(ex);
                DisplayInfoHelper.ShowShortInfoMessage($"{Resources.sentAppointments} {count}/{Count}");
            }
        }
    }
}

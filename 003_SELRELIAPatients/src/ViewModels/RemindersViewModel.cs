/*
 * Runs a screen that lists unpaid invoices due for a further reminder and sends that reminder by
 * SMS or email, or records it as a letter, for each invoice the user ticks. LoadDataAsync fills
 * three parallel lists: the raw invoices from the API, a full list mapped to InvoiceCTE for
 * display, and the bound Invoices list that Filter rebuilds from the mapped list. The SMS, email
 * and letter actions snapshot the ticked rows into SelectInvoices and look up each raw invoice by
 * its id. They then pass it to ReminderSent, which stores a reminder, books its cost and drops the
 * invoice from every list. The reminder level used throughout is the invoice's current ReminderNo
 * plus one, matched against ReminderSettings.No.
 */
using System.Linq;
using System.Collections.Generic;
using Caliburn.Micro;
using System.Windows.Controls;
using PelleZo.ApiResponse;
using PelleZo.Mapper;
using PelleZo.ApiRequest;
using SELRELIA.Library.Classes;
using SELRELIA.Translations;
using System;
using System.Text.RegularExpressions;
using SELRELIA.Library.Api;
using SELRELIA.CommonViews.Message;
using SELRELIA.CommonViews.Common;
using System.Threading.Tasks;
using SELRELIA.CommonViews.Classes;
using System.Windows;
using SELRELIA.CommonViews.Views;
using SELRELIA.CommonViews.ViewModels;

namespace SELRELIA.Patients.ViewModels
{
    public class RemindersViewModel : Screen
    {
        /// <summary>
        /// Gives access to the reminder, invoice, message, person and booking API endpoints that
        /// every load and send step calls.
        /// </summary>
        public EndpointFactory _endpointFactory;

        /// <summary>
        /// Keeps the grid passed in by DataGridLoaded; nothing else in this class reads it.
        /// </summary>
        private DataGrid _dataGrid;
        public DataGrid DataGrid
        {
            get { return _dataGrid; }
            set
            {
                _dataGrid = value;
                NotifyOfPropertyChange(() => DataGrid);
            }
        }

        private bool _allSelected;
        private Clinic _clinic;
        public Clinic Clinic
        {
            get { return _clinic; }
            set
            {
                _clinic = value;
                NotifyOfPropertyChange(() => Clinic);
            }
        }

        private int _DaysOfLastReminder;
        public int DaysOfLastReminder
        {
            get { return _DaysOfLastReminder; }
            set
            {
                _DaysOfLastReminder = value;
                NotifyOfPropertyChange(() => DaysOfLastReminder);
            }
        }
        /// <summary>
        /// Per-level reminder settings for the clinic, matched by No. They supply the email text
        /// and the new reminder price, and decide whether an invoice can be sent an SMS.
        /// </summary>
        private BindableCollection<ReminderSettings> _reminderSettings;
        public BindableCollection<ReminderSettings> ReminderSettings
        {
            get { return _reminderSettings; }
            set
            {
                _reminderSettings = value;
                NotifyOfPropertyChange(() => ReminderSettings);
            }
        }
        /// <summary>
        /// Raw invoices as returned by the API. Sending and booking need their Person, guarantor
        /// id, recipient type and cost fields, which are looked up by IdInvoice.
        /// </summary>
        private BindableCollection<Invoice> _InvoicesOrig;
        public BindableCollection<Invoice> InvoicesOrig
        {
            get { return _InvoicesOrig; }
            set
            {
                _InvoicesOrig = value;
                NotifyOfPropertyChange(() => InvoicesOrig);
            }
        }

        /// <summary>
        /// Full mapped list that Filter always starts from. CreateBooking removes invoices from it
        /// once they are booked.
        /// </summary>
        private BindableCollection<InvoiceCTE> _InvoicesCTEOrig;
        public BindableCollection<InvoiceCTE> InvoicesCTEOrig
        {
            get { return _InvoicesCTEOrig; }
            set
            {
                _InvoicesCTEOrig = value;
                NotifyOfPropertyChange(() => InvoicesCTEOrig);
            }
        }

        /// <summary>
        /// Rows bound to the grid. LoadDataAsync shows only the first 20 mapped rows, but Filter
        /// rebuilds from the whole mapped list, so the cap no longer holds after any filter.
        /// </summary>
        private BindableCollection<InvoiceCTE> _Invoices;
        public BindableCollection<InvoiceCTE> Invoices
        {
            get { return _Invoices; }
            set
            {
                _Invoices = value;
                NotifyOfPropertyChange(() => Invoices);
            }
        }
        /// <summary>
        /// Snapshot of ticked rows taken when a send starts. Rows removed from Invoices during a
        /// send therefore don't disturb the loop over this copy.
        /// </summary>
        private BindableCollection<InvoiceCTE> _SelectInvoices;
        public BindableCollection<InvoiceCTE> SelectInvoices
        {
            get { return _SelectInvoices; }
            set
            {
                _SelectInvoices = value;
                NotifyOfPropertyChange(() => SelectInvoices);
            }
        }
        /// <summary>
        /// Filter choices: the translated "all" entry first, then "1" to "4".
        /// </summary>
        private BindableCollection<string> _ReminderNos;
        public BindableCollection<string> ReminderNos
        {
            get { return _ReminderNos; }
            set
            {
                _ReminderNos = value;
                NotifyOfPropertyChange(() => ReminderNos);
            }
        }
        private string _SelectReminderNo;
        public string SelectReminderNo
        {
            get { return _SelectReminderNo; }
            set
            {
                _SelectReminderNo = value;
                NotifyOfPropertyChange(() => SelectReminderNo);
            }
        }
        private Visibility _ButtonVisibility;
        public Visibility ButtonVisibility
        {
            get { return _ButtonVisibility; }
            set
            {
                _ButtonVisibility = value;
                NotifyOfPropertyChange(() => ButtonVisibility);
            }
        }

        private Visibility _FilterVisibility;
        public Visibility FilterVisibility
        {
            get { return _FilterVisibility; }
            set
            {
                _FilterVisibility = value;
                NotifyOfPropertyChange(() => FilterVisibility);
            }
        }

        public string _word;
        public string Word
        {
            get { return _word; }
            set
            {
                _word = value;
                NotifyOfPropertyChange(() => Word);
            }
        }
        private bool _isDarkMode;
        public bool IsDarkMode
        {
            get { return _isDarkMode; }
            set
            {
                _isDarkMode = value;
                NotifyOfPropertyChange(() => IsDarkMode);
            }
        }


        /// <summary>
        /// LoadDataAsync is started without being awaited. The Hidden visibility below is set once
        /// the load yields at its first pending API call, and the load later overwrites it when it
        /// finishes.
        /// </summary>
        public RemindersViewModel(EndpointFactory endpointFactory, Clinic clinic)
        {
            _endpointFactory = endpointFactory;
            _clinic = clinic;

            ReminderNos = new BindableCollection<string>();
            ReminderNos.Add(Resources.all);
            // i runs from 1 to 4, adding the strings "1", "2", "3" and "4".
            for (int i = 1; i < 5; i++)
            {
                ReminderNos.Add(i.ToString());
            }
            LoadDataAsync();


            ButtonVisibility = Visibility.Hidden;
            FilterVisibility = Visibility.Hidden;
            _isDarkMode = false;

        }

        /// <summary>
        /// Any failure in the sequence is reported through ExceptionHelper, and the lists set
        /// before the failure are kept.
        /// </summary>
        public async Task LoadDataAsync()
        {
            try
            {
                // get ReminderSettingss
                List<ReminderSettings> RemiderSettings = await _endpointFactory.ReminderEndpoint.GetReminderSettingssByClinic(_clinic.IdClinic);
                ReminderSettings = new BindableCollection<ReminderSettings>(RemiderSettings);


                List<Invoice> invoices = await _endpointFactory.InvoiceEndpoint.GetInvoicesForReminder(_clinic.IdClinic);
                InvoicesOrig = new BindableCollection<Invoice>(invoices);

                // Each invoice is mapped into its display row, and the id is carried over so that
                // later steps can match rows back to raw invoices.
                List<InvoiceCTE> invoicesCTE = InvoicesOrig.Select(item => MapperInvoiceToInvoiceCTE.MapInvoiceToInvoiceCTE(item)).ToList();
                InvoicesCTEOrig = new BindableCollection<InvoiceCTE>(invoicesCTE);
                Invoices = new BindableCollection<InvoiceCTE>(InvoicesCTEOrig.Take(20));
                SelectInvoices = new BindableCollection<InvoiceCTE>();
                // Both the send buttons and the filter are shown only when at least one invoice is
                // due.
                if (Invoices.Count > 0)
                {
                    ButtonVisibility = Visibility.Visible;
                    FilterVisibility = Visibility.Visible;
                }
                else
                {
                    ButtonVisibility = Visibility.Hidden;
                    FilterVisibility = Visibility.Hidden;
                }
                // Resets the filter to "all" so that Filter starts without a reminder-number
                // restriction.
                SelectReminderNo = ReminderNos[0];


                //Textplaceholder to SharedData
                if (SharedData.TextPlaceHolders.Count < 1)
                {
                    // Placeholders are fetched once and kept in SharedData for later screens. A
                    // clinic without a language id uses language 2.
                    SharedData.TextPlaceHolders = new BindableCollection<TextPlaceHolder>
                    (await _endpointFactory.MessagesEndPoint.GetTextPlaceHoldersTranslated(_clinic.IdLanugage ?? 2)).ToList();
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ErrorHandling(ex, Resources.loadDataForRemindersFault);
            }
        }

        public void DataGridLoaded(DataGrid dg)
        {
            DataGrid = dg;
        }

        /// <summary>
        /// Refresh makes the grid redraw rows whose IsSelected flag was changed in place.
        /// </summary>
        public void ReloadGrid()
        {
            _Invoices.Refresh();
        }

        /// <summary>
        /// Only the currently displayed rows are ticked, so rows hidden by a filter stay
        /// unselected.
        /// </summary>
        public void SelectAllChecked()
        {
            foreach (InvoiceCTE i in Invoices)
            {
                i.IsSelected = true;
            }
            ReloadGrid();
            _allSelected = true;
        }
        public void SelectAllUnchecked()
        {
            foreach (InvoiceCTE i in Invoices)
            {
                i.IsSelected = false;
            }
            ReloadGrid();
            _allSelected = false;
        }

        /// <summary>
        /// async void, so the caller can't await it. IsDarkMode is true from the start until the
        /// end, including when the user declines the confirmation.
        /// </summary>
        public async void SMSSelected()
        {
            IsDarkMode = true;
            SelectInvoices = new BindableCollection<InvoiceCTE>(Invoices.Where(x => x.IsSelected));
            if (ReminderHelper.ReminderSendingSMSConfirmation(SelectInvoices.Count))
            {
                try
                {
                    // The confirmation dialog is shown even for zero selected rows, but nothing is
                    // sent unless at least one row is ticked.
                    if (_SelectInvoices.Count() > 0)
                    {
                        SmsMessage sms = new SmsMessage();

                        //get ClinicMessageStandarText
                        sms.IdClinic = _clinic.IdClinic;
                        // get StCliMessage Type 1 (SMS) Cat 4 (Reminder)
                        List<ClinicMessageStandardText> list = await _endpointFactory.MessagesEndPoint
                           .GetClinicMessageStandardTextByTypeAndCategory(_clinic.IdClinic, (int)Enums.MessageTypes.Sms, (int)Enums.MessageCategory.Reminder);
                        // The SMS text for every recipient comes from the first stored SMS
                        // reminder text of the clinic. Its placeholders are filled for each
                        // invoice below.
                        string MessageText = list.FirstOrDefault().Text;
                        
                        // One SmsMessage object is reused, with Text and To overwritten for each
                        // invoice.
                        foreach (InvoiceCTE invoiceCTE in SelectInvoices)
                        {
                            Invoice invoice = InvoicesOrig.FirstOrDefault(x => x.IdInvoice == invoiceCTE.IdInvoice);
                            // Skips invoices whose next reminder level has no setting. For
                            // example, an invoice at ReminderNo 4, with settings defined only for
                            // levels 1 to 4, gets no SMS.
                            if (ReminderSettings.FirstOrDefault(x => x.No == invoice.ReminderNo + 1) == null)
                                continue;
                            // Placeholders are always filled from the invoice's own person, even
                            // when the message goes to the guarantor.
                            List<object> data = new List<object> {invoice.Person};
                            sms.Text = PlaceHolderHelper.ReplacePlaceHolders(MessageText, data);

                            // Recipient type 1 sends to the invoice's person, and type 2 sends to
                            // the guarantor loaded by id. Any other value, or a type 2 invoice
                            // without a guarantor, sends nothing.
                            switch (invoice.IdRecipientType)
                            {
                                case 1:
                                    await SendSMSIfPersonHasMobilePhoneNumber(sms, invoice.Person, invoice);
                                    break;

                                case 2:
                                    if(invoice.IdPersonGuarantor != null)
                                    {
                                        Person p = await _endpointFactory.PersonEndpoint
                                        .GetPersonById(invoice.IdPersonGuarantor);
                                        await SendSMSIfPersonHasMobilePhoneNumber(sms, p, invoice);

                                    }
                                    break;

                            }

                        }                        
                    }
                        
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ErrorHandling(ex, Resources.errorOnSendingReminders);
                }
            }
            IsDarkMode = false;
        }

        /// <summary>
        /// Validates the person's Phone1 against their country and, if it is valid, sends the SMS,
        /// records the reminder and shows a confirmation. An invalid number only shows a notice.
        /// </summary>
        private async Task SendSMSIfPersonHasMobilePhoneNumber(SmsMessage sms, Person person, Invoice invoice)
        {
            // Send SMS
            var userSelectedCountry =
            SharedData.Countries.FirstOrDefault(x => x.IdCountry == person.IdCountry)?.Code2Letters;

            // Used when the person's country is not found in SharedData.Countries or has no
            // two-letter code.
            string country = "CH";

            if (userSelectedCountry != null)
            {
                country = userSelectedCountry;
            }
                    
            if (PhoneNumberUtils
            .CheckIfValidMobileNumberWithCountryCode(person.Phone1, country))
            {
                // Leading zeros are dropped before the prefix is joined. For example, prefix "+41"
                // and Phone1 "0761" give "+41761", the same form CreateReminder stores.
                sms.To = person.PrefixPhone1 + person.Phone1.TrimStart('0');
                // The reminder is recorded only after TrySendSms reports success, so a failed send
                // leaves the invoice in the list.
                if (await MessageHelper.TrySendSms(_endpointFactory, person, sms))
                {
                    await ReminderSent(invoice, "SMS", person, null);
                    DisplayInfoHelper.ShowInfoMessage(Resources.smsSend, Resources.smsSentTo + " " + person.FirstName + " " + person.LastName);

                }                        
            }
            else
            {
                DisplayInfoHelper.ShowInfoMessage(Resources.notPossibleToSendMessage, Resources.noMobilePhoneNumberFor + person.FirstName + " " + person.LastName);
            }

        }

        /// <summary>
        /// Assumes the sender is a TextBox.
        /// </summary>
        public void FocusTextBox(object sender, EventArgs args)
        {
            (sender as TextBox).Focus();
        } 

        /// <summary>
        /// Follows the same flow as SMSSelected, but sends email. This path has no check that the
        /// next reminder level has a setting.
        /// </summary>
        public async void EmailSelected()
        {
            IsDarkMode = true;
            SelectInvoices = new BindableCollection<InvoiceCTE>(Invoices.Where(x => x.IsSelected));

            if (ReminderHelper.ReminderSendingEmailConfirmation(SelectInvoices.Count))
            {
                try
                {
                    if (SelectInvoices.Count() > 0)
                    {
                        EmailMessage email = new EmailMessage();

                        EmailSettings emailSetting = await _endpointFactory.MessagesEndPoint
                           .GetEmailSettingsByClinic(_clinic.IdClinic);

                        foreach (InvoiceCTE invoiceCTE in SelectInvoices)
                        {
                            Invoice invoice = InvoicesOrig.FirstOrDefault(x => x.IdInvoice == invoiceCTE.IdInvoice);

                            // Subject, body and clinic id are rebuilt on the shared EmailMessage
                            // for each invoice before recipient and send.
                            email.Subject = Resources.reminderFrom + " " + _clinic.Name;
                            ReminderSettings reminderSetting = ReminderSettings.FirstOrDefault(x => x.No == invoice.ReminderNo + 1);
                            // The body joins the next level's title, main text and closing text
                            // with line breaks.
                            email.HTMLBody = reminderSetting.TitleText + Environment.NewLine + reminderSetting.Text + Environment.NewLine + reminderSetting.FinalText;

                            email.IdClinic = _clinic.IdClinic;

                            switch (invoice.IdRecipientType)
                            {
                                case 1:
                                    await SendEmailIfPersonHasMailAddress(email, invoice.Person, invoice);
                                    break;

                                case 2:
                                    if (invoice.IdPersonGuarantor != null)
                                    {
                                        Person p = await _endpointFactory.PersonEndpoint
                                        .GetPersonById(invoice.IdPersonGuarantor);
                                        await SendEmailIfPersonHasMailAddress(email, p, invoice);

                                    }
                                    break;
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ErrorHandling(ex, Resources.errorOnSendingReminders);
                }
            }
            IsDarkMode = false;
        }

        public bool IsValidEmailFormat(string email)
        {
            //    ^[^@\s]+ = Anything except '@' and whitespace
            //    " @ " = Exactly one '@'
            //    " \. " = Must be at least one '.'
            //    " $ " = Until the end of the test string

            string val = @"^[^@\s]+@[^@\s]+\.[^@\s]+$";

            try
            {
                // Check if the email is null or empty
                if (string.IsNullOrEmpty(email))
                {
                    return false;
                }
                // Use RegexOptions.IgnoreCase to ignore case sensitivity
                return Regex.IsMatch(email, val, RegexOptions.IgnoreCase, TimeSpan.FromMilliseconds(250)); // Timeout after 250ms
            }
            catch (RegexMatchTimeoutException)
            {
                // Handle regex timeout exception
                return false;
            }
        }

        /// <summary>
        /// Unlike the SMS path, this shows the success message before recording the reminder. An
        /// invalid address opens a modal information window that blocks the send loop until it is
        /// closed.
        /// </summary>
        private async Task SendEmailIfPersonHasMailAddress(EmailMessage email, Person person, Invoice invoice)
        {
            if (IsValidEmailFormat(person.Email))
            {
                email.To = person.Email;
                if (await MessageHelper.TrySendEmail(_endpointFactory, person, email))
                {
                    DisplayInfoHelper.ShowInfoMessage(Resources.emailSent, Resources.emailSentTo + " " + person.FirstName + " " + person.LastName);
                    await ReminderSent(invoice, "Email", person, null);
                }                   
            }
            else
            {
                InfoView window = new InfoView();

                InfoViewModel infoViewModel = new InfoViewModel(Resources.notPossibleToSendMessage, Resources.noEmailFor + person.FirstName + " " + person.LastName);
                // Binds the view model to the window by Caliburn convention so the dialog shows
                // its title and text.
                ViewModelBinder.Bind(infoViewModel, window, null);

                window.ShowDialog();
            }
        }

        public async Task LetterSelected()
        {
            IsDarkMode = true;
            SelectInvoices = new BindableCollection<InvoiceCTE>(Invoices.Where(x => x.IsSelected));

            // Letters are not sent from here; each selected invoice is only recorded as reminded
            // and booked. An exception ends the loop part way through and is reported.
            if (ReminderHelper.ReminderSendingLetterConfirmation(SelectInvoices.Count))
            {
                try
                {
                foreach (InvoiceCTE invoiceCTE in SelectInvoices)
                {
                    Invoice invoice = InvoicesOrig.FirstOrDefault(x => x.IdInvoice == invoiceCTE.IdInvoice);
                    // Recipient type 1 records the letter against the invoice's person, and type 2
                    // against the guarantor loaded by id. Other types record nothing.
                    switch (invoice.IdRecipientType)
                    {
                        case 1:
                            await ReminderSent(invoice, "Letter", invoice.Person, null);
                            break;

                        case 2:
                            if (invoice.IdPersonGuarantor != null)
                            {
                                Person p = await _endpointFactory.PersonEndpoint
                                .GetPersonById(invoice.IdPersonGuarantor);
                                await ReminderSent(invoice, "Letter", p, null);

                            }
                            break;
                    }
                }
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ErrorHandling(ex, Resources.errorOnSendingReminders);
                }
            }
            IsDarkMode = false;
        }

        /// <summary>
        /// Records the reminder first, then books its cost, then drops the invoice from the raw
        /// list and the grid. CreateBooking has already removed it and refiltered when the booking
        /// succeeded, so the removals here also cover an unsuccessful booking.
        /// </summary>
        public async Task ReminderSent(Invoice invoice, string notType, Person person, ClinicAcceptorCompany cac)
        {
            Reminder reminder = await CreateReminder(invoice, notType, person, cac);
            await CreateBooking(invoice, reminder);
            InvoicesOrig.Remove(invoice);
            // If Filter has already removed the row, FirstOrDefault returns null and Remove
            // changes nothing.
            Invoices.Remove(Invoices.FirstOrDefault(x => x.IdInvoice == invoice.IdInvoice));

        }

        /// <summary>
        /// Builds a reminder booking from the invoice's calculation model and the new reminder
        /// cost, under the name of the REMINDER booking case. First throws if
        /// SharedData.BookingCases has no such case.
        /// </summary>
        private async Task CreateBooking(Invoice invoice, Reminder rem)
        {
            //Create and save Booking.
            Booking boo = BookingMapper.MapToApiResponse
             (SharedData.BookingFactory.BookingReminder(InvoiceMapper
             .MapToCalcModel(invoice), rem.NewReminderCost, SharedData.BookingCases
             .First(b => b.IdBookingCase == (int)Enums.BookingCase.REMINDER).Name));

            // The API inserts the booking and updates the invoice together, and a null result is
            // treated as not booked.
            boo = await _endpointFactory.BookingEndpoint.InsertBookingAndUpdateInvoice(boo);

            if (boo != null)
            {
                InvoicesOrig.Remove(invoice);
                InvoicesCTEOrig.Remove(InvoicesCTEOrig.FirstOrDefault(x => x.IdInvoice == invoice.IdInvoice));
                // Rebuilds the grid from the reduced mapped list while keeping the current
                // reminder number and name filters.
                Filter();
            }
        }

        /// <summary>
        /// Builds the reminder for the next level, stores it through the API and returns the
        /// locally built object.
        /// </summary>
        private async Task<Reminder> CreateReminder(Invoice invoice, string notType, Person person, ClinicAcceptorCompany cac)
        {
            Reminder rem = new Reminder();

            rem.IdInvoice = invoice.IdInvoice;
            rem.ReminderNo = invoice.ReminderNo + 1;
            rem.ReminderDate = DateTime.Now;
            rem.ReminderCost = invoice.ReminderCost;
            rem.PPCost = invoice.PPCost;
            // Price of the next level's setting. For example, an invoice at ReminderNo 1 takes the
            // price of the setting with No 2.
            rem.NewReminderCost = _reminderSettings.FirstOrDefault(x => x.No == rem.ReminderNo).Price;
            rem.NotificationType = notType;
            rem.InvoiceRemain = invoice.Remain;
            // SMS stores the formatted phone and Email stores the address. Any other type, such as
            // "Letter", stores the postal address of the person, or of the acceptor company when
            // there is no person.
            switch (notType)
            {
                case "SMS":
                    rem.Phone = person.PrefixPhone1 + person.Phone1.TrimStart('0');
                    break;
                case "Email":
                    rem.Email = person.Email;
                    break;
                default:
                    if (person != null)
                    {
                        rem.PLC = person.PLC;
                        rem.Address = person.Address;
                        rem.City = person.City;
                        rem.Country = person.IdCountry;
                    }

                    else if (cac != null)
                    {
                        rem.PLC = cac.PLC;
                        rem.Address = cac.Address;
                        rem.City = cac.City;
                        rem.Country = cac.IdCountry;
                    }
                    break;

            }
            await _endpointFactory.ReminderEndpoint.InsertReminder(rem);
            return rem;
        }

        /// <summary>
        /// Does nothing to the list before the first load has set Invoices. Filters are applied in
        /// sequence to a fresh copy of the full mapped list.
        /// </summary>
        public void Filter()
        {
            try
            {
                if (Invoices != null)
                {
                    Invoices = new BindableCollection<InvoiceCTE>(InvoicesCTEOrig);
                    if (SelectReminderNo != Resources.all)
                    {
                        // For example, choosing "2" keeps only rows whose ReminderNo is 2, and
                        // "all" skips this step.
                        Invoices = new BindableCollection<InvoiceCTE>(Invoices.Where(x => x.ReminderNo == Convert.ToInt32(_SelectReminderNo)));
                    }
                    if (Word != null)
                    {
                        // Case-insensitive substring match on first or last name. An empty Word
                        // keeps every row, because every string contains "".
                        Invoices = new BindableCollection<InvoiceCTE>(Invoices.Where(x => x.FirstName.ToLower().Contains(Word.ToLower()) || x.LastName.ToLower().Contains(Word.ToLower())));
                    }

                }
                // Only the send buttons follow the result, and the filter stays visible so an
                // empty result can be changed.
                if (Invoices != null && Invoices.Count > 0)
                {
                    ButtonVisibility = Visibility.Visible;
                }
                else
                {
                    ButtonVisibility = Visibility.Hidden;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ErrorHandling(ex, Resources.filterFault);
            }
        }

        public void Close()
        {
            // Closing is started and not awaited.
            TryCloseAsync(false);
        }
    }
}

/*
 * Lets the user enter a payment against an invoice, preview its effect and then book it. The
 * constructor starts fetching the invoice and its booking details, and WindowLoaded creates the
 * Payment being edited. Payment methods are shown in a ListView whose items are built in code, and
 * clicking one sets SelectedMethod. BtnCalculateClicked asks the invoice endpoint for a
 * PaymentInstruction and swaps Invoice and InvoiceBookingDetails for their state after payment,
 * and BtnResetClicked reloads them from the invoice first passed in. Save checks the amount, reads
 * the date from DateString, sends the payment and closes the screen.
 */
using Caliburn.Micro;
using InvoiceBookingDetails = CalculationsService.CalcModel.InvoiceBookingDetails;
using PaymentInstruction = CalculationsService.CalcModel.PaymentInstruction;
using SELRELIA.CommonViews.Common;
using SELRELIA.Library.Api;
using SELRELIA.Library.Classes;
using SELRELIA.Library.Utils;
using SELRELIA.Treatments.Views;
using PelleZo.ApiResponse;
using PelleZo.Mapper;
using MaterialDesignThemes.Wpf;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace SELRELIA.Treatments.ViewModels
{
    public class EnterPaymentViewModel : Screen
    {
        #region Fields
        /// <summary>
        /// Every server call in this screen goes through the invoice endpoint of this factory.
        /// </summary>
        private EndpointFactory _endpointFactory;

        public bool IsCalendarOpen
        {
            get { return _IsCalendarOpen; }
            set
            {
                _IsCalendarOpen = value;
                NotifyOfPropertyChange(() => IsCalendarOpen);
            }
        }

        public Calendar CalendarDateOn
        {
            get { return _CalendarDateOn; }
            set { _CalendarDateOn = value; NotifyOfPropertyChange(() => CalendarDateOn); }
        }

        public bool IsBorderRed
        {
            get { return _isBorderRed; }
            set { _isBorderRed = value; NotifyOfPropertyChange(() => IsBorderRed); }
        }

        /// <summary>
        /// Any colour other than light blue sets IsBorderRed to true. The Color values are
        /// compared, not the brush objects, because a new brush is never the same reference as
        /// another one.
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

        /// <summary>
        /// Length picks the border colour. 8 or 10 characters are parsed with DateTime.TryParse
        /// under the current culture, so "01.02.2024" (10 characters) is light blue only if that
        /// culture reads dotted dates. Other non-empty lengths of 9 or less are red, and null or
        /// empty is light blue. Longer strings leave the border unchanged unless they are all
        /// whitespace.
        /// </summary>
        public string DateString
        {
            get { return _dateString; }
            set
            {
                _dateString = value;
                if (!string.IsNullOrEmpty(value) && (value.Length == 8 || value.Length == 10))
                {
                    // DateString already returns the new value here because the field was assigned
                    // above.
                    DateBorder = DateTime.TryParse(DateString, out var res) ? new SolidColorBrush(Colors.LightBlue) : new SolidColorBrush(Colors.Red);
                }
                else if (!string.IsNullOrEmpty(value) && ((value.Length < 8) || value.Length == 9))
                {
                    DateBorder = new SolidColorBrush(Colors.Red);
                }
                else if (string.IsNullOrWhiteSpace(value))
                {
                    DateBorder = new SolidColorBrush(Colors.LightBlue);
                }
                NotifyOfPropertyChange(() => DateString);
            }
        }

        public PaymentInstruction PaymentInstruction
        {
            get { return _paymentInstruction; }
            set { _paymentInstruction = value; NotifyOfPropertyChange(() => PaymentInstruction); }
        }

        string _dateString = "";
        private SolidColorBrush _dateBorder = new SolidColorBrush(Colors.LightBlue);
        /// <summary>
        /// This limit is passed to both the preview calculation and the final PayInvoice call, so
        /// both work with the same tolerance.
        /// </summary>
        decimal differenceLimit = 10;

        #endregion
        #region Ctor
        /// <summary>
        /// LoadInvoice is started but not awaited, so the constructor returns before Invoice and
        /// InvoiceBookingDetails are filled. ClinicBookingAccounts holds the active button accounts
        /// shown as methods. ClinicBookingAccounts1 holds account type 3 or non-button type 2 and
        /// is not filtered on IsActive.
        /// </summary>
        public EnterPaymentViewModel(EndpointFactory ef, Invoice invoice)
        {
            _endpointFactory = ef;
            originalInvoice = invoice;
            Person = invoice.Person;
            LoadInvoice(invoice);

            ClinicBookingAccounts = SELRELIA.Library.Classes.SharedData.ClinicBookingAccounts.Where(c => c.AccountCode.IsButton && c.IsActive == true).ToList();
            ClinicBookingAccounts1 = SELRELIA.Library.Classes.SharedData.ClinicBookingAccounts.Where(c => (c.AccountCode.IdAccountType == 3 || ((c.AccountCode.IdAccountType == 2) && !c.AccountCode.IsButton))).ToList();
        }
        /// <summary>
        /// Fetches the invoice again by id rather than using the object passed in, then fetches
        /// booking details by the fetched invoice's id. Once both have arrived it formats Payment's
        /// date into DateString as dd.MM.yyyy. Errors are reported through ExceptionHelper and are
        /// not rethrown, so callers that await it carry on.
        /// </summary>
        private async Task LoadInvoice(Invoice invoice)
        {
            try
            {
                Invoice = await _endpointFactory.InvoiceEndpoint.GetInvoiceById(invoice.IdInvoice);
                InvoiceBookingDetails = await _endpointFactory.InvoiceEndpoint.GetBookingDetails(Invoice.IdInvoice);
                DateTime paymentDate = Payment.PaymentDate;
                DateString = Payment.PaymentDate.ToString("dd.MM.yyyy");
                return;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ErrorHandling(ex, "Load invoice and booking details error");
            }
        }
        #endregion
        #region Properties
        public ListView PaymentMethodListView { get; private set; }
        public ListView PaymentMethodListView1 { get; private set; }
        public List<ClinicBookingAccount> ClinicBookingAccounts { get; set; }
        public List<ClinicBookingAccount> ClinicBookingAccounts1 { get; set; }
        public ClinicBookingAccount SelectedMethod
        {
            get
            { return _selectedMethod; }
            set { _selectedMethod = value; NotifyOfPropertyChange(() => SelectedMethod); }
        }
        public ClinicBookingAccount SelectedMethod1
        {
            get
            { return _selectedMethod1; }
            set { _selectedMethod1 = value; NotifyOfPropertyChange(() => SelectedMethod1); }
        }
        public Invoice Invoice
        {
            get { return _invoice; }
            set
            {
                _invoice = value;
                NotifyOfPropertyChange(() => Invoice);
            }
        }
        public Payment Payment
        {
            get { return _payment; }
            set
            {
                _payment = value;
                NotifyOfPropertyChange(() => Payment);
            }
        }

        public InvoiceBookingDetails InvoiceBookingDetails
        {
            get { return _invoiceBookingDetails; }
            set { _invoiceBookingDetails = value; NotifyOfPropertyChange(() => InvoiceBookingDetails); }
        }
        public Person Person { get; set; }
        #endregion
        #region Private Fields
        private Invoice _invoice;
        private bool _IsCalendarOpen;
        private Calendar _CalendarDateOn;
        private bool _isBorderRed;
        private Invoice originalInvoice;
        private Payment _payment;
        private ClinicBookingAccount _selectedMethod;
        private ClinicBookingAccount _selectedMethod1;
        private TextBox _amountTextBox;
        private PaymentInstruction _paymentInstruction;
        private InvoiceBookingDetails _invoiceBookingDetails;
        #endregion  

        /// <summary>
        /// The first button account becomes the default method; First throws on an empty list, and
        /// that is reported below. The new Payment starts at amount 0, dated now, as an advance
        /// payment with no invoice id.
        /// </summary>
        public async Task WindowLoaded()
        {
            try
            {
                SelectedMethod = ClinicBookingAccounts.First();

                Payment = new Payment()
                {
                    EntryDate = DateTime.Now,
                    PaymentAmount = 0,
                    IdAccountCode = SelectedMethod.IdAccountCode,
                    IdPerson = Person.IdPerson,
                    IdClinic = SharedData.SelectedClinic.IdClinic,
                    IdInvoice = null,
                    IsPaymentInAdvance = true,
                    PaymentDate = DateTime.Now,
                    Text = ""
                };
            }
            catch (Exception ex)
            {
                ExceptionHelper.ErrorHandling(ex, "Load Invoice Booking Details failed");
            }
        }
        /// <summary>
        /// Only the first load stores the ListView and builds its items. Later load events return
        /// early, so the list is not rebuilt.
        /// </summary>
        public async Task StatusMenuLoaded(object sender, EventArgs args)
        {
            try
            {
                if (PaymentMethodListView != null) return;
                PaymentMethodListView = sender as ListView;
                await LoadStatuses();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ShowErrorView(ex);
            }
        }
        /// <summary>
        /// Each item's DataContext is its account, which is how the click handler gets the account
        /// back. If SelectedMethod has IdAccountCode 0, the first account takes its place.
        /// Otherwise the item whose code matches is chosen, and SelectedMethod is replaced by the
        /// list's own instance of that account.
        /// </summary>
        public async Task LoadStatuses()
        {
            try
            {
                PaymentMethodListView.Items.Clear();
                bool first = true;
                ListViewItem listViewSelItem = null;
                foreach (var status in ClinicBookingAccounts)
                {
                    ListViewItem listViewItem = new ListViewItem();

                    if (first)
                    {
                        first = false;
                        if (SelectedMethod.IdAccountCode == 0)
                        {
                            SelectedMethod = status;
                            listViewSelItem = listViewItem;
                        }
                    }

                    if (SelectedMethod != null && status.IdAccountCode == SelectedMethod.IdAccountCode)
                    {

                        SelectedMethod = status;
                        listViewSelItem = listViewItem;
                    }

                    listViewItem.DataContext = status;
                    listViewItem.Margin = new Thickness(1,2,1,1);

                    WrapPanel wrapPanel = new WrapPanel();
                    wrapPanel.Orientation = System.Windows.Controls.Orientation.Horizontal;

                    TextBlock textBlock = new TextBlock();
                    textBlock.Text = status.ButtonName;
                    textBlock.Margin = new Thickness(0,2,0,2);
                    textBlock.VerticalAlignment = VerticalAlignment.Center;
                    textBlock.TextAlignment = TextAlignment.Center;
                    textBlock.Width = 90;
                    textBlock.Height = 18;

                    wrapPanel.Children.Add(textBlock);
                    listViewItem.Content = wrapPanel;

                    // The item style is looked up in the attached view's resources, so this needs
                    // the view to be an EnterPaymentView that defines ListViewItemColumnNoStyle.
                    var cellStyle = (GetView() as EnterPaymentView).Resources["ListViewItemColumnNoStyle"] as Style;
                    listViewItem.Style = cellStyle;
                    PaymentMethodListView.Items.Add(listViewItem);
                }
                // With no selected method, the first account and the first item are chosen. If the
                // accounts list is empty, Items[0] throws and the catch reports it.
                if (SelectedMethod == null)
                {
                    SelectedMethod = ClinicBookingAccounts.FirstOrDefault();
                    PaymentMethodListView.SelectedItem = PaymentMethodListView.Items[0];
                }
                else
                {
                    PaymentMethodListView.SelectedItem = listViewSelItem;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ShowErrorView(ex);
            }
        }
        /// <summary>
        /// Runs on mouse-up, after the ListView has updated its SelectedItem. The reference check
        /// avoids setting the same account again and raising a needless change notification.
        /// </summary>
        public async Task ListViewStatus_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                var item = (sender as ListView).SelectedItem;
                if (item != null)
                {
                    var currentItem = item as ListViewItem;
                    if (SelectedMethod != (currentItem.DataContext as ClinicBookingAccount))
                    {
                        SelectedMethod = currentItem.DataContext as ClinicBookingAccount;
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ShowErrorView(ex);
            }
        }
        /// <summary>
        /// Builds the text as it would read after this keystroke by inserting e.Text at the caret,
        /// then passes it to IsTextAllowedDecimal. Setting Handled to true stops WPF from adding
        /// the typed text.
        /// </summary>
        public void PreviewTextInputDecimal(object sender, TextCompositionEventArgs e)
        {
            e.Handled = TextBoxFormatting.IsTextAllowedDecimal((sender as TextBox).Text.Insert((sender as TextBox).SelectionStart, e.Text));
        }
        public void AmountChanged()
        {
        }
        /// <summary>
        /// Keeps the text box so that SelectAmount can focus it later; SelectAmount needs this
        /// event to have run first.
        /// </summary>
        public void AmountTBLoaded(object sender, EventArgs args)
        {
            _amountTextBox = sender as TextBox;
            SelectAmount();
        }
        /// <summary>
        /// Focuses the amount box and selects its whole text, so the next typed value replaces the
        /// old one.
        /// </summary>
        public void SelectAmount()
        {
            _amountTextBox.Focus();
            _amountTextBox.SelectAll();
        }
        /// <summary>
        /// Previews the payment without booking it. The instruction's IBDAfterPayment becomes the
        /// shown booking details, and its invoice is mapped back to the API Invoice type. Because
        /// Invoice is replaced, a later Save sends this calculated invoice.
        /// </summary>
        public async void BtnCalculateClicked()
        {
            try
            {
                Payment.IdAccountCode = SelectedMethod.IdAccountCode;
                PaymentInstruction = await _endpointFactory.InvoiceEndpoint.GetPaymentInstruction(Invoice, Payment.PaymentAmount, differenceLimit);
                InvoiceBookingDetails = PaymentInstruction.IBDAfterPayment;
                Invoice mapped = InvoiceMapper.MapToApiResponse(InvoiceBookingDetails.Invoice);
                //We need to preserve OriginalInvoice properties that calculation service did not process
                mapped.IdInvoice = Invoice.IdInvoice;
                Invoice = mapped;
                NotifyOfPropertyChange(() => Invoice);
                NotifyOfPropertyChange(() => InvoiceBookingDetails);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ErrorHandling(ex, "Enter payment for invoice failed.");
            }
        }
        /// <summary>
        /// Sets the amount to zero and clears the instruction, then reloads from originalInvoice,
        /// which throws away any calculated preview. The reload also resets DateString to the
        /// Payment's date. The amount box is selected again after the reload's awaits.
        /// </summary>
        public async void BtnResetClicked()
        {
            try
            {
                SelectAmount();
                Payment.PaymentAmount = 0;
                PaymentInstruction = null;
                await LoadInvoice(originalInvoice);
                NotifyOfPropertyChange(() => Payment);
                SelectAmount();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ErrorHandling(ex, "Enter payment for invoice failed.");
            }
        }

        /// <summary>
        /// The amount must be strictly positive, so 0 or a negative amount fails.
        /// </summary>
        public bool IsDataValid()
        {
            return Payment != null && Payment.PaymentAmount > 0;
        }

        /// <summary>
        /// Invalid data shows a short error message and sends nothing.
        /// </summary>
        public async void Save()
        {
            try
            {
                if (!IsDataValid())
                {
                    DisplayInfoHelper.ShowShortInfoMessage(Translations.Resources.amountYouEnteredIsNotValid, true, InfoType.Error);
                    return;
                }

                // The date is read from DateString at save time, so the text typed or picked
                // overrides the date set in WindowLoaded. If ParseDate gives no value, Value
                // throws and the catch reports it.
                Payment.PaymentDate = DateManager.ParseDate(DateString).Value;
                // The shared flag is set before the call so that other parts of the program can
                // tell this change was made here.
                SharedData.treatmentChangedSelfSource = true;
                // The method is copied again here because it may have changed since Calculate was
                // pressed.
                Payment.IdAccountCode = SelectedMethod.IdAccountCode;
                
                var result = await _endpointFactory.InvoiceEndpoint.PayInvoice(Invoice, Payment.PaymentAmount, Payment.IdAccountCode, differenceLimit, Payment.Text);
                // The screen closes with true only after PayInvoice has returned without throwing.
                TryCloseAsync(true);
                return;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ErrorHandling(ex, "Enter payment for invoice failed.");
            }
        }

        /// <summary>
        /// Closes with false, so nothing is booked.
        /// </summary>
        public void Close()
        {
            TryCloseAsync(false);
        }

        /// <summary>
        /// Each call flips the popup between open and closed.
        /// </summary>
        public void OpenCalendar()
        {
            IsCalendarOpen = !IsCalendarOpen;
        }
        public void CalendarLoaded(object sender, EventArgs args)
        {
            CalendarDateOn = sender as Calendar;
        }
        /// <summary>
        /// With no selected date, DateString becomes null; the setter then takes its null-or-empty
        /// branch and the border turns light blue.
        /// </summary>
        public async void SelectedDatesChanged()
        {
            IsCalendarOpen = false;
            DateString = CalendarDateOn.SelectedDate?.ToString("dd.MM.yyyy") ?? null;
        }
        /// <summary>
        /// Puts today's date into the date text in the dd.MM.yyyy format used elsewhere and closes
        /// the calendar.
        /// </summary>
        public void ResetCalendar()
        {
            DateString = DateTime.Today.ToString("dd.MM.yyyy");
            IsCalendarOpen = false;
        }
    }
}

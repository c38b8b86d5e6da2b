/*
 * A dialog for recording an advance payment for one person at the selected clinic. The constructor
 * takes the person and the active button-type booking accounts; WindowLoaded then builds a Payment
 * dated today, using the first account. StatusMenuLoaded and LoadStatuses fill the method list in
 * code, and the click handler keeps SelectedMethod in step with it. The date is typed into
 * DateString or picked from the calendar popup, and its validity is shown through DateBorder and
 * IsBorderRed. Save parses that date, copies the chosen account onto the Payment, sends it through
 * the payment endpoint and closes the dialog with a true result.
 */
using Caliburn.Micro;
using SELRELIA.Library.Api;
using SELRELIA.Library.Classes;
using SELRELIA.Library.Utils;
using PelleZo;
using PelleZo.ApiRequest;
using PelleZo.ApiResponse;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using SELRELIA.CommonViews.Common;
using SELRELIA.Translations;
using Microsoft.IdentityModel.Tokens;
using System.Runtime.CompilerServices;

namespace SELRELIA.Treatments.ViewModels
{
    public class AddPrepaymentViewModel : Screen
    {
        string _dateString = "";
        private User _currentUser;
        public EndpointFactory _endpointFactory;
        private Payment _payment;
        private ClinicBookingAccount _selectedMethod;
        private TextBox _amountTextBox;
        private Person _person;
        private SolidColorBrush _dateBorder = new SolidColorBrush(Colors.LightBlue);
        private bool _IsCalendarOpen;
        private Calendar _CalendarDateOn;
        private bool _isBorderRed;

        public ListView PaymentMethodListView { get; private set; }
        public List<ClinicBookingAccount> ClinicBookingAccounts { get; set; }
        public ClinicBookingAccount SelectedMethod
        {
            get { return _selectedMethod; }
            set
            {
                _selectedMethod = value;
                NotifyOfPropertyChange(() => SelectedMethod);
            }
        }

        public bool IsCalendarOpen
        {
            get { return _IsCalendarOpen; }
            set { _IsCalendarOpen = value; NotifyOfPropertyChange(() => IsCalendarOpen); }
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

        public SolidColorBrush DateBorder
        {
            get { return _dateBorder; }
            set
            {
                _dateBorder = value;
                // IsBorderRed is derived only by comparing colours, so any brush that is not light
                // blue counts as an error state.
                if (value.Color == new SolidColorBrush(Colors.LightBlue).Color)
                    IsBorderRed = false;
                else
                    IsBorderRed = true;

                NotifyOfPropertyChange(() => DateBorder);
                NotifyOfPropertyChange(() => IsBorderRed);
            }
        }

        public string DateString
        {
            get { return _dateString; }
            set
            {
                _dateString = value;
                // Lengths 8 and 10 are checked with DateTime.TryParse. Shorter entries and length
                // 9 are marked red at once. Empty or null input resets the border, as does
                // whitespace longer than 10. Any other value longer than 10 characters leaves the
                // border as it was. For example, "01.02.2024" has length 10 and goes to TryParse,
                // while "01.02.20" has length 8 and is also parsed.
                if (!value.IsNullOrEmpty() && (value.Length == 8 || value.Length == 10)) //8 numbers (DDMMYYYY) or 8 numbers and 2 dots (DD.MM.YYYY)
                {
                    if (DateTime.TryParse(DateString, out _))
                        DateBorder = new SolidColorBrush(Colors.LightBlue);
                    else
                        DateBorder = new SolidColorBrush(Colors.Red);
                }
                else if (!value.IsNullOrEmpty() && (value.Length < 8 || value.Length == 9)) //partial entry
                {
                    DateBorder = new SolidColorBrush(Colors.Red);
                }
                else if (value == null || value.Trim() == "") //empty 
                {
                    DateBorder = new SolidColorBrush(Colors.LightBlue);
                }

                NotifyOfPropertyChange(() => DateString);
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

        public Person Person
        {
            get { return _person; }
            set
            {
                _person = value;
                NotifyOfPropertyChange(() => Person);
            }
        }

        public AddPrepaymentViewModel(EndpointFactory endpointFactory, Person person)
        {
            _endpointFactory = endpointFactory;
            Person = person;
            // Only accounts that are active and flagged as buttons become payment methods; this
            // list is the source for both the default method and the list view items.
            ClinicBookingAccounts = SharedData.ClinicBookingAccounts.Where(c => c.AccountCode.IsButton && c.IsActive).ToList();

        }

        public async Task WindowLoaded()
        {
            try
            {
                // First() throws if no account qualifies; the catch then reports the failure and
                // Payment stays unset.
                SelectedMethod = ClinicBookingAccounts.First();
                Payment = new Payment
                {
                    EntryDate = DateTime.Now,
                    PaymentAmount = 0,
                    IdAccountCode = SelectedMethod.IdAccountCode,
                    IdPerson = Person.IdPerson,
                    IdClinic = SharedData.SelectedClinic.IdClinic,
                    IdInvoice = null,
                    IsPaymentInAdvance = true,
                    PaymentDate = DateTime.Now,
                    Text = "",
                };
                // The date goes through the DateString setter, so the border is validated against
                // today's date in the same format the calendar writes.
                DateString = Payment.PaymentDate.ToString("dd.MM.yyyy");
            }
            catch (Exception ex)
            {
                ExceptionHelper.ErrorHandling(ex, "Load invoices for person failed");
            }
        }

        public async Task StatusMenuLoaded(object sender, EventArgs args)
        {
            try
            {
                // The guard means the list is built only the first time the list view fires its
                // loaded event.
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
        /// Each ClinicBookingAccount becomes a ListViewItem whose DataContext is the account, so
        /// the click handler can read it back.
        /// </summary>
        public async Task LoadStatuses()
        {
            try
            {
                PaymentMethodListView.Items.Clear();
                var first = true;
                ListViewItem toSelect = null;
                foreach (var status in ClinicBookingAccounts)
                {
                    var listViewItem = new ListViewItem();
                    if (first)
                    {
                        first = false;
                        // This check reads SelectedMethod.IdAccountCode before the null test
                        // below. If no method is set yet, the exception is caught and shown as an
                        // error. An id of 0 makes the first account the selection.
                        if (SelectedMethod.IdAccountCode == 0)
                        {
                            SelectedMethod = status;
                            toSelect = listViewItem;
                        }
                    }
                    if (SelectedMethod != null && status.IdAccountCode == SelectedMethod.IdAccountCode)
                    {
                        // Reassigning to the list's own instance lets the click handler compare
                        // accounts by reference.
                        SelectedMethod = status;
                        toSelect = listViewItem;
                    }
                    listViewItem.DataContext = status;
                    listViewItem.Margin = new System.Windows.Thickness(1, 2, 1, 1);
                    WrapPanel nameSp = new WrapPanel() { Orientation = Orientation.Horizontal };
                    TextBlock txtBox = new TextBlock()
                    {
                        Text = status.ButtonName,
                        Margin = new System.Windows.Thickness(0, 2, 0, 2),
                        VerticalAlignment = VerticalAlignment.Center,
                        TextAlignment = TextAlignment.Center,
                        Width = 90,
                        Height = 18,
                    };
                    nameSp.Children.Add(txtBox);
                    listViewItem.Content = nameSp;

                    // The item style comes from the view's resources, so GetView must return an
                    // AddPrepaymentView with a ListViewItemColumnStyle entry.
                    var listViewItemStyle = (GetView() as Views.AddPrepaymentView).Resources["ListViewItemColumnStyle"] as Style;
                    listViewItem.Style = listViewItemStyle;

                    PaymentMethodListView.Items.Add(listViewItem);
                }

                // Fallback: with no selection, the first account and the first item are chosen,
                // which assumes the list is not empty.
                if (SelectedMethod == null)
                {
                    SelectedMethod = ClinicBookingAccounts.FirstOrDefault();
                    PaymentMethodListView.SelectedItem = PaymentMethodListView.Items[0];
                }

                else
                    PaymentMethodListView.SelectedItem = toSelect;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ShowErrorView(ex);
            }
        }

        public async Task ListViewStatus_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                var item = (sender as ListView).SelectedItem;
                if (item != null)
                {
                    var lbp = item as ListViewItem;
                    var selectedStatus = lbp.DataContext as ClinicBookingAccount;
                    // The comparison is by reference; it works because LoadStatuses reassigns
                    // SelectedMethod to the same instances used as DataContext.
                    if (SelectedMethod != selectedStatus)
                        SelectedMethod = lbp.DataContext as ClinicBookingAccount;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ShowErrorView(ex);
            }
        }

        public void PreviewTextInputDecimal(object sender, TextCompositionEventArgs e)
        {
            // The text is rebuilt as it would look after inserting the keystroke at the caret.
            // Setting Handled to true stops WPF from inserting it, so input is rejected whenever
            // the helper returns true.
            e.Handled = TextBoxFormatting.IsTextAllowedDecimal((sender as TextBox).Text.Insert((sender as TextBox).SelectionStart, e.Text));
        }

        public void AmountChanged()
        {
        }

        public async Task Save()
        {
            try
            {
                // ParseDate returns a nullable. Calling .Value on a null result throws, so the
                // catch runs and nothing is sent.
                Payment.PaymentDate = DateManager.ParseDate(DateString).Value;
                // The flag is set before the insert call and stays set even if the insert fails.
                SharedData.treatmentChangedSelfSource = true;
                // The account is copied at save time because the user may have picked another
                // method after WindowLoaded built the Payment.
                Payment.IdAccountCode = SelectedMethod.IdAccountCode;
                // The endpoint returns a Person, which replaces the bound Person.
                Person = await _endpointFactory.PaymentEndpoint.InsertPrePayment(Payment);
                DisplayInfoHelper.ShowShortInfoMessage(Resources.prepaymentSaved);
                // A true result tells the caller the prepayment was stored; Close passes false.
                TryCloseAsync(true);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ErrorHandling(ex, "Saving prepayment failed");
            }
        }

        public void AmountTBLoaded(object sender, EventArgs args)
        {
            _amountTextBox = sender as TextBox;
            // Selecting all lets the first keystroke replace the initial amount instead of
            // appending to it.
            _amountTextBox.Focus();
            _amountTextBox.SelectAll();
        }

        public void Close()
        {
            TryCloseAsync(false);
        }

        public void OpenCalendar() => IsCalendarOpen = !IsCalendarOpen;

        /// <summary>
        /// The Calendar reference is kept so SelectedDatesChanged can read its selected date.
        /// </summary>
        public void CalendarLoaded(object sender, EventArgs args) => CalendarDateOn = (sender as Calendar);

        public async void SelectedDatesChanged()
        {
            IsCalendarOpen = false;
            // Clearing the calendar selection gives a null DateString; the setter then treats it
            // as empty.
            DateString = CalendarDateOn.SelectedDate?.ToString("dd.MM.yyyy");
        }

        public void ResetCalendar()
        {
            // Today's date is written in the same dd.MM.yyyy format, so the border becomes light
            // blue again.
            DateString = DateTime.Today.ToString("dd.MM.yyyy");
            IsCalendarOpen = false;
        }

    }
}

/*
 * Loads one patient's invoices, bookings, payments, prepayments and installment contracts from the
 * endpoints into bindable lists, turns them into a PatientTotals summary, and opens modal dialogs
 * to pay an invoice, add a prepayment or edit a contract. Loading goes through RefreshData: it
 * reloads invoices and payments in parallel, computes totals only after both finish, then awaits
 * the contract load. Live-update events for contracts and prepayments also lead back to
 * RefreshData. The shared flag SharedData.treatmentChangedSelfSource marks changes this screen
 * made itself. Delete and storno set it before calling the server, and the insert handlers consume
 * it by clearing it instead of reacting.
 */
using CalculationsService;
using InvoiceBookingDetails = CalculationsService.CalcModel.InvoiceBookingDetails;
using PatientTotals = CalculationsService.CalcModel.PatientTotals;
using SELRELIA.CommonViews.ViewModels;
using SELRELIA.CommonViews.Views;
using SELRELIA.Library.Api;
using SELRELIA.Library.Classes;
using SELRELIA.Library.Services;
using SELRELIA.Treatments.Views;
using SELRELIA.Translations;
using PelleZo.ApiRequest;
using PelleZo.ApiResponse;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using SelreliaInvoice = PelleZo.ApiResponse.Invoice;
using SelreliaPerson = PelleZo.ApiResponse.Person;

namespace SELRELIA.Treatments.ViewModels
{
    /// <summary>
    /// Caliburn.Micro screen for one person's accounting. The constructor subscribes to live-update
    /// events, and only OpenInvoiceViewButtonClick and Close unsubscribe them.
    /// </summary>
    public class BookingsViewModel : Caliburn.Micro.Screen
    {
        /// <summary>
        /// The constructor writes this field directly, so PersonFullName stays unset until
        /// something assigns through the Person setter, as OpenAddPrepaymentWindow does.
        /// </summary>
        private SelreliaPerson _person;
        private string _personFullName;
        private Caliburn.Micro.BindableCollection<SelreliaInvoice> _invoices;
        private Caliburn.Micro.BindableCollection<Payment> _payments;
        private Caliburn.Micro.BindableCollection<Booking> _bookingsInvoice;
        private Caliburn.Micro.BindableCollection<Booking> _prepayments;
        private Caliburn.Micro.BindableCollection<Booking> _prepaymentsBackBooked;
        private Caliburn.Micro.BindableCollection<SelreliaInvoice> _invoicesInWorkWithPrepayment;
        /// <summary>
        /// Passed unchanged into every dialog view model this screen creates, so they all reach the
        /// same endpoints.
        /// </summary>
        public EndpointFactory _endpointFactory;
        private Caliburn.Micro.BindableCollection<Clinic> _clinics;
        private SelreliaInvoice _invoice;
        private Caliburn.Micro.BindableCollection<Booking> _bookingsAll;
        private Caliburn.Micro.BindableCollection<SelreliaInvoice> _invoicesPrintedWithPrepayment;
        private Caliburn.Micro.BindableCollection<PartlyPaymentRate> _paymentRates;
        private PartlyPaymentRate _selectedPaymentRate;
        private Caliburn.Micro.BindableCollection<PartlyPayment> _partlyPaymentContracts;
        private PartlyPayment _selectedPartlyPaymentContract;
        private Visibility _contractExistsVisibility;
        /// <summary>
        /// Invoked with the selected invoice by OpenInvoiceViewButtonClick, just before this screen
        /// unsubscribes from live updates and closes.
        /// </summary>
        public EventHandler<SelreliaInvoice> OpenedInvoiceView;
        private PatientTotals _patientTotals;
        private Caliburn.Micro.BindableCollection<SelreliaInvoice> _invoicesPrinted;
        private Booking _selectedBooking;
        /// <summary>
        /// Source of the contract and prepayment events handled below; the subscription is tied to
        /// this screen's lifetime through Connect/DisconnectSignalREvents.
        /// </summary>
        private LiveUpdateService _liveUpdateService;
        /// <summary>
        /// Filled per selected invoice by LoadBookingsForInvoice, from a request separate from the
        /// booking lines.
        /// </summary>
        private InvoiceBookingDetails _invoiceBookingDetails;

        /// <summary>
        /// Holds the view model of the last contract dialog opened. Nothing here clears it after
        /// the dialog closes, so the IsCurrent...Opened checks look at the most recent dialog.
        /// </summary>
        public CreatePartlyPaymentsViewModel CreatePartlyPaymentsVM { get; set; }
        /// <summary>
        /// Holds the last payment dialog's view model so the treatment-change handlers can close
        /// that dialog.
        /// </summary>
        public EnterPaymentViewModel EnterPaymentVM { get; set; }
        /// <summary>
        /// Visible while the person has at least one contract. LoadPartlyPaymentContracts sets it
        /// both ways, and the insert and modify events only set it to Visible.
        /// </summary>
        public Visibility ContractExistsVisibility
        {
            get { return _contractExistsVisibility; }
            set
            {
                _contractExistsVisibility = value;
                NotifyOfPropertyChange(() => ContractExistsVisibility);
            }
        }

        private Caliburn.Micro.BindableCollection<Employee> _practitioners;

        public Caliburn.Micro.BindableCollection<Employee> Practitioners
        {
            get { return _practitioners; }
            set { _practitioners = value; NotifyOfPropertyChange(() => Practitioners); }
        }

        public Caliburn.Micro.BindableCollection<PartlyPayment> PartlyPaymentContracts
        {
            get { return _partlyPaymentContracts; }
            set
            {
                _partlyPaymentContracts = value;
                NotifyOfPropertyChange(() => PartlyPaymentContracts);
            }
        }

        public PartlyPayment SelectedPartlyPaymentContract
        {
            get { return _selectedPartlyPaymentContract; }
            set
            {
                _selectedPartlyPaymentContract = value;
                NotifyOfPropertyChange(() => SelectedPartlyPaymentContract);
            }
        }

        public Caliburn.Micro.BindableCollection<PartlyPaymentRate> PaymentRates
        {
            get { return _paymentRates; }
            set
            {
                _paymentRates = value;
                NotifyOfPropertyChange(() => PaymentRates);
            }
        }

        public PartlyPaymentRate SelectedPaymentRate
        {
            get { return _selectedPaymentRate; }
            set
            {
                _selectedPaymentRate = value;
                NotifyOfPropertyChange(() => SelectedPaymentRate);
            }
        }
       
        public Booking SelectedBooking
        {
            get { return _selectedBooking; }
            set
            {
                _selectedBooking = value;
                NotifyOfPropertyChange(() => SelectedBooking);
            }
        }

        /// <summary>
        /// Setting a person rebuilds PersonFullName as first name, last name and the birthday as a
        /// culture-dependent short date. Without a birthday the text ends in a space followed by an
        /// empty string. Assigning null throws, because the setter reads Birthday.
        /// </summary>
        public SelreliaPerson Person
        {
            get { return _person; }
            set
            {
                _person = value;
                string birthday = _person.Birthday.HasValue ? _person.Birthday.Value.ToShortDateString() : "";
                PersonFullName = $"{_person.FirstName} {_person.LastName} {birthday}";
                NotifyOfPropertyChange(() => Person);
            }
        }
        public string PersonFullName
        {
            get { return _personFullName; }
            set
            {
                _personFullName = value;
                NotifyOfPropertyChange(() => PersonFullName);
            }
        }


        public SelreliaInvoice Invoice
        {
            get { return _invoice; }
            set
            {
                _invoice = value;
                NotifyOfPropertyChange(() => Invoice);
            }
        }

        public InvoiceBookingDetails InvoiceBookingDetails
        {
            get { return _invoiceBookingDetails; }
            set
            {
                _invoiceBookingDetails = value;
                NotifyOfPropertyChange(() => InvoiceBookingDetails);
            }
        }

        /// <summary>
        /// Sorted newest InvoiceDate first by LoadInvoices. The printed and prepayment lists below
        /// are all filtered from this one.
        /// </summary>
        public Caliburn.Micro.BindableCollection<SelreliaInvoice> Invoices
        {
            get { return _invoices; }
            set
            {
                _invoices = value;
                NotifyOfPropertyChange(() => Invoices);
            }
        }

        /// <summary>
        /// Invoices whose status is anything other than in work, waiting or ready to print; feeds
        /// the printed-invoice total.
        /// </summary>
        public Caliburn.Micro.BindableCollection<SelreliaInvoice> InvoicesPrinted
        {
            get { return _invoicesPrinted; }
            set
            {
                _invoicesPrinted = value;
                NotifyOfPropertyChange(() => InvoicesPrinted);
            }
        }

        public Caliburn.Micro.BindableCollection<Clinic> Clinics
        {
            get { return _clinics; }
            set
            {
                _clinics = value;
                NotifyOfPropertyChange(() => Clinics);
            }
        }

        public Caliburn.Micro.BindableCollection<Payment> Payments
        {
            get { return _payments; }
            set
            {
                _payments = value;
                NotifyOfPropertyChange(() => Payments);
            }
        }
        /// <summary>
        /// Booking lines of the selected invoice after GetInvoiceMovements has folded the cash
        /// lines into the initial line's balance.
        /// </summary>
        public Caliburn.Micro.BindableCollection<Booking> BookingsInvoice
        {
            get { return _bookingsInvoice; }
            set
            {
                _bookingsInvoice = value;
                NotifyOfPropertyChange(() => BookingsInvoice);
            }
        }

        /// <summary>
        /// Every booking of the person. The prepayment lists are filtered from it, and it also
        /// feeds the patient balance.
        /// </summary>
        public Caliburn.Micro.BindableCollection<Booking> BookingsAll
        {
            get { return _bookingsAll; }
            set
            {
                _bookingsAll = value;
                NotifyOfPropertyChange(() => BookingsAll);
            }
        }

        /// <summary>
        /// Bookings of case ADVANCE taken from BookingsAll.
        /// </summary>
        public Caliburn.Micro.BindableCollection<Booking> Prepayments
        {
            get { return _prepayments; }
            set
            {
                _prepayments = value;
                NotifyOfPropertyChange(() => Prepayments);
            }
        }

        /// <summary>
        /// Bookings of case BACKADVANCE taken from BookingsAll.
        /// </summary>
        public Caliburn.Micro.BindableCollection<Booking> PrepaymentsBackBooked
        {
            get { return _prepaymentsBackBooked; }
            set
            {
                _prepaymentsBackBooked = value;
                NotifyOfPropertyChange(() => PrepaymentsBackBooked);
            }
        }

        /// <summary>
        /// Unprinted invoices that carry a positive prepayment; CalculatePatientTotals passes them
        /// as reserved prepayments.
        /// </summary>
        public Caliburn.Micro.BindableCollection<SelreliaInvoice> InvoicesInWorkWithPrepayment
        {
            get { return _invoicesInWorkWithPrepayment; }
            set
            {
                _invoicesInWorkWithPrepayment = value;
                NotifyOfPropertyChange(() => InvoicesInWorkWithPrepayment);
            }
        }

        /// <summary>
        /// Printed invoices with a PrepaymentAmount above zero; an invoice with 0 prepayment is
        /// left out.
        /// </summary>
        public Caliburn.Micro.BindableCollection<SelreliaInvoice> InvoicesPrintedWithPrepayment
        {
            get { return _invoicesPrintedWithPrepayment; }
            set
            {
                _invoicesPrintedWithPrepayment = value;
                NotifyOfPropertyChange(() => InvoicesPrintedWithPrepayment);
            }
        }

        /// <summary>
        /// Replaced as a whole object by CalculatePatientTotals, so bindings get one change
        /// notification with every total already filled.
        /// </summary>
        public PatientTotals PatientTotals
        {
            get
            {
                return _patientTotals;
            }
            set
            {
                _patientTotals = value;
                NotifyOfPropertyChange(() => PatientTotals);
            }
        }

        public string BackgroundImageSource { get; set; }
        /// <summary>
        /// Field initializers run before the constructor body, so this path uses the working
        /// directory at construction time; the background becomes that folder's
        /// Images\accounting.jpg.
        /// </summary>
        private string _source = Directory.GetCurrentDirectory() + @"\Images";

        /// <summary>
        /// Sets up shared clinic and practitioner lists and an empty PatientTotals, then subscribes
        /// to live updates. No invoice or payment data is loaded until WindowLoaded runs.
        /// </summary>
        public BookingsViewModel(SelreliaPerson person, EndpointFactory endpointFactory, LiveUpdateService liveUpdateService)
        {
            _liveUpdateService = liveUpdateService;
            _endpointFactory = endpointFactory;
            BackgroundImageSource = _source + @"\accounting.jpg";
            _person = person;
            Clinics = new Caliburn.Micro.BindableCollection<Clinic>(SharedData.UserClinics);
            PatientTotals = new PatientTotals();
            Practitioners = new Caliburn.Micro.BindableCollection<Employee>(SharedData.CompanyPractitioners);
            ConnectSignalREvents();
        }

        /// <summary>
        /// Called only from the constructor. Each += has a matching -= in DisconnectSignalREvents;
        /// subscribing twice would make each event run its handler twice.
        /// </summary>
        private void ConnectSignalREvents()
        {
            _liveUpdateService.PartlyPaymentInserted += LiveUpdateService_PartlyPaymentInserted;
            _liveUpdateService.PartlyPaymentModified += LiveUpdateService_PartlyPaymentModified;
            _liveUpdateService.PartlyPaymentDeleted += LiveUpdateService_PartlyPaymentDeleted;
            _liveUpdateService.PrePaymentInserted += _liveUpdateService_PrePaymentInserted;
        }
        private void DisconnectSignalREvents()
        {
            _liveUpdateService.PartlyPaymentInserted -= LiveUpdateService_PartlyPaymentInserted;
            _liveUpdateService.PartlyPaymentModified -= LiveUpdateService_PartlyPaymentModified;
            _liveUpdateService.PartlyPaymentDeleted -= LiveUpdateService_PartlyPaymentDeleted;
            _liveUpdateService.PrePaymentInserted -= _liveUpdateService_PrePaymentInserted;
        }

        /// <summary>
        /// First full load when the view appears. Any exception is reported through ExceptionHelper
        /// rather than thrown to the view.
        /// </summary>
        public async Task WindowLoaded()
        {
            try
            {
                await RefreshData(true, true, true);
            }
            catch (Exception ex)
            {
                CommonViews.Common.ExceptionHelper.ErrorHandling(ex, "Load invoices for person failed");
                int re;
                Int32.TryParse(ex.Message, out re);
            }
        }

        /// <summary>
        /// Maps each loaded list to the calculation model and lets PatientTotals compute each
        /// figure. Only Invoices is checked for null; the other lists must already exist.
        /// RefreshData ensures this by calling the method only after awaiting the invoice and
        /// payment loads.
        /// </summary>
        public void CalculatePatientTotals()
        {
            if (Invoices == null)
                return;
            var invoicesAll = new List<CalculationsService.CalcModel.Invoice>();

            foreach (var item in Invoices)
            {
                invoicesAll.Add(PelleZo.Mapper.InvoiceMapper.MapToCalcModel(item));
            }

            var totals = new PatientTotals();

            //Invoice - Summe Forderungen
            totals.CalculateInvoicesTotal(PelleZo.Mapper.InvoiceMapper.MapToCalcModelList(Invoices.ToList()));
            //Invoice - Summe Druckforderungen
            totals.CalculatePrintedInvoicesTotal(PelleZo.Mapper.InvoiceMapper.MapToCalcModelList(InvoicesPrinted.ToList()));
            //Payment - Summe der Zahlungen
            totals.CalculatePaymentsTotal(PelleZo.Mapper.PaymentMapper.MapToCalcModel(Payments.ToList()));
            //Payment - Summe der Vorauszahlungen
            totals.CalculatePrepaymentsTotal(PelleZo.Mapper.BookingMapper.MapToCalcModel(Prepayments.ToList()));
            // Back-booked prepayments are passed separately from incoming prepayments, so
            // PatientTotals can tell the two apart.
            totals.CalculateBackBookedPrepayments(PelleZo.Mapper.BookingMapper.MapToCalcModel(PrepaymentsBackBooked.ToList()));
            // Prepayment amounts on invoices not yet printed count as reserved here.
            totals.CalculateReservedPrepayments(PelleZo.Mapper.InvoiceMapper.MapToCalcModelList(InvoicesInWorkWithPrepayment.ToList()));
            // Takes no arguments, so it can only work from what the earlier Calculate calls stored
            // on this object; keep it after them.
            totals.CalculateAvailableAndOpenAmount();
            //Patient - Gesamtsaldo
            totals.CalculatePatientBalance(PelleZo.Mapper.BookingMapper.MapToCalcModel(BookingsAll.ToList()));
            // Assigned only at the end, so the view never sees a partly computed totals object.
            PatientTotals = totals;
        }

        
        /// <summary>
        /// Starts the payment request without awaiting it, then awaits the bookings. The two
        /// requests overlap, and the bookings are processed while payments may still be in flight.
        /// Failures from either await end up in the catch.
        /// </summary>
        public async Task LoadPayments()
        {
            try
            {
                Task<List<Payment>> taskPayments = _endpointFactory.PaymentEndpoint.GetPaymentsByIdPerson(Person.IdPerson, SharedData.IdLanguage);

                var bookings = await _endpointFactory.BookingEndpoint.GetBookingsByIdPerson(Person.IdPerson, SharedData.IdLanguage);
                bookings.Reverse();
                BookingsAll = new Caliburn.Micro.BindableCollection<Booking>(bookings);
                // Incoming prepayments (ADVANCE) and back-booked prepayments (BACKADVANCE) are
                // split out of the same BookingsAll list.
                var incommingPrepayments = BookingsAll.Where(b => b.IdBookingCase == (int)Enums.BookingCase.ADVANCE);
                Prepayments = new Caliburn.Micro.BindableCollection<Booking>(incommingPrepayments);
                var incommingPrepaymentsInBackBooking = BookingsAll.Where(b => b.IdBookingCase == (int)Enums.BookingCase.BACKADVANCE);
                PrepaymentsBackBooked = new Caliburn.Micro.BindableCollection<Booking>(incommingPrepaymentsInBackBooking);

                // Payments are only awaited after the booking lists are set, so Payments is
                // replaced last.
                var payments = await taskPayments;
                Payments = new Caliburn.Micro.BindableCollection<Payment>(payments);
            }
            catch (Exception ex)
            {
                CommonViews.Common.ExceptionHelper.ErrorHandling(ex, "Load payments for person failed");
            }
        }

        /// <summary>
        /// Selects the invoice with the given id, or falls back to the first invoice, which is the
        /// newest because of the sort in LoadInvoices. Example: id "X" not in the list, or a null
        /// id, selects Invoices[0]. When the list is null or empty, Invoice keeps its old value.
        /// </summary>
        public void SetSelectedInvoice(string idInvoiceSelected)
        {
            if (Invoices != null && Invoices.Any())
            {
                Invoice = Invoices.Where(i => i.IdInvoice == idInvoiceSelected).FirstOrDefault();
                Invoice = Invoice ?? Invoices.First();
            }
        }

        public async Task LoadInvoices()
        {
            try
            {
                InvoicesRequest request = new InvoicesRequest
                {
                    IdPerson = Person.IdPerson,
                    IdClinic = "",
                };
                var invoices = await _endpointFactory.InvoiceEndpoint.GetInvoicesByRequest(request);

                // Descending InvoiceDate order is what makes Invoices.First() the latest invoice
                // in SetSelectedInvoice.
                Invoices = new Caliburn.Micro.BindableCollection<SelreliaInvoice>(invoices.OrderByDescending(I => I.InvoiceDate));


                // Printed means any status except in work, waiting or ready to print. The
                // in-work-with-prepayment list below is the exact complement, restricted to a
                // positive prepayment, and feeds the reserved-prepayment total.
                InvoicesPrinted = new Caliburn.Micro.BindableCollection<SelreliaInvoice>(Invoices.Where(i =>
                !(i.IdInvoiceStatus == (int)Enums.InvoiceStatuses.InWork || i.IdInvoiceStatus == (int)Enums.InvoiceStatuses.Waiting || i.IdInvoiceStatus == (int)Enums.InvoiceStatuses.ReadyToPrint)
                ));

                InvoicesInWorkWithPrepayment = new Caliburn.Micro.BindableCollection<SelreliaInvoice>(Invoices.Where(i => (i.IdInvoiceStatus == (int)Enums.InvoiceStatuses.InWork || i.IdInvoiceStatus == (int)Enums.InvoiceStatuses.Waiting || i.IdInvoiceStatus == (int)Enums.InvoiceStatuses.ReadyToPrint) && i.PrepaymentAmount > 0));

                // Filtered from InvoicesPrinted, so it keeps that list's status rule and adds
                // PrepaymentAmount > 0.
                InvoicesPrintedWithPrepayment = new Caliburn.Micro.BindableCollection<SelreliaInvoice>(InvoicesPrinted.Where(i => i.PrepaymentAmount > 0));

            }
            catch (Exception ex)
            {
                CommonViews.Common.ExceptionHelper.ErrorHandling(ex, "Load invoices for person failed");
            }
        }

        /// <summary>
        /// Hook for the view when the selection changes. SetSelectedInvoice does not call it
        /// itself.
        /// </summary>
        public async Task SelectedInvoiceChanged()
        {
            await LoadBookingsForInvoice();
        }

        /// <summary>
        /// Has no try/catch, so a failed request surfaces in RefreshData's catch. Each reload
        /// selects the first contract again. When there are none, the area collapses, but the
        /// previous SelectedPartlyPaymentContract is left as it was.
        /// </summary>
        public async Task LoadPartlyPaymentContracts()
        {
            var contracts = await _endpointFactory.PaymentEndpoint.GetPartlyPaymentsByIdPerson(Person.IdPerson);
            PartlyPaymentContracts = new Caliburn.Micro.BindableCollection<PartlyPayment>(contracts);
            if (PartlyPaymentContracts?.Any() ?? false)
            {
                SelectedPartlyPaymentContract = PartlyPaymentContracts.FirstOrDefault();
                ContractExistsVisibility = Visibility.Visible;
            }
            else ContractExistsVisibility = Visibility.Collapsed;

        }

        /// <summary>
        /// Does nothing while no invoice is selected. Otherwise it makes two sequential requests:
        /// the booking lines, shaped by GetInvoiceMovements, then the booking details. The language
        /// id comes from the selected clinic, with 2 used when it has none.
        /// </summary>
        public async Task LoadBookingsForInvoice()
        {
            try
            {
                if (Invoice != null)
                {
                    var invoiceBookingDetails = await _endpointFactory.BookingEndpoint.GetBookingsByIdInvoice(Invoice.IdInvoice, SharedData.SelectedClinic.IdLanugage ?? 2);
                    BookingsInvoice = GetInvoiceMovements(invoiceBookingDetails);
                    InvoiceBookingDetails = await _endpointFactory.InvoiceEndpoint.GetBookingDetails(Invoice.IdInvoice);

                }
            }
            catch (Exception ex)
            {
                CommonViews.Common.ExceptionHelper.ErrorHandling(ex, "Load bookings for invoice failed");
            }
        }
        /// <summary>
        /// Mutates the passed list: the Balance of the single line with IdBookingCase 1 is lowered
        /// by the sum of all lines with account code 10, and then those lines are removed.
        /// Example: an initial balance of 300 with cash lines of 100 and 50 gives a balance of
        /// 150, and neither cash line stays in the list.
        /// </summary>
        public Caliburn.Micro.BindableCollection<Booking> GetInvoiceMovements(List<Booking> lines)
        {
            var cashIncommings = lines.Where(b => b.IdAccountCode1 == (int)Enums.AccountCode.PATIENT_ADVANCE_payment).ToList();
            if (cashIncommings.Any())
            {
                // SingleOrDefault throws if more than one line has case TREATMENT, and
                // LoadBookingsForInvoice's catch reports it. With no such line no balance is
                // lowered, but the cash lines are still removed.
                var latestBooking = lines.Where(b => b.IdBookingCase == (int)Enums.BookingCase.TREATMENT).SingleOrDefault();
                if (latestBooking != null)
                    latestBooking.Balance -= cashIncommings.Sum(b => b.Amount);
                // Removes exactly the lines collected above, because Contains tests against that
                // filtered list.
                lines.RemoveAll(b => cashIncommings.Contains(b));

            }
            return new Caliburn.Micro.BindableCollection<Booking>(lines);
        }

        /// <summary>
        /// With no contract selected this passes null, which OpenCreatePartlyPaymentView treats as
        /// creating a new contract for the selected invoice.
        /// </summary>
        public async Task EditSelectedPartlyPaymentContract()
        {
            OpenCreatePartlyPaymentView(SelectedPartlyPaymentContract);
        }

        /// <summary>
        /// If a contract already exists for the selected invoice, that contract is opened for
        /// editing instead of creating a second one. Both Invoice and PartlyPaymentContracts must
        /// be set, since both are dereferenced.
        /// </summary>
        public async Task AddNewPartlyPaymentContract()
        {
            OpenCreatePartlyPaymentView(PartlyPaymentContracts.Where(p => p.IdInvoice == Invoice.IdInvoice).FirstOrDefault());
        }
        /// <summary>
        /// Opens the contract dialog modally. For an existing contract, the invoice is looked up in
        /// Invoices by the contract's IdInvoice and is null when absent. For a new contract, the
        /// selected invoice must pass the status and remaining-amount check. Confirming with OK
        /// starts a reload.
        /// </summary>
        public void OpenCreatePartlyPaymentView(PartlyPayment pp = null)
        {
            CreatePartlyPaymentsView createPartlyPaymentView = new CreatePartlyPaymentsView();
            createPartlyPaymentView.Language = System.Windows.Markup.XmlLanguage.GetLanguage(System.Globalization.CultureInfo.CurrentCulture.Name);
            SelreliaInvoice chosenInvoice = null;
            if (pp != null)
            {
                chosenInvoice = Invoices.Where(i => i.IdInvoice == pp.IdInvoice).FirstOrDefault();
            }
            else
            {
                // Example: a Printed invoice with Remain 0 gets the warning; a PartlyPaid invoice
                // with Remain 20 continues to the dialog.
                if (!(Invoice.IdInvoiceStatus == (int)Enums.InvoiceStatuses.Printed || Invoice.IdInvoiceStatus == (int)Enums.InvoiceStatuses.PartlyPaid) || Invoice.Remain == 0)
                {
                    CommonViews.Common.DisplayInfoHelper.ShowShortInfoMessage(Resources.invoiceMustBePrintedAndOpened, true, CommonViews.Common.InfoType.Warning); return;
                }
                chosenInvoice = Invoice;
            }
            CreatePartlyPaymentsVM = new CreatePartlyPaymentsViewModel(_endpointFactory, pp, chosenInvoice);
            Caliburn.Micro.ViewModelBinder.Bind(CreatePartlyPaymentsVM, createPartlyPaymentView, null);
            // ShowDialog blocks until the dialog closes; a null result counts as cancelled.
            if (createPartlyPaymentView.ShowDialog().GetValueOrDefault())
            {
                // Started without awaiting; RefreshData reports its own load failures.
                RefreshData(true, false, true);
            }
        }

        /// <summary>
        /// Unsubscribes before closing, so the closed screen no longer reacts to live updates meant
        /// for the invoice view that takes over.
        /// </summary>
        public void OpenInvoiceViewButtonClick()
        {
            OpenedInvoiceView(this, Invoice);
            DisconnectSignalREvents();
            TryCloseAsync();
        }

		/// <summary>
		/// Payment is allowed only for open (printed or partly paid) invoices; other statuses get a warning
		/// instead of the dialog.
		/// </summary>
		public async Task OpenPayInvoiceView()
		{
			try
			{
                if (Invoice == null)
                {
                    return;
                }
                if (Invoice.IdInvoiceStatus == (int)Enums.InvoiceStatuses.Printed || Invoice.IdInvoiceStatus == (int)Enums.InvoiceStatuses.PartlyPaid)
                {
                    var enterPaymentView = new EnterPaymentView();
                    enterPaymentView.Language = System.Windows.Markup.XmlLanguage.GetLanguage(System.Globalization.CultureInfo.CurrentCulture.Name);
                    // Kept in EnterPaymentVM so TretmentChanged and TretmentAndInvoiceChanged can
                    // close this dialog when the invoice changes elsewhere.
                    var enrterPaymentVM = new EnterPaymentViewModel(_endpointFactory, Invoice);
                    EnterPaymentVM = enrterPaymentVM;
                    Caliburn.Micro.ViewModelBinder.Bind(enrterPaymentVM, enterPaymentView, null);
                    // Only an OK result reloads the data; cancelling leaves the lists as they are.
                    if (enterPaymentView.ShowDialog().GetValueOrDefault())
                    {
                        RefreshData(true, true, false);
                    }
                }
                else
                    CommonViews.Common.DisplayInfoHelper.ShowShortInfoMessage(Resources.payInvoiceThatIsPrintedNotPaid, true, CommonViews.Common.InfoType.Warning); return;
            }
			catch (Exception exp)
            {
                CommonViews.Common.ExceptionHelper.ErrorHandling(exp, "Open Pay invoice window failed");
            }
        }
      

        /// <summary>
        /// Returns at once while the shared flag marks the change as this screen's own, and leaves
        /// the flag set. Otherwise it warns and closes the payment dialog if the selected invoice
        /// belongs to the treatment. It closes the contract dialog if that dialog's invoice does,
        /// then reloads. Invoice must be non-null here.
        /// </summary>
        public async Task TretmentChanged(Treatment modifiedTreatment)
        {
            if (SharedData.treatmentChangedSelfSource)
            {
                return;
            }
            CommonViews.Common.DisplayInfoHelper.ShowShortInfoMessage(Resources.dataWillBeReloaded, true, CommonViews.Common.InfoType.Warning);
            var initialInvoiceID = Invoice.IdInvoice;
            if (Invoice.IdTreatment == modifiedTreatment.IdTreatment)
            {
                EnterPaymentVM?.TryCloseAsync();
            }
            if (IsCurrentTreatmentPartlyPaymentOpened(modifiedTreatment.IdTreatment))
            {
                CreatePartlyPaymentsVM?.TryCloseAsync();
            }
            RefreshData(true, true, true);
        }
        /// <summary>
        /// Same flow as TretmentChanged, keyed by invoice id: the payment dialog closes when the
        /// selected invoice is the changed one, and the contract dialog closes when its contract
        /// points at that invoice.
        /// </summary>
        public async Task TretmentAndInvoiceChanged(SelreliaInvoice modifiedInvoice)
        {
            if (SharedData.treatmentChangedSelfSource)
            {
                return;
            }
            CommonViews.Common.DisplayInfoHelper.ShowShortInfoMessage(Resources.dataWillBeReloaded, true, CommonViews.Common.InfoType.Warning);
            var initialInvoiceID = Invoice.IdInvoice;
            if (Invoice.IdInvoice == modifiedInvoice.IdInvoice)
            {
                EnterPaymentVM?.TryCloseAsync();
            }
            if (IsCurrentInvoicePartlyPaymentOpened(modifiedInvoice.IdInvoice))
            {
                CreatePartlyPaymentsVM?.TryCloseAsync();
            }
            RefreshData(true, true, true);
        }


        /// <summary>
        /// The flag works as a one-shot suppression: when set, this event is swallowed and the flag
        /// cleared. Example: after a delete sets it, the next insert event of either kind resets it
        /// without a reload. Otherwise only events for this person trigger a reload.
        /// </summary>
        private void _liveUpdateService_PrePaymentInserted(string group, Payment prepayment)
        {
            if (!SharedData.treatmentChangedSelfSource)
            {
                if (IsCurrentPatient(prepayment.IdPerson))
                    RefreshData(true, true, false);
            }
            else
                SharedData.treatmentChangedSelfSource = false;
        }

        /// <summary>
        /// For another screen's insert, the new contract is prepended to the list without a reload
        /// and without changing the selection. The flag is consumed the same way as for
        /// prepayments.
        /// </summary>
        private async void LiveUpdateService_PartlyPaymentInserted(string group, PartlyPayment partlyPayment)
        {
            if (!SharedData.treatmentChangedSelfSource)
            {
                if (IsCurrentPatient(partlyPayment.IdPerson))
                {
                    ContractExistsVisibility = Visibility.Visible;
                    InsertPartlyPaymentToCollection(partlyPayment);
                }
            }
            else
                SharedData.treatmentChangedSelfSource = false;
        }

        /// <summary>
        /// Does not skip self-made changes; the flag only decides whether
        /// UpdatePartlyPaymentInCollection shows its warning. After replacing the item and
        /// reloading, an open dialog showing the same contract is told about the change.
        /// </summary>
        private async void LiveUpdateService_PartlyPaymentModified(string group, PartlyPayment partlyPayment)
        {
            if (IsCurrentPatient(partlyPayment.IdPerson))
            {
                ContractExistsVisibility = Visibility.Visible;
                UpdatePartlyPaymentInCollection(partlyPayment);
                RefreshData(true, false, true);
                if (IsCurrentPartlyPaymentOpened(partlyPayment.IdPartlyPayment))
                {
                    await CreatePartlyPaymentsVM.PartlyPaymentModified(partlyPayment);
                }
            }
        }
        /// <summary>
        /// The removed contract disappears through the reload; LoadPartlyPaymentContracts then
        /// selects the first remaining one, or collapses the area when none are left.
        /// </summary>
        private async void LiveUpdateService_PartlyPaymentDeleted(string group, PartlyPayment partlyPayment)
        {
            if (IsCurrentPatient(partlyPayment.IdPerson))
            {
                RefreshData(true, false, true);
            }
        }

        /// <summary>
        /// Plain string equality against the person shown on this screen; Person must be set.
        /// </summary>
        private bool IsCurrentPatient(string idPatient)
        {
            return Person.IdPerson == idPatient ? true : false;
        }

        /// <summary>
        /// Returns false while no contract dialog was opened.
        /// </summary>
        private bool IsCurrentPartlyPaymentOpened(string idPartlyPayment)
        {
            if (CreatePartlyPaymentsVM?.PartlyPaymentContract == null)
                return false;
            return CreatePartlyPaymentsVM.PartlyPaymentContract.IdPartlyPayment == idPartlyPayment;
        }

        /// <summary>
        /// Through the null-conditional chain, no dialog or no contract gives null, which matches
        /// only a null idInvoice.
        /// </summary>
        private bool IsCurrentInvoicePartlyPaymentOpened(string idInvoice)
        {
            return CreatePartlyPaymentsVM?.PartlyPaymentContract?.IdInvoice == idInvoice;
        }

        /// <summary>
        /// True when the open contract dialog's invoice is in Invoices and belongs to the given
        /// treatment.
        /// </summary>
        private bool IsCurrentTreatmentPartlyPaymentOpened(string idTreatment)
        {
            if (IsPartlyPaymentOpened())
            {
                var openedInv = GetOpenedPartlyPaymentInvoice();
                return Invoices.Where(x => x.IdTreatment == idTreatment && x.IdInvoice == openedInv.IdInvoice).Any() ? true : false;
            }
            return false;
        }

        /// <summary>
        /// True as soon as the last contract dialog's view model holds a contract, whether or not
        /// that dialog is still on screen.
        /// </summary>
        private bool IsPartlyPaymentOpened()
        {
            return CreatePartlyPaymentsVM?.PartlyPaymentContract == null ? false : true;
        }

        private SelreliaInvoice GetOpenedPartlyPaymentInvoice()
        {
            return CreatePartlyPaymentsVM?.Invoice;
        }

        /// <summary>
        /// Inserted at index 0, so contracts announced live appear at the top of the list.
        /// </summary>
        private void InsertPartlyPaymentToCollection(PartlyPayment pp)
        {
            PartlyPaymentContracts.Insert(0, pp);
        }

        /// <summary>
        /// Replaces every entry with the matching id. When the replaced entry is the selected one,
        /// the selection is moved to the new object so the bound selector keeps showing it. Refresh
        /// then raises a reset so bindings re-read the items. The warning appears only when the
        /// flag says the change came from elsewhere.
        /// </summary>
        private void UpdatePartlyPaymentInCollection(PartlyPayment pp)
        {
            for (int i = 0; i < PartlyPaymentContracts.Count; i++)
            {
                if (PartlyPaymentContracts[i].IdPartlyPayment == pp.IdPartlyPayment)
                {
                    if (!SharedData.treatmentChangedSelfSource)
                        CommonViews.Common.DisplayInfoHelper.ShowShortInfoMessage(Resources.partlyPaymentModifiedByOutsideSource, true, CommonViews.Common.InfoType.Warning);
                    if (SelectedPartlyPaymentContract?.IdPartlyPayment == pp.IdPartlyPayment)
                    {
                        PartlyPaymentContracts[i] = pp;
                        SelectedPartlyPaymentContract = pp;
                    }
                    else
                    {
                        PartlyPaymentContracts[i] = pp;
                    }
                    PartlyPaymentContracts.Refresh();
                }
            }
        }

        /// <summary>
        /// The initial TREATMENT booking is refused with a warning. Any other selected booking is
        /// deleted after the user confirms. The flag is set before the request, so the live-update
        /// event caused by this deletion counts as self-made.
        /// </summary>
        public async Task DeleteBookingBtnClick()
        {
            try
            {
                if (SelectedBooking != null)
                {
                    if (SelectedBooking.IdBookingCase == (int)Enums.BookingCase.TREATMENT)
                    {
                        CommonViews.Common.DisplayInfoHelper.ShowShortInfoMessage(Resources.initialBookingCantBeDeleted, true, CommonViews.Common.InfoType.Warning);
                        return;
                    }
                    if (CommonViews.Common.BookingsHelper.BookingsDeleteUserConfirmation())
                    {
                        SharedData.treatmentChangedSelfSource = true;
                        await _endpointFactory.InvoiceEndpoint.DeleteInvoiceBooking(SelectedBooking);
                        RefreshData(true, false, false);
                    }
                }
                else
                    CommonViews.Common.DisplayInfoHelper.ShowShortInfoMessage(Resources.payInvoiceThatIsPrintedNotPaid, true, CommonViews.Common.InfoType.Warning);
                
            }
            catch (Exception ex)
            {
                CommonViews.Common.ExceptionHelper.ErrorHandling(ex, "Delete booking failed");
            }
        }

        /// <summary>
        /// Unlike delete, any selected booking may be reversed, including the initial one, once the
        /// user confirms. The flag is set first for the same reason as in DeleteBookingBtnClick.
        /// </summary>
        public async Task StornoBtnClick()
        {
            try
            {
                if(SelectedBooking != null)
                {
                    if (CommonViews.Common.BookingsHelper.BookingsMakeStornoUserConfirmation())
                    {
                        SharedData.treatmentChangedSelfSource = true;
                        await _endpointFactory.InvoiceEndpoint.StornoBooking(SelectedBooking);
                        RefreshData(true, false, true);
                    }
                }
                else
                    CommonViews.Common.DisplayInfoHelper.ShowShortInfoMessage(Resources.payInvoiceThatIsPrintedNotPaid, true, CommonViews.Common.InfoType.Warning);
                
            }
            catch (Exception ex)
            {
                CommonViews.Common.ExceptionHelper.ErrorHandling(ex, "Booking storno failed");
            }
        }
        /// <summary>
        /// Unsubscribes before closing so no handler runs on a closed screen. Exceptions from
        /// either step are swallowed.
        /// </summary>
        public void Close()
        {
            try
            {
                DisconnectSignalREvents();
                TryCloseAsync();
            }
            catch (Exception)
            {
            }
        }
       
		/// <summary>
		/// Opens the prepayment dialog for the current person. On OK, the person from the dialog
		/// goes through the Person setter, which also rebuilds PersonFullName, and the data
		/// reloads. Failures are shown in an ErrorView instead of ExceptionHelper.
		/// </summary>
		public async Task OpenAddPrepaymentWindow()
		{
            try
            {
                var prepaymentView = new AddPrepaymentView();
                var prepaymentVM = new AddPrepaymentViewModel(_endpointFactory, Person);
                prepaymentView.Language = System.Windows.Markup.XmlLanguage.GetLanguage(System.Globalization.CultureInfo.CurrentCulture.Name);
                Caliburn.Micro.ViewModelBinder.Bind(prepaymentVM, prepaymentView, null);

                if (prepaymentView.ShowDialog().GetValueOrDefault())
                {
                    this.Person = prepaymentVM.Person;
                    RefreshData(true, true, false);
                }
            }
            catch (Exception exp)
            {
                var viewError = new ErrorView();
                var errorVM = new ErrorViewModel(_endpointFactory, "Fehler", "Eingabe der Vorauszahlung fehlgeschlagen!", exp);
                Caliburn.Micro.ViewModelBinder.Bind(errorVM, viewError, null);
                viewError.ShowDialog();                
            }
			
            
        }

        /// <summary>
        /// Reloads the invoices, then reselects the given id. The previous selection stays when
        /// that invoice still exists; otherwise the newest invoice is selected.
        /// </summary>
        public async Task RefreshInvoices(string idSelectedInvoice)
        {
            await LoadInvoices();
            SetSelectedInvoice(idSelectedInvoice);
        }

        /// <summary>
        /// Captures the selected invoice id, then starts all three loads at once. Totals are
        /// computed only after invoices and payments are both done, and the contract load is
        /// awaited last. Example order: the invoice and payment requests overlap,
        /// CalculatePatientTotals runs, and then the contract result is awaited.
        /// </summary>
        public async Task RefreshData(bool invoices, bool payments, bool contracts)
        {
            Task invoicesTask = RefreshInvoices(Invoice?.IdInvoice), paymentTask = LoadPayments();
            Task contractTask = LoadPartlyPaymentContracts();

            Task taskAll = null;
            try
            {
                // LoadInvoices and LoadPayments catch their own errors. Exceptions reaching the
                // catch below therefore come from SetSelectedInvoice, CalculatePatientTotals or
                // the contract load.
                taskAll = Task.WhenAll(invoicesTask, paymentTask);
                await taskAll;
                CalculatePatientTotals();
                await contractTask;
            }
            catch (Exception exception)
            {
                string message = "Tasks completed with error: \n";
                if(taskAll?.Exception?.InnerExceptions?.Any() ?? false)
                {
                    for (int counter = 0; counter < taskAll.Exception.InnerExceptions.Count; counter++)
                    {
                        message += taskAll.Exception.InnerExceptions[counter].Message + "\n";
                    }
                }
                else
                    message += exception.Message + "\n" + exception.StackTrace;
                CommonViews.Common.ExceptionHelper.ShowErrorView(exception);
            }
        }
    }
}

/*
 * A Caliburn.Micro screen that lists a clinic's invoices returned by the reminder query, lets the
 * user narrow them by reminder-number range, instalment status and typed text, and sends the
 * selected ones a reminder by letter, SMS or email. The constructor starts LoadDataAsync, which
 * loads the clinic's reminder settings and the first invoice list; FilterNew reruns the query when
 * the filters change, and FilterPersons narrows the shown rows by the search text. Each send
 * action joins the selected grid rows back to the raw invoices, groups them per recipient, makes
 * one reminder PDF per group and delivers it. For every invoice in a group that was delivered,
 * ReminderSent stores a reminder record, books the reminder fee and reloads the lists.
 * InvoicesOrig (raw invoices), InvoicesCTEOrig (mapped rows), AllInvoices (unfiltered rows) and
 * Invoices (shown rows) are shared by all these paths, and IsDarkMode is true while a send is
 * running.
 */
using SELRELIA.Library.Api;
using SELRELIA.Library.Classes;
using SELRELIA.Library.Services;
using PelleZo.ApiRequest;
using PelleZo.ApiResponse;
using SELRELIA.CommonViews.Classes;
using SELRELIA.CommonViews.Common;
using SELRELIA.CommonViews.ViewModels;
using SELRELIA.CommonViews.Views;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Diagnostics;
using Caliburn.Micro;
using SELRELIA.Translations;
using SELRELIA.Patients.Views;

namespace SELRELIA.Patients.ViewModels
{
    public class RemindersNewViewModel : Screen
    {
        /// <summary>
        /// True from construction until LoadDataAsync finishes without error; FilterNew returns at
        /// once while it is set, so filter controls that change during startup do not fire the
        /// query. A failed load leaves it true.
        /// </summary>
        private bool _isLoading;
        /// <summary>
        /// Source of every server endpoint used in this class: reminders, invoices, persons,
        /// documents, messages and bookings.
        /// </summary>
        public EndpointFactory _endpointFactory;
        private DataGrid _dataGrid;
        private bool _allSelected;
        private Clinic _clinic;
        private BindableCollection<ReminderSettings> _reminderSettings;
        /// <summary>
        /// Raw invoices from the last query; the send methods join selected rows to it by IdInvoice
        /// to reach recipient type, person, guarantor and company data that the grid rows do not
        /// carry.
        /// </summary>
        private BindableCollection<Invoice> _InvoicesOrig;
        private BindableCollection<InvoiceCTE> _InvoicesCTEOrig;
        private ReminderRequest _reminderRequest;
        /// <summary>
        /// Rows currently shown in the grid, after the search text has been applied.
        /// </summary>
        private BindableCollection<InvoiceCTE> _Invoices;
        /// <summary>
        /// Unfiltered rows of the last query; FilterPersons always searches this list, so
        /// shortening the search text brings hidden rows back.
        /// </summary>
        private BindableCollection<InvoiceCTE> _AllInvoices;
        /// <summary>
        /// Snapshot of the checked rows, taken at the start of each send action and used for the
        /// join and the confirmation count.
        /// </summary>
        private BindableCollection<InvoiceCTE> _SelectInvoices;
        private Visibility _ButtonVisibility;
        private Visibility _FilterVisibility;
        /// <summary>
        /// Choices "1" to "4" shared by both reminder-number combo boxes; LoadDataAsync relies on
        /// there being four of them.
        /// </summary>
        private BindableCollection<string> _ReminderNos;
        /// <summary>
        /// Three translated labels that GengerateReminderRequest turns into the HasPartlyPayment
        /// filter by comparing strings.
        /// </summary>
        private BindableCollection<string> _MethodNos;
        /// <summary>
        /// Lower (No1) and upper (No2) bound of the reminder-number range, held as the 1-based
        /// strings shown to the user.
        /// </summary>
        private string _SelectReminderNo1;
        private string _SelectReminderNo2;
        private string _SelectMethod;
        /// <summary>
        /// Set to true while a send confirmation and its work are running, and reset on every exit
        /// path of the send methods.
        /// </summary>
        private bool _isDarkMode;
        /// <summary>
        /// Number of rows currently shown, updated after each load and each text search.
        /// </summary>
        private int _count;
        /// <summary>
        /// Search text; TextChanged reads it from here rather than from the event arguments.
        /// </summary>
        private string _word;
        private LiveUpdateService _liveUpdateService;
        /// <summary>
        /// Owner of the modal patient dashboard opened from a row, so that dialog stays in front of
        /// this window.
        /// </summary>
        private readonly System.Windows.Window _ownerWindow;

        public DataGrid DataGrid
        {
            get => _dataGrid;
            set { _dataGrid = value; NotifyOfPropertyChange(() => DataGrid); }
        }

        public Clinic Clinic
        {
            get => _clinic;
            set { _clinic = value; NotifyOfPropertyChange(() => Clinic); }
        }

        public BindableCollection<ReminderSettings> ReminderSettings
        {
            get => _reminderSettings;
            set { _reminderSettings = value; NotifyOfPropertyChange(() => ReminderSettings); }
        }

        public BindableCollection<Invoice> InvoicesOrig
        {
            get => _InvoicesOrig;
            set { _InvoicesOrig = value; NotifyOfPropertyChange(() => InvoicesOrig); }
        }

        public BindableCollection<InvoiceCTE> InvoicesCTEOrig
        {
            get => _InvoicesCTEOrig;
            set { _InvoicesCTEOrig = value; NotifyOfPropertyChange(() => InvoicesCTEOrig); }
        }

        public ReminderRequest reminderRequest
        {
            get => _reminderRequest;
            set { _reminderRequest = value; NotifyOfPropertyChange(() => reminderRequest); }
        }

        public BindableCollection<InvoiceCTE> Invoices
        {
            get => _Invoices;
            set { _Invoices = value; NotifyOfPropertyChange(() => Invoices); }
        }

        public BindableCollection<InvoiceCTE> AllInvoices
        {
            get => _AllInvoices;
            set { _AllInvoices = value; NotifyOfPropertyChange(() => AllInvoices); }
        }

        public BindableCollection<InvoiceCTE> SelectInvoices
        {
            get => _SelectInvoices;
            set { _SelectInvoices = value; NotifyOfPropertyChange(() => SelectInvoices); }
        }

        public Visibility ButtonVisibility
        {
            get => _ButtonVisibility;
            set { _ButtonVisibility = value; NotifyOfPropertyChange(() => ButtonVisibility); }
        }

        public Visibility FilterVisibility
        {
            get => _FilterVisibility;
            set { _FilterVisibility = value; NotifyOfPropertyChange(() => FilterVisibility); }
        }

        public BindableCollection<string> ReminderNos
        {
            get => _ReminderNos;
            set { _ReminderNos = value; NotifyOfPropertyChange(() => ReminderNos); }
        }

        public BindableCollection<string> MethodNos
        {
            get => _MethodNos;
            set { _MethodNos = value; NotifyOfPropertyChange(() => MethodNos); }
        }

        public string SelectReminderNo1
        {
            get => _SelectReminderNo1;
            set { _SelectReminderNo1 = value; NotifyOfPropertyChange(() => SelectReminderNo1); }
        }

        public string SelectReminderNo2
        {
            get => _SelectReminderNo2;
            set { _SelectReminderNo2 = value; NotifyOfPropertyChange(() => SelectReminderNo2); }
        }

        public string SelectMethod
        {
            get => _SelectMethod;
            set { _SelectMethod = value; NotifyOfPropertyChange(() => SelectMethod); }
        }

        public bool IsDarkMode
        {
            get => _isDarkMode;
            set { _isDarkMode = value; NotifyOfPropertyChange(() => IsDarkMode); }
        }

        public int Count
        {
            get => _count;
            set { _count = value; NotifyOfPropertyChange(() => Count); }
        }

        public string Word
        {
            get => _word;
            set { _word = value; NotifyOfPropertyChange(() => Word); }
        }

        /// <summary>
        /// Checks only the rows currently shown; rows hidden by the search text keep their state.
        /// ReloadGrid then redraws the grid so the checkboxes update.
        /// </summary>
        public void SelectAllChecked()
        {
            foreach (var item in Invoices)
            {
                item.IsSelected = true;
            }
            ReloadGrid();
            _allSelected = true;
        }

        /// <summary>
        /// Mirror of SelectAllChecked: unchecks the shown rows only, then redraws the grid.
        /// </summary>
        public void SelectAllUnchecked()
        {
            foreach (var item in Invoices)
            {
                item.IsSelected = false;

            }
            ReloadGrid();
            _allSelected = false;
        }
        /// <summary>
        /// Fills the combo-box choices before starting LoadDataAsync, because LoadDataAsync picks
        /// its default selections by index from these lists.
        /// </summary>
        public RemindersNewViewModel(EndpointFactory endpointFactory, Clinic clinic, LiveUpdateService service, System.Windows.Window ownerWindow)
        {
            _isLoading = true;
            _endpointFactory = endpointFactory;
            _liveUpdateService = service;
            _ownerWindow = ownerWindow;
            _clinic = clinic;

            ReminderNos = new BindableCollection<string>();
            MethodNos = new BindableCollection<string>();

            // Runs for i = 1, 2, 3, 4, giving four entries at indices 0 to 3.
            for (int i = 1; i < 5; i++)
            {
                ReminderNos.Add(i.ToString());
            }

            // Index 0 must stay the "all" label, since LoadDataAsync selects MethodNos[0] as the
            // default.
            MethodNos.Add(Resources.all);
            MethodNos.Add(Resources.withoutInstalment);
            MethodNos.Add(Resources.withInstalment);

            // Not awaited: the lines below run as soon as LoadDataAsync first yields at an await,
            // so these Hidden values come first and the Visible values set inside LoadDataAsync
            // after the data arrives take effect afterwards.
            LoadDataAsync();

            ButtonVisibility = Visibility.Hidden;
            FilterVisibility = Visibility.Hidden;
            _isDarkMode = false;
        }

        /// <summary>
        /// Sets the default filters, then loads settings and invoices in order; the reminder
        /// settings must be present before any send, because the send methods and CreateReminder
        /// look up the next reminder number in them. Any exception is shown to the user and leaves
        /// _isLoading set.
        /// </summary>
        public async Task LoadDataAsync()
        {

            try
            {
                // Defaults to the full range: "1" and "4" become FromReminderNo 0 and ToReminderNo
                // 3 in the request.
                SelectReminderNo1 = ReminderNos[0];
                SelectReminderNo2 = ReminderNos[3];
                SelectMethod = MethodNos[0];

                List<InvoiceCTE> invoiceCTEs = new List<InvoiceCTE>();

                // Per-clinic reminder levels; each has a No and a Price, and CreateReminder takes
                // the new fee from the entry whose No equals the next reminder number.
                List<ReminderSettings> settings = await _endpointFactory.ReminderEndpoint.GetReminderSettingssByClinic(_clinic.IdClinic);
                ReminderSettings = new BindableCollection<ReminderSettings>(settings);

                reminderRequest = GengerateReminderRequest();

                List<Invoice> invoices = await _endpointFactory.InvoiceEndpoint.GetReminderByRequest(reminderRequest);
                InvoicesOrig = new BindableCollection<Invoice>(invoices);
                            // Each raw invoice is mapped to one grid row, so the two lists hold
                            // matching IdInvoice values.
                            invoiceCTEs = InvoicesOrig.Select(item => PelleZo.Mapper.MapperInvoiceToInvoiceCTE.MapInvoiceToInvoiceCTE(item)).ToList();
                // Sorting by person and then by the bill-at text keeps each person's invoices next
                // to each other in the grid.
                InvoicesCTEOrig = new BindableCollection<InvoiceCTE>(invoiceCTEs.OrderBy(x => x.IdPerson).ThenBy(x => x.BillAtText));
                Invoices = new BindableCollection<InvoiceCTE>(InvoicesCTEOrig);
                // AllInvoices points to the same collection instance here; FilterPersons later
                // assigns a new collection to Invoices, so AllInvoices keeps the full list.
                AllInvoices = Invoices;

                SelectInvoices = new BindableCollection<InvoiceCTE>();

                // The send buttons and the search filter only appear when the query returned at
                // least one row.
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

                Count = Invoices.Count;

                // The translated placeholder list is shared application-wide and fetched only
                // while it is empty; language id 2 is used when the clinic has none set.
                if (SharedData.TextPlaceHolders.Count < 1)
                    SharedData.TextPlaceHolders = new BindableCollection<TextPlaceHolder>(await _endpointFactory.MessagesEndPoint.GetTextPlaceHoldersTranslated(_clinic.IdLanugage.GetValueOrDefault(2))).ToList();

                _isLoading = false;
            }
            catch (Exception ex)
            {
                global::SELRELIA.CommonViews.Common.ExceptionHelper.ShowErrorView(ex);
            }

        }
        /// <summary>
        /// Stores the grid handed over by the view when it loads.
        /// </summary>
        public void DataGridLoaded(DataGrid dg)
        {
            DataGrid = dg;
        }

        /// <summary>
        /// Refresh raises a collection reset, so the bound grid re-reads row properties such as
        /// IsSelected that were changed in place.
        /// </summary>
        public void ReloadGrid() => _Invoices.Refresh();

        /// <summary>
        /// The sender must be a TextBox; any other sender makes the cast yield null and Focus
        /// throws.
        /// </summary>
        public void FocusTextBox(object sender, EventArgs args)
        {
            (sender as TextBox)!.Focus();
        }

        public void TextChanged(object sender, EventArgs args)
            => FilterPersons(Word);

        /// <summary>
        /// Rebuilds the shown rows from AllInvoices, never from the current Invoices, so each
        /// search starts from the full list; errors are shown instead of propagating to the view.
        /// </summary>
        protected void FilterPersons(string searchString)
        {
            try

            {
                Invoices = SearchPersons(AllInvoices, searchString);
                Count = Invoices.Count;
                NotifyOfPropertyChange(() => Invoices);
            }
            catch (Exception ex)
            {
                global::SELRELIA.CommonViews.Common.ExceptionHelper.ShowErrorView(ex);
            }
        }

        /// <summary>
        /// Each space-separated word narrows the list further, and a row stays if its person number
        /// or its upper-cased first or last name contains that word in upper case. For "ann 12" the
        /// first pass keeps rows whose names contain "ANN", and the second keeps those whose number
        /// or names contain "12". Every pass re-sorts by last name and then first name. A null text
        /// returns all rows in their original order; an empty text splits into one empty word,
        /// which every row contains, so all rows come back sorted by name.
        /// </summary>
        public static BindableCollection<InvoiceCTE> SearchPersons(BindableCollection<InvoiceCTE> patients, string text)
        {
            var result = patients.ToList();
            if (text is not null)
            {
                // foreach word...
                string[] words = text.Split(' ');
                for (int i = 0; i < words.Length; i++)
                {
                    var item = words[i];
                    result = result.Where(p => p.PersonNo.ToString().Contains(item.ToUpper()) || p.FirstName.ToUpper().Contains(item.ToUpper()) || p.LastName.ToUpper().Contains(item.ToUpper())).OrderBy(p => p.LastName).ThenBy(p => p.FirstName).ToList();
                    // Stops at the first word that matches nothing and returns an empty list,
                    // without testing the remaining words.
                    if (!result.Any())
                    {
                        return new BindableCollection<InvoiceCTE>();
                    }
                }
            }
            return new BindableCollection<InvoiceCTE>(result);
        }

        /// <summary>
        /// Reruns the reminder query with the filters the user has chosen and rebuilds all invoice
        /// lists from the result.
        /// </summary>
        public async Task FilterNew()
        {
            // there can not be a filter yet until we have the list
            if (_isLoading)
                return;

            try
            {

                // Invoices is only null before the first load has assigned it; after that the
                // query always reruns.
                if (Invoices != null)
                {
                    //FILL WITH USER PARAMS
                    reminderRequest = GengerateReminderRequest();

                    // The same request shape as in LoadDataAsync, so the range and instalment
                    // choices take effect here.
                    List<Invoice> invoices = await _endpointFactory.InvoiceEndpoint.GetReminderByRequest(reminderRequest);
                    InvoicesOrig = new BindableCollection<Invoice>(invoices);
                    var invoiceCTEs = InvoicesOrig.Select(item => PelleZo.Mapper.MapperInvoiceToInvoiceCTE.MapInvoiceToInvoiceCTE(item)).ToList();
                    InvoicesCTEOrig = new BindableCollection<InvoiceCTE>(invoiceCTEs);
                    Invoices = new BindableCollection<InvoiceCTE>(InvoicesCTEOrig);
                    AllInvoices = Invoices;
                    Count = Invoices.Count;
                }

                // With rows present, the search text is applied again so the user's filter
                // survives the reload. FilterVisibility is left as LoadDataAsync set it.
                if (Invoices != null && Invoices.Count > 0)
                {
                    ButtonVisibility = Visibility.Visible;
                    FilterPersons(Word);
                    return;
                }
                ButtonVisibility = Visibility.Hidden;

            }
            catch (Exception ex)
            {
                global::SELRELIA.CommonViews.Common.ExceptionHelper.ShowErrorView(ex);
                return;
            }

        }

        /// <summary>
        /// Converts the 1-based labels to the 0-based numbers the request expects: selecting "2" to
        /// "3" gives FromReminderNo 1 and ToReminderNo 2. A null label converts to 0 and so to -1.
        /// </summary>
        public ReminderRequest GengerateReminderRequest()
        {
            ReminderRequest reminderRequest = new ReminderRequest();

            reminderRequest.IdClinic = _clinic.IdClinic;

            reminderRequest.FromReminderNo = Convert.ToInt32(_SelectReminderNo1) - 1;
            reminderRequest.ToReminderNo = Convert.ToInt32(_SelectReminderNo2) - 1;

            // The instalment filter is chosen by matching the selected label against the
            // translated resource strings, so these must be the same strings that were added to
            // MethodNos.
            string method = Convert.ToString(SelectMethod!);

            if (method == Resources.withInstalment)
            {
                reminderRequest.HasPartlyPayment = true;
            }
            else if (method == Resources.withoutInstalment)
            {
                reminderRequest.HasPartlyPayment = false;
            }
            else if (method == Resources.all)
            {
                // Null means no instalment filter, so invoices with and without part payments both
                // come back. A label matching none of the three leaves the request's default
                // value.
                reminderRequest.HasPartlyPayment = null;
            }

            return reminderRequest;
        }

        /// <summary>
        /// The sender is the clicked row and must be an InvoiceCTE, or the cast throws. The
        /// dashboard opens as a modal dialog, and the code after ShowDialog runs only once the user
        /// has closed it.
        /// </summary>
        public async Task OpenPatientDashboard(object sender)
        {
            InvoiceCTE invoice = (InvoiceCTE)sender;
            Person person = await _endpointFactory.PersonEndpoint.GetPersonById(invoice.IdPerson);

            PatientDashboardView patientDashboardView = new PatientDashboardView();

            // Create and initialize PatientDashboardViewModel
            PatientDashboardViewModel pdvm = new PatientDashboardViewModel(SharedData.CurrentUser, _endpointFactory, SharedData.SelectedClinic, person, "", _liveUpdateService, "");
            pdvm.CameFromRecall = false;
            pdvm.CameFromReminder = true;
            pdvm.CameFromWaitingList = false;
            ViewModelBinder.Bind(pdvm, patientDashboardView, null);
            patientDashboardView.Owner = _ownerWindow;
            patientDashboardView.ShowDialog();

            // The person is loaded again after the dialog closes, so contact edits made in the
            // dashboard reach the rows below.
            person = await _endpointFactory.PersonEndpoint.GetPersonById(invoice.IdPerson);
            // The same invoice is looked up in each list that can hold a row for it; updateItem
            // ignores lists where it is absent.
            var itemToUpdate = InvoicesCTEOrig.FirstOrDefault(r => r.IdInvoice == invoice.IdInvoice);
            updateItem(person, itemToUpdate);
            _InvoicesOrig.Refresh();

            itemToUpdate = Invoices.FirstOrDefault(r => r.IdInvoice == invoice.IdInvoice);
            updateItem(person, itemToUpdate);
            _Invoices.Refresh();

            itemToUpdate = SelectInvoices.FirstOrDefault(r => r.IdInvoice == invoice.IdInvoice);
            updateItem(person, itemToUpdate);
            _SelectInvoices.Refresh();

        }
        /// <summary>
        /// A null row means the invoice is not in that list and nothing happens. Otherwise the
        /// row's email and its full phone number, built from prefix and number, are replaced with
        /// the person's current values.
        /// </summary>
        private void updateItem(Person? p, InvoiceCTE itemToUpdate)
        {
            if (itemToUpdate is not null)
            {
                itemToUpdate.Email = p.Email;
                itemToUpdate.Phone1 = Phone.CreateFullPhoneNumber(p.PrefixPhone1, p.Phone1);
            }
        }

        /// <summary>
        /// Returns false for a null invoice, for recipient types 1 and 2 without a person, for type
        /// 3 without a company, and for any other type. Otherwise the result is that of
        /// DownloadAndPrintReminder, true only when the PDF was created, saved and opened.
        /// </summary>
        private async Task<bool> CanBeDeliveredByPost(Invoice invoice, DocumentRequest request, Person? person = null, ClinicAcceptorCompany? company = null)
        {
            if (invoice == null)
                return false;

            switch (invoice.IdRecipientType)
            {
                // Types 1 and 2 are delivered to a person, the patient or the guarantor chosen by
                // the caller.
                case 1:
                case 2:
                    if (person == null) return false;
                    bool personValid = !string.IsNullOrWhiteSpace(person.FirstName)
                                    && !string.IsNullOrWhiteSpace(person.LastName)
                                    && !string.IsNullOrWhiteSpace(person.Address)
                                    && !string.IsNullOrWhiteSpace(person.PLC)
                                    && !string.IsNullOrWhiteSpace(person.City);
                    return await DownloadAndPrintReminder(request);

                // Type 3 is delivered to a clinic acceptor company.
                case 3:
                    if (company == null) return false;
                    bool companyNameValid = !string.IsNullOrWhiteSpace(company.Name);
                    bool companyAddressValid = !string.IsNullOrWhiteSpace(company.Address)
                                             && !string.IsNullOrWhiteSpace(company.PLC)
                                             && !string.IsNullOrWhiteSpace(company.City);
                    return await DownloadAndPrintReminder(request);

                default:
                    return false;
            }
        }
        /// <summary>
        /// Sends the checked rows by letter once the user confirms. The join maps each selected row
        /// to its raw invoice, dropping rows whose IdInvoice is no longer in InvoicesOrig, and the
        /// grouping by recipient type, person, guarantor and company gives one document per
        /// recipient. GroupBy builds all groups when the loop starts, so invoices removed by
        /// ReminderSent during the loop do not change them.
        /// </summary>
        public async Task LetterSelected()
        {
            IsDarkMode = true;
            SelectInvoices = new BindableCollection<InvoiceCTE>(this.Invoices.Where(x => x.IsSelected));

            ActionConfirmationView view = new ActionConfirmationView();
            ActionConfirmationViewModel actionViewModel = new ActionConfirmationViewModel(Resources.sendingReminders,
                    Resources.selectedPatients + ": " + SelectInvoices.Count + " \n" + Resources.sendTheseR);
            ViewModelBinder.Bind(actionViewModel, view, null);

            var dialogResult = view.ShowDialog();
            if (dialogResult == true)
            {
                try
                {
                    if (SelectInvoices.Any())
                    {
                        var grupos = SelectInvoices.Join(
                            InvoicesOrig,
                            s => s.IdInvoice,
                            o => o.IdInvoice,
                            (selected, original) => original)
                        .GroupBy(inv => new
                        {
                            inv.IdRecipientType,
                            inv.IdPerson,
                            inv.IdPersonGuarantor,
                            inv.IdClinicAcceptorCompany
                        });

                        foreach (var group in grupos)
                        {
                            var sampleInvoice = group.First();
                            // A group is skipped when any of its invoices has no setting for its
                            // next level: with settings for No 1 to 3, an invoice at ReminderNo 3
                            // would need No 4, so its whole group gets no letter.
                            if (group.Any(inv => ReminderSettings.FirstOrDefault(x => x.No == inv.ReminderNo + 1) == null))
                                continue;

                            // One request lists every invoice of the group in Ids, with IdInvoice
                            // left null, and it is used for a single CreateReminder call per
                            // group.
                            var request = new DocumentRequest
                            {
                                IdPerson = sampleInvoice.IdPerson,
                                IdInvoice = null,
                                IdClinic = _clinic.IdClinic,
                                IdMainCategory = 2,
                                IdCategory = 4,
                                DateFrom = DateTime.Now,
                                DateTo = DateTime.Now,
                                Ids = group.Select(id => id.IdInvoice).ToList()
                            };

                            // Recipient types other than 1, 2 and 3 match no case, and their
                            // groups are passed over without output.
                            switch (sampleInvoice.IdRecipientType)
                            {
                                case 1:
                                    if (await CanBeDeliveredByPost(sampleInvoice, request, sampleInvoice.Person, null))
                                    {
                                        foreach (var invoice in group)
                                        {
                                            // Each invoice is recorded with its own Person; in
                                            // this grouping they all share the same IdPerson.
                                            await ReminderSent(invoice, "Letter", invoice.Person, null);
                                        }
                                    }
                                    break;

                                case 2:
                                    if (sampleInvoice.IdPersonGuarantor != null)
                                    {
                                        // The guarantor is loaded once per group and used as the
                                        // addressee for every invoice in it.
                                        var person = await _endpointFactory.PersonEndpoint.GetPersonById(sampleInvoice.IdPersonGuarantor!);
                                        if (await CanBeDeliveredByPost(sampleInvoice, request, person, null))
                                        {
                                            foreach (var invoice in group)
                                            {
                                                await ReminderSent(invoice, "Letter", person, null);
                                            }
                                        }
                                    }
                                    break;

                                case 3:
                                    if (sampleInvoice.IdClinicAcceptorCompany != null)
                                    {
                                        var cac = await _endpointFactory.ClinicAcceptorCompanyEndpoint.GetClinicAcceptorCompanyById(sampleInvoice.IdClinicAcceptorCompany!);
                                        if (await CanBeDeliveredByPost(sampleInvoice, request, null, cac))
                                        {
                                            foreach (var invoice in group)
                                            {
                                                await ReminderSent(invoice, "Letter", null, cac);
                                            }
                                        }
                                    }
                                    break;
                            }
                        }
                        // Processed selections return here; a cancelled dialog, an empty selection
                        // or an exception falls through to the reset at the end.
                        IsDarkMode = false;
                        return;
                    }
                }
                catch (Exception ex)
                {
                    global::SELRELIA.CommonViews.Common.ExceptionHelper.ShowErrorView(ex);
                }
            }
            IsDarkMode = false;
        }
        /// <summary>
        /// Asks the document endpoint for the reminder PDF, saves it to the report folder from the
        /// client settings and opens it with the program registered for the file type. An empty
        /// byte array shows a message and returns false; any exception is shown and also returns
        /// false, so the caller records no reminder.
        /// </summary>
        public async Task<bool> DownloadAndPrintReminder(DocumentRequest request)
        {
            try
            {
                var (PDF, suggestedFileName) = await _endpointFactory.DocumentEndpoint.CreateReminder(request);

                if (PDF.Length == 0)
                {
                    DisplayInfoHelper.ShowShortInfoMessage(Resources.errorCreatingReminderPDF, true);
                    return false;
                }

                // A missing name becomes "Reminder_" followed by the current local time in
                // yyyyMMdd_HHmmss form and ".pdf".
                if (string.IsNullOrEmpty(suggestedFileName))
                    suggestedFileName = $"Reminder_{DateTime.Now:yyyyMMdd_HHmmss}.pdf";

                string routeToTempFile = ClientSettingsManager.ReturnReportRoute();
                string filePath = Path.Combine(routeToTempFile, suggestedFileName);
                // A file with the same name already in the folder is overwritten.
                await File.WriteAllBytesAsync(filePath, PDF);

                Process.Start(new ProcessStartInfo(filePath) { UseShellExecute = true });

                return true;
            }
            catch (Exception ex)
            {
                global::SELRELIA.CommonViews.Common.ExceptionHelper.ShowErrorView(ex);
                return false;
            }
        }

        /// <summary>
        /// Stores the reminder first, because its NewReminderCost is the amount CreateBooking
        /// books. The invoice is then removed from the raw and shown lists. If CreateBooking's
        /// FilterNew has already reloaded the lists without this invoice, FirstOrDefault finds
        /// nothing and removing null leaves the list unchanged.
        /// </summary>
        public async Task ReminderSent(Invoice invoice, string notType, Person? person, ClinicAcceptorCompany? cac)
        {
            Reminder rem = await CreateReminder(invoice, notType, person, cac);
            await CreateBooking(invoice, rem);
            _InvoicesOrig.Remove(invoice);
            _Invoices.Remove(Invoices.FirstOrDefault(x => x.IdInvoice == invoice.IdInvoice)!);
        }

        /// <summary>
        /// Builds a reminder booking with the shared booking factory from the invoice's calculation
        /// model, the new reminder fee and the name of the REMINDER booking case. First throws if
        /// SharedData.BookingCases lacks that case. The server inserts the booking and updates the
        /// invoice; a non-null result removes the invoice and reloads the lists with FilterNew.
        /// </summary>
        private async Task CreateBooking(Invoice invoice, Reminder rem)
        {
            Booking booking = PelleZo.Mapper.BookingMapper.MapToApiResponse(SharedData.BookingFactory.BookingReminder(PelleZo.Mapper.InvoiceMapper.MapToCalcModel(invoice), rem.NewReminderCost, SharedData.BookingCases.First(b => b.IdBookingCase == (int)Enums.BookingCase.REMINDER).Name));

            booking = await _endpointFactory.BookingEndpoint.InsertBookingAndUpdateInvoice(booking);

            if (booking != null)
            {
                _InvoicesOrig.Remove(invoice);
                await FilterNew();
            }
        }

        /// <summary>
        /// The new reminder is one level above the invoice's current one: an invoice at ReminderNo
        /// 0 gets reminder 1 and the Price of setting No 1. FirstOrDefault yields null when that
        /// setting is missing, so callers check for it before sending. Contact data is copied by
        /// channel: "SMS" needs a non-null person for the phone number, "Email" takes the person's
        /// address or else the company's, and any other type, such as "Letter", takes the postal
        /// address of the person or else the company.
        /// </summary>
        private async Task<Reminder> CreateReminder(Invoice invoice, string notType, Person? person, ClinicAcceptorCompany? cac)
        {
            Reminder rem = new Reminder();
            rem.IdInvoice = invoice.IdInvoice;
            rem.ReminderNo = invoice.ReminderNo + 1;
            rem.ReminderDate = DateTime.Now;
            rem.ReminderCost = invoice.ReminderCost;
            rem.PPCost = invoice.PPCost;
            rem.NewReminderCost = _reminderSettings.FirstOrDefault(x => x.No == rem.ReminderNo).Price;
            rem.NotificationType = notType;
            rem.InvoiceRemain = invoice.Remain;

            switch (notType)
            {
                case "SMS":
                    rem.Phone = Phone.CreateFullPhoneNumber(person.PrefixPhone1, person.Phone1);
                    break;

                case "Email":
                    rem.Email = person != null ? person.Email : cac?.Email;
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

            // The record is stored on the server, and the locally built object is returned to the
            // caller.
            await _endpointFactory.ReminderEndpoint.InsertReminder(rem);
            return rem;
        }


        /// <summary>
        /// Sends the checked rows by SMS once the user confirms. Rows are grouped by person and
        /// bill-at text, and each group gets one PDF, which is uploaded; its public link is
        /// appended to the clinic's SMS reminder text. Companies (recipient type above 2) cannot
        /// receive an SMS, so their groups only produce a message.
        /// </summary>
        public async void SMSSelected()
        {
            IsDarkMode = true;
            SelectInvoices = new BindableCollection<InvoiceCTE>(this.Invoices.Where(x => x.IsSelected).Select(t => (t)));

            ActionConfirmationView view = new ActionConfirmationView();
            ActionConfirmationViewModel actionViewModel = new ActionConfirmationViewModel(Resources.sendingReminders,
                    Resources.selectedPatients + ": " + SelectInvoices.Count + " \n" + Resources.sendTheseR);
            ViewModelBinder.Bind(actionViewModel, view, null);

            var dialogResult = view.ShowDialog();
            if (dialogResult == true)
            {
                try
                {
                    if (SelectInvoices.Any())
                    {
                        _ = (await _endpointFactory.MessagesEndPoint.GetClinicMessageStandardTextByTypeAndCategory(_clinic.IdClinic, (int)Enums.MessageTypes.Sms, (int)Enums.MessageCategory.Reminder)).FirstOrDefault()?.Text;
                        var grupos = SelectInvoices.Join(
                            InvoicesOrig,
                            s => s.IdInvoice,
                            o => o.IdInvoice,
                            (selected, original) => original)
                        .GroupBy(inv => new
                        {
                            inv.IdPerson,
                            inv.BillAtText,
                        });

                        foreach (var group in grupos)
                        {
                            var sampleInvoice = group.First();
                            // Same level check as for letters: a group with any invoice lacking a
                            // setting for its next reminder number is skipped entirely.
                            if (group.Any(inv => ReminderSettings.FirstOrDefault(x => x.No == inv.ReminderNo + 1) == null))
                                continue;

                            if (sampleInvoice.IdRecipientType > 2)
                            {
                                DisplayInfoHelper.ShowShortInfoMessage(Resources.sendingReminderViaSMS, true);
                                continue;
                            }

                            var request = new DocumentRequest
                            {
                                IdPerson = sampleInvoice.IdPerson,
                                IdClinic = _clinic.IdClinic,
                                IdMainCategory = 2,
                                IdCategory = 4, 
                                DateFrom = DateTime.Now,
                                DateTo = DateTime.Now,
                                Ids = group.Select(x => x.IdInvoice).ToList() // All the invoices
                            };
                            // DownloadReminder returns null only for an empty PDF and rethrows
                            // other errors, which end the whole loop through the catch below.
                            var pdfAttactment = await DownloadReminder(request);

                            if (pdfAttactment != null)
                            {
                                string publicReminderUrl = await _endpointFactory.DocumentEndpoint.UploadFileForDownloadAsync(pdfAttactment.Attachment, pdfAttactment.FileName, "pdf");
                                if (!string.IsNullOrWhiteSpace(publicReminderUrl))
                                {
                                    var texts = await _endpointFactory.MessagesEndPoint.GetClinicMessageStandardTextByTypeAndCategory(_clinic.IdClinic, (int)Enums.MessageTypes.Sms, (int)Enums.MessageCategory.Reminder);
                                    // Placeholders are filled from the invoice's person, and the
                                    // download link follows after a blank line.
                                    string finalMessage = CommonViews.Message.PlaceHolderHelper.ReplacePlaceHolders(texts.FirstOrDefault().Text, [sampleInvoice.Person!])
                                                            + "\n\n"
                                                            + publicReminderUrl;

                                    switch (sampleInvoice.IdRecipientType)
                                    {
                                        // A patient receives the SMS on their own phone; a
                                        // guarantor's number is used for type 2.
                                        case 1: // Person
                                            await SendSMSIfPersonHasMobilePhoneNumber(new SmsMessage { Text = finalMessage, IdClinic = _clinic.IdClinic }, sampleInvoice.Person!,
                                                group.ToList());
                                            break;

                                        case 2: // Tutor
                                            if (sampleInvoice.IdPersonGuarantor != null)
                                            {
                                                Person tutor = await _endpointFactory.PersonEndpoint.GetPersonById(sampleInvoice.IdPersonGuarantor!);
                                                await SendSMSIfPersonHasMobilePhoneNumber(new SmsMessage { Text = finalMessage, IdClinic = _clinic.IdClinic }, tutor,
                                                    group.ToList());
                                            }
                                            break;
                                    }
                                }
                            }
                        }
                        IsDarkMode = false;
                        return;
                    }
                }
                catch (Exception ex)
                {
                    global::SELRELIA.CommonViews.Common.ExceptionHelper.ShowErrorView(ex);
                }
            }
            IsDarkMode = false;
        }

        /// <summary>
        /// Builds the full number from prefix and number and sends only if it is a valid mobile
        /// number. Only a successful send records a reminder for each invoice in the group and
        /// shows a success note; an invalid number shows an error, and a failed send records
        /// nothing.
        /// </summary>
        private async Task SendSMSIfPersonHasMobilePhoneNumber(SmsMessage sms, Person person, List<Invoice> group)
        {
            string personMobilePhoneNumber = Phone.CreateFullPhoneNumber(person.PrefixPhone1, person.Phone1);
            if (PhoneNumberUtils.CheckIfValidMobileNumber(personMobilePhoneNumber))
            {
                sms.To = personMobilePhoneNumber;
                if (await CommonViews.Message.MessageHelper.TrySendSms(_endpointFactory, person, sms))
                {
                    foreach (var invoice in group)
                    {
                        await ReminderSent(invoice, "SMS", person, null);
                    }
                    DisplayInfoHelper.ShowShortInfoMessage($"{Resources.reminderCreatedFor} {person.FirstName} {person.LastName}", true, InfoType.Success);
                }
            }
            else
            {
                // Show error
                DisplayInfoHelper.ShowInfoMessage(Resources.notPossibleToSendMessage, Resources.noMobilePhoneNumberFor + person.FirstName + " " + person.LastName);
            }
        }

        /// <summary>
        /// Creates, saves and opens the reminder PDF like DownloadAndPrintReminder, but returns its
        /// bytes and file name as an attachment. An empty PDF returns null, while any exception is
        /// shown and then rethrown to the caller.
        /// </summary>
        public async Task<EmailAttachment> DownloadReminder(DocumentRequest request)
        {
            try
            {

                var (PDF, suggestedFileName) = await _endpointFactory.DocumentEndpoint.CreateReminder(request);

                if (PDF.Length == 0)
                {
                    DisplayInfoHelper.ShowShortInfoMessage(Resources.errorCreatingReminderPDF, true);
                    return null;
                }

                if (string.IsNullOrEmpty(suggestedFileName))
                    suggestedFileName = $"Reminder_{DateTime.Now:yyyyMMdd_HHmmss}.pdf";

                string routeToTempFile = ClientSettingsManager.ReturnReportRoute();
                string filePath = Path.Combine(routeToTempFile, suggestedFileName);
                await File.WriteAllBytesAsync(filePath, PDF);

                Process.Start(new ProcessStartInfo(filePath) { UseShellExecute = true });

                return new EmailAttachment { Attachment = PDF, FileName = suggestedFileName };
            }
            catch (Exception ex)
            {
                global::SELRELIA.CommonViews.Common.ExceptionHelper.ShowErrorView(ex);
                throw;
            }
        }

        /// <summary>
        /// Sends the checked rows by email once the user confirms. Invoices are grouped by person
        /// and bill-at text, and for each group the clinic's email reminder template supplies the
        /// subject and HTML body, with the group's PDF attached. The reminder-level check runs per
        /// group before the recipient switch, and only a successful send records reminders for that
        /// group's invoices.
        /// </summary>
        public async void EmailSelected()
        {
            IsDarkMode = true;
            SelectInvoices = new BindableCollection<InvoiceCTE>(this.Invoices.Where(x => x.IsSelected).Select(t => (t)));

            var view = new ActionConfirmationView();
            var actionViewModel = new ActionConfirmationViewModel(
                Resources.sendingReminders,
                Resources.selectedPatients + ": " + SelectInvoices.Count + " \n" + Resources.sendTheseR);
            ViewModelBinder.Bind(actionViewModel, view, null);

            var dialogResult = view.ShowDialog();
            if (dialogResult == true)
            {
                try
                {
                    if (SelectInvoices.Any())
                    {
                        await _endpointFactory.MessagesEndPoint.GetEmailSettingsByClinic(_clinic.IdClinic);

                        var grupos = SelectInvoices.Join(
                            InvoicesOrig,
                            s => s.IdInvoice,
                            o => o.IdInvoice,
                            (selected, original) => original)
                        .GroupBy(inv => new
                        {
                            inv.IdPerson,
                            inv.BillAtText,
                        });

                        foreach (var group in grupos)
                        {
                            var sampleInvoice = group.First();
                            var messageTextsForReminder = await _endpointFactory.MessagesEndPoint.GetClinicMessageStandardTextByTypeAndCategory(_clinic.IdClinic, (int)Enums.MessageTypes.Email, (int)Enums.MessageCategory.Reminder);
                            var messageText = messageTextsForReminder.FirstOrDefault();

                            DocumentRequest request = new DocumentRequest
                            {
                                IdPerson = sampleInvoice.IdPerson,
                                IdInvoice = null,
                                IdClinic = _clinic.IdClinic,
                                IdMainCategory = 2,
                                IdCategory = 4,
                                DateFrom = DateTime.Now,
                                DateTo = DateTime.Now,
                                Ids = group.Select(id => id.IdInvoice).ToList() // Todos los IDs de la factura
                            };

                            EmailAttachment pdfAttachments = await DownloadReminder(request);
                            // A group whose PDF came back empty gets no email and no reminder
                            // record.
                            if (pdfAttachments == null)
                                continue;
                            List<EmailAttachment> attachments = [pdfAttachments];

                            EmailMessage email = new EmailMessage
                            {
                                Subject = messageText.Subject,
                                HTMLBody = messageText.Text,
                                Attachments = attachments,
                                IdClinic = _clinic.IdClinic
                            };

                            if (ReminderSettings.FirstOrDefault(x => x.No == sampleInvoice.ReminderNo + 1) != null)
                            {
                                switch (sampleInvoice.IdRecipientType)
                                {
                                    case 1: // PERSON
                                        // A patient is addressed with the email of the invoice's
                                        // person and their first and last name.
                                        if (await SendEmailIfPersonHasMailAddress(email, sampleInvoice.Person!.Email, sampleInvoice.Person.FirstName + " " + sampleInvoice.Person.LastName))
                                        {
                                            foreach (var invoice in group.ToList())
                                            {
                                                await ReminderSent(invoice, "Email", invoice.Person, null);
                                            }
                                        }
                                        break;

                                    case 2: // TUTOR
                                        if (sampleInvoice.IdPersonGuarantor != null)
                                        {
                                            var person = await _endpointFactory.PersonEndpoint.GetPersonById(sampleInvoice.IdPersonGuarantor!);
                                            if (await SendEmailIfPersonHasMailAddress(email, person.Email, person.FirstName + " " + person.LastName))
                                            {
                                                foreach (var invoice in group.ToList())
                                                {
                                                    await ReminderSent(invoice, "Email", person, null);
                                                }
                                            }
                                        }
                                        break;

                                    case 3: // ACCEPTOR
                                        if (sampleInvoice.IdClinicAcceptorCompany != null)
                                        {
                                            var cac = await _endpointFactory.ClinicAcceptorCompanyEndpoint
                                                .GetClinicAcceptorCompanyById(sampleInvoice.IdClinicAcceptorCompany!);
                                            // A company must be found and have a valid address;
                                            // its name and extra name are used in the messages.
                                            if (cac != null && await SendEmailIfPersonHasMailAddress(email, cac.Email, cac.Name + " " + cac.ExtraName))
                                            {
                                                foreach (var invoice in group.ToList())
                                                {
                                                    await ReminderSent(invoice, "Email", null, cac);
                                                }
                                            }
                                        }
                                        break;
                                }
                            }
                        }
                        IsDarkMode = false;
                        return;
                    }
                }
                catch (Exception ex)
                {
                    global::SELRELIA.CommonViews.Common.ExceptionHelper.ShowErrorView(ex);
                }
            }
            IsDarkMode = false;
        }

        /// <summary>
        /// Sends only when the address has a valid format, returning true after a successful send
        /// and a confirmation message. An invalid address opens a modal info dialog that names the
        /// recipient; both that case and a failed send return false, so the caller records no
        /// reminder.
        /// </summary>
        private async Task<bool> SendEmailIfPersonHasMailAddress(EmailMessage email, string address, string acceptor)
        {
            if (EmailValidation.IsValidEmailFormat(address))
            {
                email.To = address;
                if (await CommonViews.Message.MessageHelper.TrySendEmail(_endpointFactory, null, email))
                {
                    DisplayInfoHelper.ShowInfoMessage(Resources.emailSent, Resources.emailSentTo + " " + acceptor);
                    return true;
                }
            }
            else
            {
                var view = new InfoView();
                var actionViewModel = new InfoViewModel(Resources.notPossibleToSendMessage, Resources.noEmailFor + acceptor);
                ViewModelBinder.Bind(actionViewModel, view, null);
                view.ShowDialog();
            }
            return false;
        }

        /// <summary>
        /// Checks every shown row that has the same IdPerson as the clicked row; rows hidden by the
        /// search text are left unchanged.
        /// </summary>
        public void SelectSamePerson(object rowContext)
        {
            var invoice = rowContext as InvoiceCTE;
            if (invoice != null)
            {
                string personId = invoice.IdPerson;
                foreach (var groupedInvoice in Invoices)
                {
                    if (groupedInvoice.IdPerson == personId)
                    {
                        groupedInvoice.IsSelected = true;
                    }
                }
            }
        }

        /// <summary>
        /// Unchecks every shown row of the clicked row's person, the mirror of SelectSamePerson.
        /// </summary>
        public void DeselectSamePerson(object rowContext)
        {
            var invoice = rowContext as InvoiceCTE;
            if (invoice != null)
            {
                string personId = invoice.IdPerson;
                foreach (var groupedInvoice in Invoices)
                {
                    if (groupedInvoice.IdPerson == personId)
                    {
                        groupedInvoice.IsSelected = false;
                    }
                }
            }
        }
        /// <summary>
        /// Asks the screen to close with a dialog result of false; the returned task is not
        /// awaited.
        /// </summary>
        public void Close()
        {
            this.TryCloseAsync(false);
        }
    }
}

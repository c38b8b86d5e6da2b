/*
 * Shows one clinic's invoices from the last 24 months and narrows them by invoice status and by
 * free search text. The constructor fills the status and practitioner lists from SharedData, and
 * WindowLoaded then fetches invoices from the server. StatusMenuLoaded builds the status menu
 * items in code once, and clicking one of them reloads invoices for that status. Typing filters
 * the cached allInvoices in memory without calling the server. Edit opens the invoice editor as a
 * modal dialog, and OpenDashboard passes the selected invoice's treatment to DashboardOpened
 * subscribers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using PelleZo;
using SELRELIA.Treatments.Views;
using SELRELIA.Library.Api;
using PelleZo.ApiResponse;
using SELRELIA.Library.Classes;
using SELRELIA.CommonViews.Common;
using PelleZo.ApiRequest;
using Caliburn.Micro;
using System.Windows.Controls;
using System.Windows.Input;
using SELRELIA.Translations;

namespace SELRELIA.Treatments.ViewModels
{
    public class InvoicesViewModel : Screen
    {
        #region Fields


        private User _currentUser;
        public TreatmentsToolBoxViewModel ToolboxViewModel { get; set; }

        /// <summary>
        /// Supplies the invoice and treatment endpoints used by the loads, by OpenDashboard and by
        /// OpenAddInvoiceView.
        /// </summary>
        public EndpointFactory _endpointFactory;

        private Clinic _selectedClinic;
        public Clinic SelectedClinic
        {
            get
            {
                return _selectedClinic;
            }
            set
            {
                _selectedClinic = value;
                NotifyOfPropertyChange(() => SelectedClinic);
            }
        }

        /// <summary>
        /// Raised by OpenDashboard with this view model as sender and the treatment fetched for
        /// SelectedInvoice.
        /// </summary>
        public EventHandler<Treatment> DashboardOpened;

        private BindableCollection<Employee> _practitioners;
        public BindableCollection<Employee> Practitioners
        {
            get
            {
                return _practitioners;
            }
            set
            {
                _practitioners = value;
                NotifyOfPropertyChange(() => Practitioners);
            }
        }

        /// <summary>
        /// Holds the last server result before any search text is applied. Filter always searches
        /// this list rather than InvoiceList, so deleting search text widens the results again. It
        /// stays null until a load succeeds.
        /// </summary>
        List<Invoice> allInvoices;

        private BindableCollection<InvoiceStatus> _InvoiceStatusList;
        public BindableCollection<InvoiceStatus> InvoiceStatusList
        {
            get
            {
                return _InvoiceStatusList;
            }
            set
            {
                _InvoiceStatusList = value;
                NotifyOfPropertyChange(() => InvoiceStatusList);
            }
        }

        /// <summary>
        /// Starts as a new instance rather than null, so a request can read IdInvoiceStatus before
        /// any choice is made. LoadBasicData then sets it to the first shared status, or to null if
        /// that list is empty.
        /// </summary>
        private InvoiceStatus _selectedInvoiceStatus = new InvoiceStatus();
        public InvoiceStatus SelectedInvoiceStatus
        {
            get
            {
                return _selectedInvoiceStatus;
            }
            set
            {
                _selectedInvoiceStatus = value;
                NotifyOfPropertyChange(() => SelectedInvoiceStatus);
            }
        }


        private BindableCollection<Invoice> _InvoiceList;
        public BindableCollection<Invoice> InvoiceList
        {
            get
            {
                return _InvoiceList;
            }
            set
            {
                _InvoiceList = value;
                NotifyOfPropertyChange(() => InvoiceList);
            }
        }

        /// <summary>
        /// OpenDashboard checks only for null, so with this initial value it still asks the server
        /// for the treatment of an empty invoice.
        /// </summary>
        private Invoice _selectedInvoice = new Invoice();
        public Invoice SelectedInvoice
        {
            get
            {
                return _selectedInvoice;
            }
            set
            {
                _selectedInvoice = value;
                NotifyOfPropertyChange(() => SelectedInvoice);
            }
        }

        /// <summary>
        /// Set by StatusMenuLoaded from the menu's ListView. While it is null, the status items
        /// have not been built yet.
        /// </summary>
        private ListView _statusListViewInvoice;
        public ListView StatusListViewInvoice
        {
            get
            {
                return _statusListViewInvoice;
            }
            set
            {
                _statusListViewInvoice = value;
                NotifyOfPropertyChange(() => StatusListViewInvoice);
            }
        }


        /// <summary>
        /// Cleared whenever the status changes, and read by TextChanged as the search text.
        /// </summary>
        public string _word = "";
        public string Word
        {
            get
            {
                return _word;
            }
            set
            {
                _word = value;
                NotifyOfPropertyChange(() => Word);
            }
        }



        #endregion Fields

        #region Constructors



        /// <summary>
        /// LoadBasicData contains no await, so it runs to completion here and the status and
        /// practitioner lists are filled before the constructor returns.
        /// </summary>
        public InvoicesViewModel(User currentUser, EndpointFactory endpointFactory, Clinic selectedClinic)
        {
            _currentUser = currentUser;
            _endpointFactory = endpointFactory;
            SelectedClinic = selectedClinic;
            LoadBasicData();
        }

        #endregion Constructors

        #region Methods


        public async Task WindowLoaded(object sender, EventArgs args)
        {
            try
            {
                await LoadData();
            }
            catch (Exception eX)
            {
                ExceptionHelper.ShowErrorView(eX);
            }
        }



        public async Task LoadData()
        {
            try
            {

                // The window runs from 24 months before the local clock's current time up to that
                // time, and it is recomputed on every call. Empty strings and a null HasPP are
                // sent for the filters this screen does not use.
                InvoicesRequest request = new InvoicesRequest
                {
                    IdClinic = SelectedClinic.IdClinic,
                    DateFrom = DateTime.Now.AddMonths(-24),
                    DateTo = DateTime.Now,
                    IdTreatment = "",
                    IdInvoiceStatus = SelectedInvoiceStatus.IdInvoiceStatus,
                    IsCostEstimate = false,
                    IdPerson = "",
                    IdEmployee = "",
                    HasPP = null
                };


                allInvoices = await _endpointFactory.InvoiceEndpoint.GetInvoicesByRequest(request);
                // Sorts newest InvoiceDate first and breaks ties by IdInvoice in descending string
                // order. For example, IDs "9" and "10" on the same date list "9" first, because
                // '9' sorts after '1'.
                InvoiceList = new BindableCollection<Invoice>(allInvoices.OrderByDescending(t => t.InvoiceDate).ThenByDescending(t => t.IdInvoice));

            }
            catch (Exception ex)
            {
                ExceptionHelper.ShowErrorView(ex);
            }

        }

        public async Task LoadBasicData()
        {
            try
            {
                // Builds a new collection from the shared statuses, so the "all" entry that
                // LoadStatuses adds lands only in this screen's copy.
                InvoiceStatusList = new BindableCollection<InvoiceStatus>(SharedData.InvoiceStatuses);
                SelectedInvoiceStatus = InvoiceStatusList.FirstOrDefault();
                Practitioners = new BindableCollection<Employee>(SharedData.CompanyPractitioners);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ShowErrorView(ex);
            }
        }

        public async Task LoadInvoicesByStatusAsync()
        {
            try
            {


                // Unlike LoadData, this request leaves IsCostEstimate unset and removes cost
                // estimates from the response on the client side instead.
                InvoicesRequest request = new InvoicesRequest
                {
                    IdClinic = SelectedClinic.IdClinic,
                    DateFrom = DateTime.Now.AddMonths(-24),
                    DateTo = DateTime.Now,
                    IdTreatment = "",
                    IdInvoiceStatus = SelectedInvoiceStatus.IdInvoiceStatus,
                    IdPerson = "",
                    IdEmployee = "",
                    HasPP = null
                };


                allInvoices = (await _endpointFactory.InvoiceEndpoint.GetInvoicesByRequest(request)).Where(i => !i.IsCostEstimate).ToList();

                InvoiceList = new BindableCollection<Invoice>(allInvoices.Where(i => !i.IsCostEstimate).OrderByDescending(t => t.InvoiceDate).ThenByDescending(t => t.IdInvoice));

            }
            catch (Exception ex)
            {
                ExceptionHelper.ShowErrorView(ex);
            }
        }


        public async Task StatusMenuLoaded(object sender, EventArgs args)
        {
            try
            {
                // Builds the items only on the first load of the menu. Later Loaded events keep
                // the existing items and the current selection.
                if (StatusListViewInvoice == null)
                {
                    StatusListViewInvoice = sender as ListView;
                    await LoadStatuses();
                }


            }
            catch (Exception eX)
            {
                ExceptionHelper.ShowErrorView(eX);
            }


        }


        public async Task LoadStatuses()
        {
            try
            {
                // Appends an "all" status, which carries whatever IdInvoiceStatus a new
                // InvoiceStatus has, and then creates one ListViewItem for each status except
                // InWork. The status itself is stored as the item's DataContext.
                StatusListViewInvoice.Items.Clear();
                bool first = true;
                ListViewItem selected = null;
                InvoiceStatus all = new InvoiceStatus { Name = Resources.all };
                 InvoiceStatusList.Add(all);
                foreach (var status in InvoiceStatusList.Where(s => s.IdInvoiceStatus != (int)Enums.InvoiceStatuses.InWork))
                {

                    var item = new ListViewItem();


                    // Only the first shown status is checked here: if the current selection has id
                    // 0, that first status becomes selected.
                    if (first)
                    {
                        first = false;
                        if (SelectedInvoiceStatus.IdInvoiceStatus == 0)
                        {
                            SelectedInvoiceStatus = status;
                            selected = item;
                        }
                    }
                    // Swaps SelectedInvoiceStatus for the matching instance from the list, so the
                    // click handler's reference comparison later sees the same object. For
                    // example, if the selected id is 3, the item whose status has id 3 becomes the
                    // highlighted one.
                    if (SelectedInvoiceStatus != null)
                    {
                        if (status.IdInvoiceStatus == SelectedInvoiceStatus.IdInvoiceStatus)
                        {
                            SelectedInvoiceStatus = status;
                            selected = item;
                        }
                    }

                    item.DataContext = status;

                    StackPanel stack = new StackPanel();
                    stack.Orientation = Orientation.Horizontal;
                    item.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Left;

                    TextBlock text = new TextBlock();
                    text.Text = status.Name;
                    text.Margin = new System.Windows.Thickness(20, 5, 20, 5);
                    text.VerticalAlignment = System.Windows.VerticalAlignment.Center;
                    stack.Children.Add(text);

                    item.Content = stack;

                    // Each item takes the ListViewItemColumnNoStyle style from the InvoicesView
                    // resources. If GetView does not return an InvoicesView, this line throws and
                    // the error view is shown.
                    var view = GetView() as InvoicesView;
                    var style2 = view.Resources["ListViewItemColumnNoStyle"] as System.Windows.Style;
                    item.Style = style2;


                    StatusListViewInvoice.Items.Add(item);
                }

                // With no selection, the first status in the list and the first item are selected.
                // Otherwise the matched item is highlighted, and if no id matched, selected stays
                // null and nothing is highlighted.
                if (SelectedInvoiceStatus == null)
                {
                    SelectedInvoiceStatus = InvoiceStatusList[0];
                    StatusListViewInvoice.SelectedItem = StatusListViewInvoice.Items[0];
                }
                else
                {
                    StatusListViewInvoice.SelectedItem = selected;
                }
            }
            catch (Exception eX)
            {
                ExceptionHelper.ShowErrorView(eX);
            }
        }


        /// <summary>
        /// The statuses are compared by reference, so clicking the item that is already selected
        /// starts no reload.
        /// </summary>
        public async Task ListViewStatus_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                var selected = (sender as ListView).SelectedItem;

                if (selected != null)
                {
                    ListViewItem item = selected as ListViewItem;
                    if (SelectedInvoiceStatus != (item.DataContext as InvoiceStatus))
                    {
                        // Resets the search text, because the reload replaces InvoiceList with an
                        // unfiltered list.
                        Word = "";
                        SelectedInvoiceStatus = item.DataContext as InvoiceStatus;
                        LoadInvoicesByStatusAsync();
                    }
                }
            }
            catch (Exception eX)
            {
                ExceptionHelper.ShowErrorView(eX);
            }
        }


        public async Task EditButtonClick(object sender, EventArgs args)
        {
            await OpenAddInvoiceView(_endpointFactory, SelectedInvoice);
        }

        public void CloseButtonClick(object sender, EventArgs args)
        {
            // Closes this screen and passes false as the dialog result.
            TryCloseAsync(false);
        }


        public void FocusTextBox(object sender, EventArgs args)
        {
            (sender as TextBox).Focus();
        }


        /// <summary>
        /// Rebuilds InvoiceList from allInvoices. If allInvoices is still null, or an invoice has a
        /// null Person field, the search throws and the error view is shown.
        /// </summary>
        protected void Filter(string searchString)
        {
            try
            {
                InvoiceList = SearchInvoices(allInvoices, searchString);
                NotifyOfPropertyChange(() => InvoiceList);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ShowErrorView(ex);
            }
        }

        /// <summary>
        /// Splits the text on single spaces and narrows the result once per word: a word keeps an
        /// invoice if any listed field contains it. For example, "anna 12" keeps invoices where
        /// some field contains "ANNA" and some field contains "12". Empty text or a double space
        /// yields an empty word, which matches every invoice, and null text returns the full sorted
        /// list.
        /// </summary>
        public static BindableCollection<Invoice> SearchInvoices(List<Invoice> Invoices, string text)
        {
            BindableCollection<Invoice> result = new BindableCollection<Invoice>(Invoices.OrderByDescending(t => t.InvoiceDate).ThenByDescending(t=>t.IdInvoice));
            if (text == null)
            {
                return result;
            }


            string[] words = text.Split(' ');

            foreach (var searchString in words)
            {
                // Names, city, PLC and birthday are compared in upper case. PersonNo and IdInvoice
                // are compared against the upper-cased word, and TotalAmount against the word as
                // typed. Amounts and birthdays are matched in their ToString form for the current
                // culture.
                result = new BindableCollection<Invoice>(result.Where(t => (
                    t.Person.PersonNo.ToString().Contains(searchString.ToUpper())
                || t.IdInvoice.ToString().Contains(searchString.ToUpper())
                || t.Person.FirstName.ToUpper().Contains(searchString.ToUpper())
                || t.Person.LastName.ToUpper().Contains(searchString.ToUpper())
                || t.Person.City.ToUpper().Contains(searchString.ToUpper())
                || t.Person.PLC.ToUpper().Contains(searchString.ToUpper())
                || t.TotalAmount.ToString().Contains(searchString)
                || t.Person.Birthday.ToString().ToUpper().Contains(searchString.ToUpper())
                )
                ));
            }
            return result;
        }


        /// <summary>
        /// Every change reruns the whole search from allInvoices rather than narrowing the previous
        /// result.
        /// </summary>
        public void TextChanged(object sender, EventArgs args)
        {
            Filter(Word);


        }


        /// <summary>
        /// Opens the invoice or cost estimate in the invoice editor with its lines and its
        /// treatment's catalog, as the patient dashboard's EditInvoice does. The list's initial
        /// empty selection opens nothing.
        /// </summary>
        public static async Task OpenAddInvoiceView(EndpointFactory endpointFactory, Invoice invoice)
        {
            try
            {
                if (string.IsNullOrEmpty(invoice?.IdInvoice))
                    return;
                // The treatment is fetched only to find its article catalog. If no shared catalog
                // matches, the editor receives null.
                Treatment treatment = await endpointFactory.TreatmentEndpoint.GetTreatmentById(invoice.IdTreatment);
                List<TreatmentLine> lines = await endpointFactory.TreatmentEndpoint.GetInvoiceTreatmentLinesExtended(invoice);
                var articleCatalog = SharedData.ArticleCatalogs.Where(c => c.IdArticleCatalog == treatment.IdArticleCatalog).FirstOrDefault();
                InvoiceView iw = new InvoiceView();
                // Gives the editor the current culture, which WPF bindings use when they format
                // dates and numbers.
                iw.Language = System.Windows.Markup.XmlLanguage.GetLanguage(System.Globalization.CultureInfo.CurrentCulture.Name);
                InvoiceViewModel vm = new InvoiceViewModel(endpointFactory, invoice, new BindableCollection<TreatmentLine>(lines), articleCatalog);
                ViewModelBinder.Bind(vm, iw, null);
                // Blocks until the editor closes. The invoice list is not reloaded here
                // afterwards.
                iw.ShowDialog();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ShowErrorView(ex);
            }
        }

        public async Task OpenDashboard(object sender, EventArgs args)
        {
            if (SelectedInvoice != null)
            {
                Treatment t = await _endpointFactory.TreatmentEndpoint.GetTreatmentById(SelectedInvoice.IdTreatment);
                // Nothing happens if no handler is attached. The fetched treatment is passed as
                // is, even if the server returns null.
                DashboardOpened?.Invoke(this, t);

            }
        }





        #endregion Methods

    }
}

/*
 * Lists one clinic's cost estimates, which are invoices fetched with IsCostEstimate set, from the
 * last 24 months. The list is filtered by a status picked from a menu built in code and narrowed
 * further by free-text search. The constructor fills the status and practitioner lists from
 * SharedData and preselects the Open status. The view's Loaded events then fetch invoices and
 * build the status menu, since the menu needs the ListView that raises the event. Clicking a
 * status refetches from the endpoint, while typing filters the cached allInvoices in memory, and
 * the selected invoice can be opened in the invoice editor or passed as its treatment to
 * DashboardOpened.
 */
using Caliburn.Micro;
using SELRELIA.CommonViews.Common;
using SELRELIA.Library.Api;
using SELRELIA.Library.Classes;
using SELRELIA.Treatments.Views;
using PelleZo.ApiRequest;
using PelleZo.ApiResponse;
using SELRELIA.Translations;
using PelleZo;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;


namespace SELRELIA.Treatments.ViewModels
{
    public class CostEstimatesViewModel : Screen
    {
        /// <summary>
        /// Supplies the invoice endpoint used by both fetch methods and the treatment endpoint used
        /// by OpenDashboard.
        /// </summary>
        public EndpointFactory _endpointFactory;
        private Clinic _selectedClinic;

        public TreatmentsToolBoxViewModel ToolboxViewModel { get; set; }

        public Clinic SelectedClinic
        {
            get => _selectedClinic;
            set { _selectedClinic = value; NotifyOfPropertyChange(() => SelectedClinic); }
        }

        /// <summary>
        /// A public delegate field rather than an event, so any code holding the view model can
        /// invoke or replace it, not only add handlers.
        /// </summary>
        public EventHandler<Treatment> DashboardOpened;

        private BindableCollection<Employee> _practitioners;

        public BindableCollection<Employee> Practitioners
        {
            get => _practitioners;
            set { _practitioners = value; NotifyOfPropertyChange(() => Practitioners);}
        }

        private BindableCollection<CostEstimateStatus> _costEstimateStatusList;

        public BindableCollection<CostEstimateStatus> CostEstimateStatusList
        {
            get => _costEstimateStatusList;
            set { _costEstimateStatusList = value; NotifyOfPropertyChange(() => CostEstimateStatusList); }
        }

        /// <summary>
        /// Starts as an empty status object, so the fetch methods and LoadStatuses can read its id
        /// without a null check before a real status is chosen.
        /// </summary>
        private CostEstimateStatus _selectedCEStatus = new CostEstimateStatus();

        public CostEstimateStatus SelectedCEStatus
        {
            get => _selectedCEStatus;
            set { _selectedCEStatus = value; NotifyOfPropertyChange(() => SelectedCEStatus); }
        }

        private BindableCollection<Treatment> _costEstimateList;

        public BindableCollection<Treatment> CostEstimateList
        {
            get => _costEstimateList;
            set { _costEstimateList = value; NotifyOfPropertyChange(() => CostEstimateList); }
        }

        /// <summary>
        /// Captured from the sender of the first StatusMenuLoaded call. LoadStatuses fills its
        /// Items directly, so the menu is not bound to CostEstimateStatusList.
        /// </summary>
        private ListView _statusListViewCE;
        public ListView StatusListViewCE
        {
            get => _statusListViewCE;
            set { _statusListViewCE = value; NotifyOfPropertyChange(() => StatusListViewCE); }
        }

        public string _word;

        public string Word
        {
            get => _word;
            set { _word = value; NotifyOfPropertyChange(() => Word); }
        }

        /// <summary>
        /// The unfiltered result of the last fetch. Search filters this list, not InvoiceList, so
        /// deleting search words brings back invoices that an earlier word had removed.
        /// </summary>
        private List<Invoice> allInvoices;

        private BindableCollection<Invoice> _InvoiceList;

        public BindableCollection<Invoice> InvoiceList
        {
            get => _InvoiceList;
            set { _InvoiceList = value; NotifyOfPropertyChange(() => InvoiceList); }
        }

        private Invoice _selectedInvoice = new Invoice();

        public Invoice SelectedInvoice
        {
            get => _selectedInvoice;
            set { _selectedInvoice = value; NotifyOfPropertyChange(() => SelectedInvoice); }
        }

        /// <summary>
        /// LoadBasicData is not awaited, but it contains no await, so it runs to completion before
        /// the constructor returns and SelectedCEStatus is already set.
        /// </summary>
        public CostEstimatesViewModel(EndpointFactory endpointFactory, Clinic selectedClinic)
        {
            _endpointFactory = endpointFactory;
            SelectedClinic = selectedClinic;

            LoadBasicData();
        }

        public async Task WindowLoaded(object sender, EventArgs args)
        {
            try
            {
                await LoadData();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ShowErrorView(ex);
            }
        }

        public async Task LoadData()
        {
            try
            {
                // The window is recomputed from the clock on each call, running from 24 months
                // before now up to now, and only the selected status id narrows it.
                InvoicesRequest Filter = new()
                {
                    IdClinic = SelectedClinic.IdClinic,
                    DateFrom = DateTime.Now.AddMonths(-24),
                    DateTo = DateTime.Now,
                    IdTreatment = "",
                    IdCostEstimateStatus = SelectedCEStatus.IdCostEstimateStatus,
                    IsCostEstimate = true,
                    IdPerson = "",
                    IdEmployee = "",
                };

                allInvoices = await _endpointFactory.InvoiceEndpoint.GetInvoicesByRequest(Filter);

                // Newest invoice date first; invoices with the same date are ordered by IdInvoice,
                // highest first. SearchInvoices applies the same order.
                InvoiceList = new BindableCollection<Invoice>(allInvoices.OrderByDescending(t => t.InvoiceDate).
                ThenByDescending(t => t.IdInvoice));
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
                CostEstimateStatusList = new BindableCollection<CostEstimateStatus>(SharedData.CostEstimateStatuses);

                // Prefers the status whose id equals the Open enum value and otherwise takes the
                // first status. It is null when SharedData has no statuses.
                SelectedCEStatus = CostEstimateStatusList.FirstOrDefault(s => s.IdCostEstimateStatus == (int)Enums.CostEstimateStatuses.Open) ??
                    CostEstimateStatusList.FirstOrDefault();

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
                // Builds the same request as LoadData, so a change to the filter or the sort has
                // to be made in both methods.
                InvoicesRequest Filter = new()
                {
                    IdClinic = SelectedClinic.IdClinic,
                    DateFrom = DateTime.Now.AddMonths(-24),
                    DateTo = DateTime.Now,
                    IdTreatment = "",
                    IdCostEstimateStatus = SelectedCEStatus.IdCostEstimateStatus,
                    IsCostEstimate = true,
                    IdPerson = "",
                    IdEmployee = "",
                };

                allInvoices = await _endpointFactory.InvoiceEndpoint.GetInvoicesByRequest(Filter);

                InvoiceList = new BindableCollection<Invoice>(allInvoices.OrderByDescending(t => t.InvoiceDate).
                ThenByDescending(t => t.IdInvoice));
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
                // Only the first Loaded event builds the menu. Without this return, each reload
                // would append another "all" entry to CostEstimateStatusList and rebuild the
                // items.
                if (StatusListViewCE != null)
                {
                    return;
                }
                StatusListViewCE = sender as ListView;

                await LoadStatuses();

            }
            catch (Exception ex)
            {
                ExceptionHelper.ShowErrorView(ex);
            }
        }

        public async Task LoadStatuses()
        {
            try
            {
                StatusListViewCE.Items.Clear();

                bool isFirst = true;
                ListViewItem selectedItem = null;

                var CEStatusAll = new CostEstimateStatus
                {
                    Name = Resources.all
                };

                // The "all" entry gets only a name, is appended after the real statuses and stays
                // in CostEstimateStatusList itself.
                CostEstimateStatusList.Add(CEStatusAll);

                foreach (var cestatus in CostEstimateStatusList)
                {
                    var myLVI = new ListViewItem();

                    if (isFirst)
                    {
                        isFirst = false;
                        // When the current selection has id 0, the first status becomes the
                        // selection. The check below can still move it to a later status with a
                        // matching id.
                        if (SelectedCEStatus.IdCostEstimateStatus == 0)
                        {
                            SelectedCEStatus = cestatus;
                            selectedItem = myLVI;
                        }
                    }

                    // Each status whose id equals the selection's id overwrites selectedItem, so
                    // the last match is the one highlighted.
                    if (SelectedCEStatus != null && cestatus.IdCostEstimateStatus == SelectedCEStatus
                            .IdCostEstimateStatus)
                    {
                        SelectedCEStatus = cestatus;
                        selectedItem = myLVI;
                    }

                    myLVI.DataContext = cestatus;

                    var stackPanel = new StackPanel
                    {
                        Orientation = Orientation.Horizontal
                    };

                    myLVI.HorizontalContentAlignment = HorizontalAlignment.Left;

                    TextBlock textBlockCEStatus = new()
                    {
                        Text = cestatus.Name,
                        Margin = new Thickness(20, 5, 20, 5),
                        VerticalAlignment = VerticalAlignment.Center
                    };
                    stackPanel.Children.Add(textBlockCEStatus);

                    myLVI.Content = stackPanel;

                    // The style is looked up by key in CostEstimatesView's resources, so this only
                    // works once that view is attached to this model.
                    var style = (GetView() as CostEstimatesView).Resources["ListViewItemColumnNoStyle"] as Style;

                    myLVI.Style = style;

                    StatusListViewCE.Items.Add(myLVI);
                }

                // Falls back to the first entry in both the status list and the menu.
                if (SelectedCEStatus == null)
                {
                    SelectedCEStatus = CostEstimateStatusList[0];
                    StatusListViewCE.SelectedItem = StatusListViewCE.Items[0];
                }
                else
                {
                    StatusListViewCE.SelectedItem = selectedItem;
                }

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
                var selectedItem = (sender as ListView).SelectedItem;
                if (selectedItem is null)
                {
                    return;
                }
                var listViewItem = selectedItem as ListViewItem;
                // Compares references, so clicking the item that is already selected neither
                // clears the search nor refetches.
                if (SelectedCEStatus != listViewItem.DataContext as CostEstimateStatus)
                {
                    // The search text is cleared because the fetch that follows replaces
                    // InvoiceList with the unfiltered, sorted list for the new status.
                    Word = "";
                    SelectedCEStatus = listViewItem.DataContext as CostEstimateStatus;

                    await LoadInvoicesByStatusAsync();
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ShowErrorView(ex);
            }
        }

        public async Task EditButtonClick(object sender, EventArgs args)
        {
            await OpenAddTreatmentView();
        }

        public void CloseButtonClick(object sender, EventArgs args)
        {
            // Not awaited; false is passed as the dialog result.
            TryCloseAsync(false);
        }

        public void FocusTextBox(object sender, EventArgs args)
        {
            (sender as TextBox).Focus();
        }

        protected void Filter(string searchString)
        {
            try
            {
                // Searches allInvoices rather than the current InvoiceList, so each keystroke
                // starts again from the full fetch.
                InvoiceList = SearchInvoices(allInvoices, searchString);
                NotifyOfPropertyChange(() => InvoiceList);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ShowErrorView(ex);
            }
        }

        /// <summary>
        /// Static and works only on the list passed in. The status filter has already been applied
        /// by the fetch, and this method only narrows by text.
        /// </summary>
        public static BindableCollection<Invoice> SearchInvoices(List<Invoice> Invoices, string text)
        {
            // This sorted list is returned as is only when the text is null. An empty text still
            // enters the loop and returns the match of its single empty word.
            var result = new BindableCollection<Invoice>(Invoices.OrderByDescending(t => t.InvoiceDate).
                ThenByDescending(t => t.IdInvoice));

            if (text == null)
            {
                return result;
            }

            // Splits on single spaces, so a double space yields an empty word. For example, "ann
            // oslo" gives three words, and the empty middle word matches every invoice, so it
            // removes nothing.
            var words = text.Split(' ');

            for (var i = 0; i < words.Length; i++)
            {
                var searchString = words[i].ToString();

                // Each word narrows the previous word's result, so every word of the search text
                // has to match. The sorted order, newest first, is kept.
                result = new BindableCollection<Invoice>(result
             .Where(t =>
             t.Person.PersonNo.ToString().Contains(searchString.ToUpper()) ||
              t.IdInvoice.ToString().Contains(searchString.ToUpper()) ||
              t.Person.FirstName.ToUpper().Contains(searchString.ToUpper()) ||
              t.Person.LastName.ToUpper().Contains(searchString.ToUpper()) ||
               t.Person.City.ToUpper().Contains(searchString.ToUpper()) ||
                t.Person.PLC.ToUpper().Contains(searchString.ToUpper()) ||
                t.TotalAmount.ToString().Contains(searchString) ||
                t.Person.Birthday.ToString().ToUpper().Contains(searchString.ToUpper())
             ));
            }

            return result;
        }

        /// <summary>
        /// Runs the search on every text change using the bound Word value.
        /// </summary>
        public void TextChanged(object sender, EventArgs args)
        {
            Filter(Word);
        }

        public async Task OpenAddTreatmentView()
        {
            // A cost estimate is an invoice of its treatment; the dashboard opens it in the
            // invoice editor like any invoice.
            await InvoicesViewModel.OpenAddInvoiceView(_endpointFactory, SelectedInvoice);
        }

        public async Task OpenDashboard(object sender, EventArgs args)
        {
            // SelectedInvoice starts as an empty Invoice, so this check only stops a null set
            // through the binding. The treatment is fetched by the invoice's IdTreatment and
            // passed to any subscribers.
            if (SelectedInvoice != null)
            {
                var SelectedTreatment = await _endpointFactory.TreatmentEndpoint.GetTreatmentById(SelectedInvoice.IdTreatment);

                DashboardOpened?.Invoke(this, SelectedTreatment);
            }
        }
    }
}

/*
 * Backs a clinic's treatment list screen. The constructor copies statuses and practitioners from
 * SharedData, and WindowLoaded then fetches treatments for the selected clinic and status over the
 * last 24 months. The raw result is kept in allTreatments, and a sorted bindable copy is kept in
 * Treatments. The status menu is built in code once, on its first Loaded event, with an extra
 * entry named from Resources.all. Clicking a different status clears the search word and
 * refetches, while typing refilters allTreatments locally without a request.
 */
using Caliburn.Micro;
using CalculationsService;
using SELRELIA.CommonViews.Common;
using SELRELIA.Library.Api;
using SELRELIA.Library.Classes;
using SELRELIA.Translations;
using SELRELIA.Treatments.Views;
using PelleZo;
using PelleZo.ApiRequest;
using PelleZo.ApiResponse;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows.Input;
using Action = System.Action;

namespace SELRELIA.Treatments.ViewModels
{
    public class TreatmentsViewModel : Screen
    {
        private User _currentUser;
        public EndpointFactory _endpointFactory;

        public TreatmentsToolBoxViewModel ToolboxViewModel { get; set; }

        private Clinic _selectedClinic;
        public Clinic SelectedClinic
        {
            get { return _selectedClinic; }
            set { _selectedClinic = value;
                NotifyOfPropertyChange(() => SelectedClinic);
            }
        }

        private Treatment _selectedTreatment;
        public Treatment SelectedTreatment
        {
            get { return _selectedTreatment; }
            set { _selectedTreatment = value;
                NotifyOfPropertyChange(() => SelectedTreatment);
            }
        }

        public EventHandler<Treatment> DashboardOpened;

        /// <summary>
        /// Unsorted result of the last fetch. Filter always searches this list rather than
        /// Treatments, so removing a keyword brings rows back. It is null until the first fetch
        /// completes.
        /// </summary>
        List<Treatment> allTreatments;

        private BindableCollection<Treatment> _treatments = new BindableCollection<Treatment>();
        public BindableCollection<Treatment> Treatments
        {
            get { return _treatments; }
            set
            {
                _treatments = value;
                NotifyOfPropertyChange(() => Treatments);
            }
        }

        private BindableCollection<Employee> _practitioners;
        public BindableCollection<Employee> Practitioners
        {
            get { return _practitioners; }
            set
            {
                _practitioners = value;
                NotifyOfPropertyChange(() => Practitioners);
            }
        }

        private BindableCollection<TreatmentStatus> _treatmentStatusList;
        public BindableCollection<TreatmentStatus> TreatmentStatusList
        {
            get { return _treatmentStatusList; }
            set { _treatmentStatusList = value;
                NotifyOfPropertyChange(() => TreatmentStatusList);
            }
        }

        /// <summary>
        /// Replaced in the constructor by the first shared status, or by null if SharedData has
        /// none.
        /// </summary>
        private TreatmentStatus _selectedStatus = new TreatmentStatus();
        public TreatmentStatus SelectedStatus
        {
            get { return _selectedStatus; }
            set
            {
                _selectedStatus = value;
                NotifyOfPropertyChange(() => SelectedStatus);
            }
        }

        /// <summary>
        /// Taken from the first StatusMenuLoaded sender; being non-null also marks the menu as
        /// already built.
        /// </summary>
        private ListView _statusListView;
        public ListView StatusListView
        {
            get { return _statusListView; }
            set
            {
                _statusListView = value;
                NotifyOfPropertyChange(() => StatusListView);
            }
        }

        /// <summary>
        /// Search box text. TextChanged reads it, and picking another status clears it.
        /// </summary>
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



        public TreatmentsViewModel(User currentUser,EndpointFactory endpointFactory, Clinic selectedClinic)
        {
            _currentUser = currentUser;
            _endpointFactory = endpointFactory;
            SelectedClinic = selectedClinic;
            // LoadBasicData contains no await, so it runs to completion synchronously here, and
            // the statuses and practitioners are set before the constructor returns.
            LoadBasicData();
        }

        public async Task WindowLoaded(object sender, EventArgs args)
        {
            try
            {
                // The treatment fetch waits for the window's Loaded event, where it can be awaited
                // and its errors reach this catch.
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
                // Selected clinic and status, with From 24 months before To, which is now.
                var treatmentRequest = new TreatmentsRequest()
                {
                    IdClinic = this.SelectedClinic.IdClinic,
                    From = DateTime.Now.AddMonths(-24),
                    To = DateTime.Now,
                    IdTreatmentStatus = SelectedStatus.IdTreatmentStatus,
                    Number= 1.2M
                };

                allTreatments = await _endpointFactory.TreatmentEndpoint.GetAll(treatmentRequest);

                // Newest first: CreationDate descending, then IdTreatment descending for ties. For
                // example, two treatments of the same date with ids 7 and 9 list 9 first.
                Treatments=new BindableCollection<Treatment>(allTreatments.OrderByDescending(t => t.CreationDate).ThenByDescending(t => t.IdTreatment));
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
                TreatmentStatusList = new BindableCollection<TreatmentStatus>(SharedData.TreatmentStatuses);
                // The first shared status becomes the selection; LoadStatuses later matches it
                // against the menu entries by id.
                SelectedStatus = TreatmentStatusList.FirstOrDefault();
                Practitioners = new BindableCollection<Employee>(SharedData.CompanyPractitioners);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ShowErrorView(ex);
            }
        }

        public async Task LoadTreatmentsByStatusAsync()
        {
            try
            {
                // Same request as LoadData but without Number, sent after a status click so the
                // list follows the new SelectedStatus.
                var treatmentRequest = new TreatmentsRequest()
                {
                    IdClinic = this.SelectedClinic.IdClinic,
                    From = DateTime.Now.AddMonths(-24),
                    To = DateTime.Now,
                    IdTreatmentStatus = SelectedStatus.IdTreatmentStatus
                };

                allTreatments = await _endpointFactory.TreatmentEndpoint.GetAll(treatmentRequest);

                Treatments = new BindableCollection<Treatment>(allTreatments.OrderByDescending(t => t.CreationDate).ThenByDescending(t => t.IdTreatment));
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
                // WPF can raise Loaded again when the control is reloaded. Returning here keeps
                // the menu, and the entry LoadStatuses appends, from being built twice.
                if(StatusListView!=null)
                {
                    return;
                }
                StatusListView = sender as ListView;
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
                // Items are added directly as ListViewItem objects rather than through
                // ItemsSource, so the list is cleared first.
                StatusListView.Items.Clear();
                bool first = true;
                ListViewItem firstElement = null;

                TreatmentStatus allStatus = new TreatmentStatus()
                { Name = Resources.all };

                // Appended to TreatmentStatusList itself, so it becomes the last menu entry and
                // stays in that collection afterwards.
                TreatmentStatusList.Add(allStatus);

                foreach (TreatmentStatus ts in TreatmentStatusList)
                {
                    ListViewItem item = new ListViewItem();
                    if (first)
                    {
                        first = false;

                        // When the current status has id 0, the first entry in the list is taken
                        // as the selection.
                        if (SelectedStatus.IdTreatmentStatus == 0)
                        {
                            SelectedStatus = ts;
                            firstElement = item;
                        }
                    }
                    if(SelectedStatus != null)
                    {
                        // Matching is by id, not reference, and a later match overwrites an
                        // earlier one, so the last entry with the selected id becomes the selected
                        // item.
                        if(ts.IdTreatmentStatus==SelectedStatus.IdTreatmentStatus)
                        {
                            SelectedStatus = ts;
                            firstElement = item;
                        }
                    }
                    // The click handler reads the status back from this DataContext.
                    item.DataContext = ts;
                    StackPanel stackpanel = new StackPanel { Orientation = Orientation.Horizontal };
                    item.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Left;
                    TextBlock text = new TextBlock();
                    text.Text = ts.Name;
                    text.Margin = new System.Windows.Thickness(20, 5, 20, 5);
                    text.VerticalAlignment = System.Windows.VerticalAlignment.Center;
                    stackpanel.Children.Add(text);
                    item.Content = stackpanel;
                    // Needs the screen's view to be a bound TreatmentsView. Otherwise reading
                    // Resources throws and the catch shows the error view.
                    var itemStyle = (((this.GetView() as TreatmentsView)!).Resources["ListViewItemColumnNoStyle"] as System.Windows.Style);
                    item.Style = itemStyle;
                    
                    StatusListView.Items.Add(item);
                }
                // With no selection the first entry is selected. Otherwise firstElement is
                // selected, which stays null if no entry matched.
                if (SelectedStatus == null)
                {
                    SelectedStatus = TreatmentStatusList[0];
                    StatusListView.SelectedItem = StatusListView.Items[0];
                }
                else
                {
                    StatusListView.SelectedItem = firstElement;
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
                
                if ((sender as ListView)!.SelectedItem is not null)
                {
                    ListViewItem lvi = (sender as ListView)!.SelectedItem as ListViewItem;
                    // Reference comparison: clicking the entry that is already selected does
                    // nothing, so no refetch happens.
                    if (SelectedStatus != (lvi!.DataContext as TreatmentStatus))
                    {
                        // Cleared because the refetch replaces Treatments with the unfiltered list
                        // for the new status.
                        Word = "";
                        SelectedStatus = lvi.DataContext as TreatmentStatus;
                        // Not awaited, so this handler returns before the fetch ends; the fetch
                        // handles its own errors.
                        LoadTreatmentsByStatusAsync();
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ShowErrorView(ex);
            }
        }

        public void EditButtonClick(object sender, EventArgs args)
        {
            OpenAddTreatmentView();
        }

        public void CloseButtonClick(object sender, EventArgs args)
        {
            // Passes false as the dialog result; the returned task is not awaited.
            TryCloseAsync(false);
        }

        public void FocusTextBox(object sender, EventArgs args)
        {
            (sender as TextBox)!.Focus();
        }

        /// <summary>
        /// Before any fetch allTreatments is null, so LINQ throws on it and the catch shows the
        /// error view.
        /// </summary>
        protected void Filter(string searchString)
        {
            try
            {
                Treatments = SearchTreatments(allTreatments, searchString);
                NotifyOfPropertyChange(() => Treatments);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ShowErrorView(ex);
            }
        }

        /// <summary>
        /// Returns all treatments sorted newest first, narrowed by each space-separated keyword;
        /// null text returns them all.
        /// </summary>
        public static BindableCollection<Treatment> SearchTreatments(List<Treatment> treatments, string text)
        {
            var ret = new BindableCollection<Treatment>(treatments.OrderByDescending(t => t.CreationDate).ThenByDescending(t => t.IdTreatment));
            if (text == null)
            {
                return ret;
            }

            // Splitting on single spaces turns a double space into an empty keyword, and Contains
            // with an empty string is true, so that keyword keeps every row. For example, "ANNA
            // 12" keeps rows where some field contains ANNA and some field contains 12.
            string[] keywords = text.Split(' ');
            foreach (string searchString in keywords)
            {
                // Each keyword is tested against the result of the previous pass, so every keyword
                // must match. Text fields are compared in upper case. Total is compared as is, in
                // the current culture's number format.
                ret = new BindableCollection<Treatment>(ret.Where(
                    t =>
                    t.Person.PersonNo.ToString().Contains(searchString.ToUpper())
                    || (t.Person.FirstName ?? string.Empty).ToUpper().Contains(searchString.ToUpper())
                    || (t.Person.LastName ?? string.Empty).ToUpper().Contains(searchString.ToUpper())
                    || (t.Person.City ?? string.Empty).ToUpper().Contains(searchString.ToUpper())
                    || (t.Person.PLC ?? string.Empty).ToUpper().Contains(searchString.ToUpper())
                    || t.Total.ToString().Contains(searchString)
                    || t.Person.Birthday.ToString().ToUpper().Contains(searchString.ToUpper())
                    ));
            }
            return ret;
        }

        /// <summary>
        /// Each change refilters from allTreatments; no request is sent.
        /// </summary>
        public void TextChanged(object sender, EventArgs args)
        {
            Filter(Word);
        }

        /// <summary>
        /// Opens the selected treatment in the treatment editor, in a window of its own, as the
        /// patient dashboard opens one: once the editor has loaded, InitView with the treatment,
        /// its person and whether it is a cost estimate. Nothing selected opens nothing.
        /// </summary>
        public void OpenAddTreatmentView()
        {
            var treatment = SelectedTreatment;
            if (treatment is null)
                return;
            // The editor reuses the practitioner list loaded here and the shared calculations
            // manager.
            var viewModel = new AddTreatmentViewModel(_endpointFactory, SelectedClinic, null, Practitioners, SharedData.CalculationsManager);
            var view = new AddTreatmentView();
            ViewModelBinder.Bind(viewModel, view, null);
            // InitView waits for Loaded so it runs once the editor view exists. The treatment is
            // held in a local, so a later change of SelectedTreatment does not affect it.
            view.Loaded += async (sender, args) => await viewModel.InitView(treatment, treatment.Person, treatment.IsCostEstimate);
            // ShowDialog blocks here until the editor window closes.
            new System.Windows.Window { Content = view }.ShowDialog();
        }

        public void OpenDashboard(object sender, EventArgs args)
        {
            // Subscribers get this view model as sender and the selected treatment; nothing is
            // raised without a selection.
            if(SelectedTreatment is not null)
            {
                DashboardOpened?.Invoke(this, SelectedTreatment);
            }
        }
    }
}

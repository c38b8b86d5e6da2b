/*
 * Lets the user pick a cost estimate status from the shared status list, as a Caliburn.Micro
 * screen with Save and Close. The constructor sets the starting selection by id. When the view's
 * list control first loads, StatusMenuLoaded stores that control, and LoadStatuses fills it in
 * code with one styled item per status, then highlights the selected one. Clicks on the list copy
 * the clicked item's status into SelectedCostEstimateStatus. Save and Close both close the screen,
 * passing true or false as the result.
 */
using Caliburn.Micro;
using SELRELIA.CommonViews.Common;
using SELRELIA.Library.Classes;
using PelleZo.ApiResponse;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace SELRELIA.Treatments.ViewModels
{
    public class ChangeTreatmentStatusViewModel : Screen
    {
        #region Public Properties

        CostEstimateStatus _selectedCostEstimateStatus;
        /// <summary>
        /// Set only by the first StatusMenuLoaded call; while it is null, LoadStatuses cannot run.
        /// </summary>
        public ListView PaymentMethodListView { get; private set; }

        public CostEstimateStatus SelectedCostEstimateStatus
        {
            get => _selectedCostEstimateStatus;
            set
            {
                this._selectedCostEstimateStatus = value;
                this.NotifyOfPropertyChange(() => SelectedCostEstimateStatus);
            }
        }

        public List<CostEstimateStatus> CostEstimateStatuses { get; set; }

        #endregion

        #region Constructors

        public ChangeTreatmentStatusViewModel(CostEstimateStatus costEstimateStatus)
        {
            CostEstimateStatuses = SharedData.CostEstimateStatuses;

            // Takes the instance from the shared list, not the argument, so the reference
            // comparison in the click handler matches list items. First throws if no status has
            // that id.
            SelectedCostEstimateStatus = CostEstimateStatuses.First(s => s.IdCostEstimateStatus == costEstimateStatus.IdCostEstimateStatus);
        }

        #endregion

        #region Public Methods

        public async Task StatusMenuLoaded(object sender, EventArgs args)
        {
            try
            {
                // Later load events return here, so the items are built only once.
                if (PaymentMethodListView is not null)
                    return;

                PaymentMethodListView = sender as ListView;
                await LoadStatuses();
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
                // The items are ListViewItem objects added in LoadStatuses, so SelectedItem is the
                // container and the status is its DataContext.
                var selectedItem = (sender as ListView).SelectedItem;
                if (selectedItem is not null)
                {
                    var selectedListViewItem = selectedItem as ListViewItem;
                    // Reference comparison; the setter, and its change notification, runs only
                    // when a different status was clicked.
                    if (SelectedCostEstimateStatus !=
                        (selectedListViewItem.DataContext as CostEstimateStatus))
                        SelectedCostEstimateStatus = selectedListViewItem.DataContext as CostEstimateStatus;
                }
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
                // Needs PaymentMethodListView already set; if it is null, the exception is caught
                // and shown below.
                PaymentMethodListView.Items.Clear();
                var first = true;
                ListViewItem currentSource = null;
                foreach (var costEstimateStatus in CostEstimateStatuses)
                {
                    var ll = new ListViewItem();

                    #region First Selection

                    if (first)
                    {
                        first = false;
                        // An id of 0 means no real status is selected. Example: the selection has
                        // id 0 and the statuses have ids 1, 2, 3, so status 1 becomes selected and
                        // its item is remembered.
                        if (SelectedCostEstimateStatus.IdCostEstimateStatus == 0)
                        {
                            SelectedCostEstimateStatus = costEstimateStatus;
                            currentSource = ll;
                        }
                    }

                    #endregion

                    #region Selection

                    // Points the selection at the list's own instance and remembers its item, so
                    // it can be highlighted after the loop. If two statuses share an id, the later
                    // one wins.
                    if (SelectedCostEstimateStatus is not null &&
                        costEstimateStatus.IdCostEstimateStatus == SelectedCostEstimateStatus.IdCostEstimateStatus)
                    {
                        SelectedCostEstimateStatus = costEstimateStatus;
                        currentSource = ll;
                    }

                    #endregion

                    ll.DataContext = costEstimateStatus;
                    ll.Margin = new Thickness(1, 2, 5, 1);

                    WrapPanel panel = new WrapPanel();
                    panel.Orientation = System.Windows.Controls.Orientation.Horizontal;

                    TextBlock tb = new TextBlock();
                    tb.Text = costEstimateStatus.Name;
                    tb.Margin = new Thickness(2, 5, 2, 5);
                    tb.VerticalAlignment = System.Windows.VerticalAlignment.Center;
                    // A fixed width keeps the names aligned, whatever their length.
                    tb.Width = 70;

                    panel.Children.Add(tb);

                    ll.Content = panel;

                    // Reads the item style from the attached view's resources, so the view must be
                    // a ChangeTreatmentStatusView.
                    var resources = (GetView(null) as Views.ChangeTreatmentStatusView).Resources;
                    var style = resources["ListViewItemColumnNoStyle"] as System.Windows.Style;
                    ll.Style = style;

                    PaymentMethodListView.Items.Add(ll);
                }

                if (SelectedCostEstimateStatus is null)
                {
                    SelectedCostEstimateStatus = CostEstimateStatuses?.FirstOrDefault();
                    // Falls back to the first item. An empty status list throws here, and the
                    // exception is shown through the handler.
                    PaymentMethodListView.SelectedItem = PaymentMethodListView.Items[0];
                }
                else
                {
                    // This stays null if no status matched the id, which leaves the list with
                    // nothing highlighted.
                    PaymentMethodListView.SelectedItem = currentSource;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ShowErrorView(ex);
            }
        }

        public void Close()
        {
            // Closes with a false result; the close task is not awaited.
            TryCloseAsync(false);
        }

        public void Save()
        {
            // Closes with a true result, which marks the chosen status as accepted.
            TryCloseAsync(true);
        }
        #endregion
    }
}

/*
 * Shows the active, button-flagged clinic booking accounts as a list of payment methods and keeps
 * the user's pick in SelectedMethod. The constructor filters the shared account list and
 * preselects its first entry. When the view's ListView loads, the list items are built once in
 * code, each item's DataContext holding its account, and the matching item is selected. A
 * left-button release on the list copies the clicked item's account into SelectedMethod.
 * TakeSelectedMethod closes with a true result and Close with false, so the choice only counts on
 * the true path.
 */
using Caliburn.Micro;
using SELRELIA.CommonViews.Common;
using SELRELIA.Library.Api;
using SELRELIA.Library.Classes;
using SELRELIA.Library.Services;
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
    public class SelectPaymentMethodViewModel : Screen
    {
        private EndpointFactory _endpointFactory;
        private ClinicBookingAccount _selectedMethod;
        /// <summary>
        /// Set only by the first load event, and kept so that later loads do not rebuild the items.
        /// </summary>
        public ListView PaymentMethodListView { get; private set; }

        public List<ClinicBookingAccount> ClinicBookingAccounts { get; set; }

        public ClinicBookingAccount SelectedMethod
        {
            get
            {
                return _selectedMethod;
            }
            set
            {
                _selectedMethod = value;
                NotifyOfPropertyChange(() => SelectedMethod);
            }
        }

        public SelectPaymentMethodViewModel(EndpointFactory ef)
        {
            _endpointFactory = ef;

            // Only active accounts flagged as buttons are offered; when none match,
            // the selection starts as null.
            ClinicBookingAccounts = SharedData.ClinicBookingAccounts.Where(c => c.AccountCode.IsButton && c.IsActive).ToList();
             
            SelectedMethod = ClinicBookingAccounts.FirstOrDefault();
        }

        public async Task LoadAccountCodes()
        {

        }

        public async Task StatusMenuLoaded(object sender, EventArgs args)
        {
            try
            {
                    // Only the first sender is taken: once the ListView is stored, further load
                    // events return before rebuilding the list.
                    if (PaymentMethodListView != null)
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
                var control = (sender as ListView).SelectedItem;

                if (control != null)
                {
                    // The items are ListViewItem objects added by LoadStatuses, so SelectedItem is
                    // the item container itself and its DataContext carries the account.
                    ListViewItem lvi = control as ListViewItem;

                    if (lvi == null)
                    {
                        return;
                    }

                    var status = lvi.DataContext as ClinicBookingAccount;


                    // Assigning only on a change avoids a redundant property-change notification.
                    if (this.SelectedMethod != status)
                        this.SelectedMethod = status;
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

                // Clearing first lets a repeated call rebuild the list without duplicates.
                PaymentMethodListView.Items.Clear();

                bool first = true;
                ListViewItem selectedItem = null;

                foreach (var account in ClinicBookingAccounts)
                {
                    ListViewItem lvi = new ListViewItem();

                    if (first == true)
                    {
                        first = false;

                        // When the preselected account has IdAccountCode 0, the first account in
                        // the list is taken as the selection.
                        if (SelectedMethod.IdAccountCode == 0)
                        {
                            SelectedMethod = account;
                            selectedItem = lvi;
                        }

                    }

                    // Matching is by IdAccountCode, not by reference, and the list's own instance
                    // replaces SelectedMethod; with accounts whose ids are 5 and 7 and a
                    // preselection with id 7, the second item becomes selectedItem.
                    if (SelectedMethod != null && account.IdAccountCode == SelectedMethod.IdAccountCode)
                    {
                        SelectedMethod = account;
                        selectedItem = lvi;
                    }

                    lvi.DataContext = account;
                    lvi.Margin = new Thickness(2, 2, 2, 1);

                    WrapPanel wp = new WrapPanel();
                    wp.Orientation = Orientation.Horizontal;

                

                    TextBlock ln = new TextBlock();

                    ln.Text = account.ButtonName;
                    ln.Margin = new Thickness(0, 2, 0, 2);
                    ln.VerticalAlignment = VerticalAlignment.Center;
                    ln.TextAlignment = TextAlignment.Center;
                    ln.Width = 90;
                    ln.Height = 18;

                    wp.Children.Add(ln);

                    // The style comes from the attached SelectPaymentMethodView's resources, so
                    // this loop needs the view to exist, which holds when it is called from the
                    // load event.
                    Style style = ((this.GetView() as Views.SelectPaymentMethodView).Resources["ListViewItemColumnNoStyle"] as Style);

                    lvi.Content = wp;
                    lvi.Style = style;


                    // add the item to the list

                    PaymentMethodListView.Items.Add(lvi);

                }

                // With no selection, the first account and the first item are chosen; otherwise
                // the item recorded in the loop is selected.
                if (SelectedMethod == null)
                {
                    SelectedMethod = ClinicBookingAccounts.FirstOrDefault();
                    PaymentMethodListView.SelectedItem = PaymentMethodListView.Items[0];
                }
                else
                {
                    PaymentMethodListView.SelectedItem = selectedItem;
                }

            }
            catch (Exception ex)
            {
                ExceptionHelper.ShowErrorView(ex);
            }



        }

        public void Close()
        {
            TryCloseAsync(false);
        }

        public void TakeSelectedMethod()
        {
            TryCloseAsync(true);
        }
    }


    
}

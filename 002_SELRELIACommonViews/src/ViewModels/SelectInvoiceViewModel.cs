/*
 * Lets the user choose one invoice from a grid. The selection starts at the first invoice. A
 * double-click on a row picks that row, and the select action keeps the current Invoice; both
 * close the dialog with a true result, while Close returns false.
 */
using Caliburn.Micro;
using SELRELIA.CommonViews.Views;
using PelleZo.ApiResponse;
using MaterialDesignThemes.Wpf;
using System.Threading.Tasks;
using System.Windows.Input;
using SELRELIA.CommonViews.Common;
using System.Windows.Controls;
using System.Windows;


namespace SELRELIA.CommonViews.ViewModels
{
    public class SelectInvoiceViewModel : Screen
    {

        private BindableCollection<Invoice> _invoices;
        private Invoice _invoice;

        public Invoice Invoice
        {
            get { return _invoice; }
            set
            {
                _invoice = value;
                NotifyOfPropertyChange(() => Invoice);
            }
        }

        public BindableCollection<Invoice> Invoices
        {
            get { return _invoices; }
            set
            {
                _invoices = value;
                NotifyOfPropertyChange(() => Invoices);
            }
        }

        public SelectInvoiceViewModel(BindableCollection<Invoice> invoices)
        {
            Invoices = invoices;
            // Preselects the first invoice, so the collection passed in must contain at least one
            // item.
            Invoice = Invoices[0];
        }

        public async Task HandlePreviewMouseDoubleClick(MouseButtonEventArgs e)
        {
            // Finds the DataGridRow under the mouse. A double-click on a header or on empty space
            // gives no row, and the dialog stays open.
            DataGridRow? dgr = GetHitElement.GetTargetElement(e) as DataGridRow;
            if (dgr != null)
            {
                Invoice? invoice = dgr.DataContext as Invoice;
                if (invoice != null)
                {
                    Invoice = invoice;
                    TryCloseAsync(true);
                }
            }
        }

        public void SelectInvoice()
        {
            // Confirms whatever Invoice currently holds, either the preselected first invoice or
            // the last one assigned.
            TryCloseAsync(true);
        }

        public void Close()
        {
            TryCloseAsync(false);
        }
    }
}

/*
 * Code-behind for a WPF window; construction does nothing beyond building the elements declared in
 * XAML.
 */
using System.Windows.Controls;
using System.Windows;
using SELRELIA.CommonViews.ViewModels;

namespace SELRELIA.CommonViews.Views
{
    /// <summary>
    /// Interaction logic for InvoiceJournalView.xaml
    /// </summary>
    public partial class InvoiceJournalView : Window
    {

        public InvoiceJournalView()
        {
            // Must run before any named element from the markup is used.
            InitializeComponent();
        }

    }
}

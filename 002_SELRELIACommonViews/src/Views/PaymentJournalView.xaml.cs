/*
 * Code-behind for a WPF window whose content is entirely declared in its XAML file.
 */
using System.Windows.Controls;
using System.Windows;
using SELRELIA.CommonViews.ViewModels;

namespace SELRELIA.CommonViews.Views
{
    /// <summary>
    /// Interaction logic for PaymentJournalView.xaml
    /// </summary>
    public partial class PaymentJournalView : Window
    {

        public PaymentJournalView()
        {
            // Builds the XAML-defined controls for the window.
            InitializeComponent();
        }

    }
}

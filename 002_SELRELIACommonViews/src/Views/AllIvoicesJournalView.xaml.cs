/*
 * WPF window code-behind with construction limited to loading the paired XAML layout.
 */
using System.Windows;
using System.Windows.Controls;
namespace SELRELIA.CommonViews.Views
{
    /// <summary>
    /// Interaction logic for AllIvoicesJournalView.xaml
    /// </summary>
    public partial class AllIvoicesJournalView : Window
    {
        public AllIvoicesJournalView()
        {
            // Creates the XAML-declared controls; code that uses them must follow this call.
            InitializeComponent();
        }
    }
}

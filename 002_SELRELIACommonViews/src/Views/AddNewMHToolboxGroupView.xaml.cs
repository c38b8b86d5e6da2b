/*
 * Partial WPF window class that only builds its content from the paired XAML.
 */
using System.Windows;
using System.Windows.Controls;
namespace SELRELIA.CommonViews.Views
{
    /// <summary>
    /// Interaction logic for AddNewMHToolboxGroupView.xaml
    /// </summary>
    public partial class AddNewMHToolboxGroupView : Window
    {
        public AddNewMHToolboxGroupView()
        {
            // Loads the XAML tree and hooks up its named elements and event handlers.
            InitializeComponent();
        }
    }
}

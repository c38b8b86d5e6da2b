/*
 * Code-behind of a WPF window with no logic beyond loading its XAML layout.
 */
using System.Windows;

namespace SELRELIA.CommonViews.Views
{
    /// <summary>
    /// Interaction logic for AddEditBookkeepingAccountView.xaml
    /// </summary>
    public partial class AddEditBookkeepingAccountView : Window
    {
        public AddEditBookkeepingAccountView()
        {
            // Creates the elements declared in the markup.
            InitializeComponent();
        }
    }
}

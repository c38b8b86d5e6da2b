/*
 * WPF window code-behind with no logic here beyond loading its XAML-defined content.
 */
using System.Windows;
using System.Windows.Controls;
namespace SELRELIA.CommonViews.Views
{
    /// <summary>
    /// Interaction logic for AddEditCompanyCancelingReasonView.xaml
    /// </summary>
    public partial class AddEditCompanyCancelingReasonView : Window
    {
        public AddEditCompanyCancelingReasonView()
        {
            // Loads the window's markup; removing this call leaves an empty window with unset
            // fields.
            InitializeComponent();
        }
    }
}

/*
 * Code-behind for a WPF window; its constructor only loads the XAML-declared layout, with no
 * further logic.
 */
using System.Windows;
using System.Windows.Controls;

namespace SELRELIA.ClinicAdministration.Views
{
    /// <summary>
    /// Interaction logic for PrivilegeView.xaml
    /// </summary>
    public partial class PrivilegeView : Window
    {
        public PrivilegeView()
        {
            InitializeComponent();
        }
    }
}

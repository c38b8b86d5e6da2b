/*
 * Code-behind for a WPF window whose layout is declared in XAML; the constructor loads it, and the
 * text-change handler takes no action.
 */
using System.Windows;
using System.Windows.Controls;

namespace SELRELIA.ClinicAdministration.Views
{
    /// <summary>
    /// Interaction logic for AdminClinicView.xaml
    /// </summary>
    public partial class AdminClinicView : Window
    {
        public AdminClinicView()
        {
            InitializeComponent();
        }

        private void Company_TextChanged(object sender, TextChangedEventArgs e)
        {
        }
    }
}

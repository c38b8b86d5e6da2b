/*
 * Code-behind of a WPF window whose content all comes from its XAML.
 */
using System.Windows;

namespace SELRELIA.CommonViews.Views
{
    /// <summary>
    /// Interaction logic for AddEditClinicAcceptorCompanyView.xaml
    /// </summary>
    public partial class AddEditClinicAcceptorCompanyView : Window
    {
        public AddEditClinicAcceptorCompanyView()
        {
            // Loads that markup into this window.
            InitializeComponent();
        }
    }
}

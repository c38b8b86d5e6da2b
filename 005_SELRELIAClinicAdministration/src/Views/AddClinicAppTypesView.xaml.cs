using System.Windows;

namespace SELRELIA.ClinicAdministration.Views
{
    /// <summary>
    /// Interaction logic for AddClinicAppTypesView.xaml
    /// </summary>
    public partial class AddClinicAppTypesView : Window
    {
        public AddClinicAppTypesView()
        {
            InitializeComponent();
        }
    }
}

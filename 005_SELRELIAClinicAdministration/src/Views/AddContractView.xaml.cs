using System.Windows;

namespace SELRELIA.ClinicAdministration.Views
{
    /// <summary>
    /// Interaction logic for AddContractView.xaml
    /// </summary>
    public partial class AddContractView : Window
    {
        public AddContractView()
        {
            InitializeComponent();
        }
    }
}

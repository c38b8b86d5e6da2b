using System.Windows;

namespace SELRELIA.ClinicAdministration.Views
{
    /// <summary>
    /// Interaction logic for AdminEmployeeView.xaml
    /// </summary>
    public partial class AdminEmployeeView : Window
    {
        public AdminEmployeeView()
        {
            // Builds the named controls that Caliburn.Micro binds by name to view model members.
            InitializeComponent();
        }
    }
}

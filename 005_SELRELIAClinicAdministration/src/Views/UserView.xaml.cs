using System.Windows;

namespace SELRELIA.ClinicAdministration.Views
{
    /// <summary>
    /// Interaction logic for UserView.xaml
    /// </summary>
    public partial class UserView : Window
    {
        public UserView()
        {
            // Both PasswordBoxes and the Calendar inside myPopup are created here.
            InitializeComponent();
        }
    }
}

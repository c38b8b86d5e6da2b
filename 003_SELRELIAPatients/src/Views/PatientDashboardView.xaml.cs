using System.Windows;
using System.Windows.Controls;

namespace SELRELIA.Patients.Views
{
    public partial class PatientDashboardView : Window
    {
        public PatientDashboardView()
        {
            InitializeComponent();
        }
    }
}

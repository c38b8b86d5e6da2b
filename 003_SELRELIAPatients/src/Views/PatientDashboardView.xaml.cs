/*
 * Code-behind of a WPF window; its constructor only loads the XAML.
 */
using System.Windows;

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

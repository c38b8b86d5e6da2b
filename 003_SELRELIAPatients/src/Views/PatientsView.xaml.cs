/*
 * Code-behind of a WPF user control; it only loads its XAML.
 */
using System.Windows.Controls;

namespace SELRELIA.Patients.Views
{
    public partial class PatientsView : UserControl
    {
        public PatientsView()
        {
            InitializeComponent();
        }
    }
}

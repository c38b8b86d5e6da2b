/*
 * Code-behind of a WPF window that only loads its XAML.
 */
using System.Windows;

namespace SELRELIA.Patients.Views
{
    public partial class ParametersView : Window
    {
        public ParametersView()
        {
            InitializeComponent();
        }
    }
}

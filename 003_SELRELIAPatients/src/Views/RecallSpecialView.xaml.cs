/*
 * Code-behind of a WPF window that only loads its XAML.
 */
using System.Windows;

namespace SELRELIA.Patients.Views
{
    public partial class RecallSpecialView : Window
    {
        public RecallSpecialView()
        {
            InitializeComponent();
        }
    }
}

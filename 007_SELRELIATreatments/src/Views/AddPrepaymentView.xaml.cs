/*
 * Code-behind for a WPF window; this part only loads its XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace SELRELIA.Treatments.Views
{
    public partial class AddPrepaymentView : Window
    {
        public AddPrepaymentView()
        {
            InitializeComponent();
        }
    }
}

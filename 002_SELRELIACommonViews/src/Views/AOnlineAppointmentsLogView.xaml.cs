/*
 * WPF window code-behind whose layout and bindings live in the paired XAML markup.
 */
using System.Windows;
using System.Windows.Controls;
namespace SELRELIA.CommonViews.Views
{
    /// <summary>
    /// Interaction logic for AOnlineAppointmentsLogView.xaml
    /// </summary>
    public partial class AOnlineAppointmentsLogView : Window
    {
        public AOnlineAppointmentsLogView()
        {
            // Loads the XAML and connects its named elements; nothing in this window works before
            // it runs.
            InitializeComponent();
        }
    }
}

using System.Windows.Controls;

namespace AgendaWpf.Views;

/// <summary>
/// Interaction logic for AppointmentView.xaml
/// </summary>
public partial class AppointmentView : UserControl
{
    public AppointmentView()
    {
        InitializeComponent();
    }
}

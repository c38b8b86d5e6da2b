using System.Windows;

namespace AgendaWpf.Views;

/// <summary>
/// Interaction logic for AppointmentDetailsView.xaml
/// </summary>
public partial class AppointmentDetailsView : Window
{
    public AppointmentDetailsView()
    {
        InitializeComponent();
    }
}

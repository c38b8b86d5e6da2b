using System.Windows;

namespace AgendaWpf.Views;

/// <summary>
/// Interaction logic for SendAppointmentReminderView.xaml
/// </summary>
public partial class SendAppointmentReminderView : Window
{
    public SendAppointmentReminderView()
    {
        InitializeComponent();
    }
}

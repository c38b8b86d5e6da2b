using System.Windows;

namespace AgendaWpf.Views;

/// <summary>
/// Interaction logic for AddAppointmentView.xaml
/// </summary>
public partial class AddAppointmentView : Window
{
    /// <summary>
    /// This window's layout and bindings are defined in its XAML file.
    /// </summary>
    public AddAppointmentView()
    {
        InitializeComponent();
    }
}

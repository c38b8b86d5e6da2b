using System.Windows.Controls;

namespace AgendaWpf.Views;

/// <summary>
/// Interaction logic for WorkingTimeCalendarView.xaml
/// </summary>
public partial class WorkingTimeCalendarView : UserControl
{
    public WorkingTimeCalendarView()
    {
        InitializeComponent();
    }
}

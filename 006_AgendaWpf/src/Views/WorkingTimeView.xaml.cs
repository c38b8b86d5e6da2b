using System.Windows.Controls;

namespace AgendaWpf.Views;

/// <summary>
/// Interaction logic for WorkingTimeView.xaml
/// </summary>
public partial class WorkingTimeView : UserControl
{
    public WorkingTimeView()
    {
        InitializeComponent();
    }
}

using System.Windows.Controls;

namespace AgendaWpf.Views;

/// <summary>
/// Interaction logic for NonWorkingTimeView.xaml
/// </summary>
public partial class NonWorkingTimeView : UserControl
{
    public NonWorkingTimeView()
    {
        InitializeComponent();
    }
}

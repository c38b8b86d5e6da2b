using System.Windows.Controls;

namespace AgendaWpf.Views;

/// <summary>
/// Interaction logic for AgendaView.xaml
/// </summary>
public partial class AgendaView : UserControl
{
    public AgendaView()
    {
        InitializeComponent();
    }
}

using System.Windows;

namespace AgendaWpf.Views;

/// <summary>
/// Interaction logic for WaitingListView.xaml
/// </summary>
public partial class WaitingListView : Window
{
    public WaitingListView()
    {
        InitializeComponent();
    }
}

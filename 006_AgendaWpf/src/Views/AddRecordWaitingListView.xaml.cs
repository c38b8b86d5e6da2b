using System.Windows;

namespace AgendaWpf.Views;

/// <summary>
/// Interaction logic for AddRecordWaitingListView.xaml
/// </summary>
public partial class AddRecordWaitingListView : Window
{
    /// <summary>
    /// This window's layout and bindings are defined in its XAML file.
    /// </summary>
    public AddRecordWaitingListView()
    {
        InitializeComponent();
    }
}

using System.Windows;

namespace AgendaWpf.Views;

/// <summary>
/// Interaction logic for AddRemarkView.xaml
/// </summary>
public partial class AddRemarkView : Window
{
    /// <summary>
    /// This window's layout and bindings are defined in its XAML file.
    /// </summary>
    public AddRemarkView()
    {
        InitializeComponent();
    }
}

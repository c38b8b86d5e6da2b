using System.Windows;

namespace AgendaWpf.Views;

/// <summary>
/// Interaction logic for AddNewNoteView.xaml
/// </summary>
public partial class AddNewNoteView : Window
{
    public AddNewNoteView()
    {
        InitializeComponent();
    }

    /// <summary>
    /// This click handler is wired to a button from the XAML and does nothing when clicked.
    /// </summary>
    private void Button_Click(object sender, RoutedEventArgs e)
    {

    }
}

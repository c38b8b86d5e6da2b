using System.Windows;

namespace AgendaWpf.Views;

/// <summary>
/// Interaction logic for DisplayNoteView.xaml
/// </summary>
public partial class DisplayNoteView : Window
{
    public DisplayNoteView()
    {
        InitializeComponent();
    }
}

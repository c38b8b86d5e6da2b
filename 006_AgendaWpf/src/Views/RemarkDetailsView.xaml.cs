using System.Windows;

namespace AgendaWpf.Views;

/// <summary>
/// Interaction logic for RemarkDetailsView.xaml
/// </summary>
public partial class RemarkDetailsView : Window
{
    public RemarkDetailsView()
    {
        InitializeComponent();
    }
}

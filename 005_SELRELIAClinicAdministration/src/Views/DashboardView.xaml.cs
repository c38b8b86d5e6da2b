using System.Windows.Controls;

namespace SELRELIA.ClinicAdministration.Views;

/// <summary>
/// Interaktionslogik für DashboardView.xaml
/// </summary>
public partial class DashboardView : UserControl
{
    public DashboardView()
    {
        // Creates the empty Grid; this UserControl is hosted inside another view.
        InitializeComponent();
    }
}

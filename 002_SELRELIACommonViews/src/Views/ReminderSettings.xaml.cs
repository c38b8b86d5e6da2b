using System.Windows;

namespace SELRELIA.CommonViews.Views;

/// <summary>
/// Interaction logic for ReminderSettings.xaml
/// </summary>

public partial class ReminderSettingsView : Window
{
    /// <summary>
    /// InitializeComponent loads the XAML; the named text boxes exist only after it runs.
    /// </summary>
    public ReminderSettingsView()
    {
        InitializeComponent();
    }
}

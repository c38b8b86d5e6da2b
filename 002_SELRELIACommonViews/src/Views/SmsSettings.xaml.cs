using System.Windows;
using System.Windows.Controls;
using SELRELIA.Library;
namespace SELRELIA.CommonViews.Views;

/// <summary>
/// Interaction logic for SMSSettings.xaml
/// </summary>
public partial class SmsSettingsView : Window
{
    /// <summary>
    /// sms1, sms2 and sms3 exist only after InitializeComponent loads the XAML.
    /// </summary>
    public SmsSettingsView()
    {
        InitializeComponent();
    }
}

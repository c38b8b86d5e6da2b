using System.Windows;
using System.Windows.Controls;

namespace SELRELIA.CommonViews.Views;

/// <summary>
/// Interaction logic for SendMessage.xaml
/// </summary>
public partial class SendMessageView : Window
{
    /// <summary>
    /// Phone, Email, Messages and Text exist only after InitializeComponent runs.
    /// </summary>
    public SendMessageView()
    {
        InitializeComponent();
    }
}

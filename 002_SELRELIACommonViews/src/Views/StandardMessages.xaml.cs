using System.Windows;
using System.Windows.Controls;

namespace SELRELIA.CommonViews.Views;

/// <summary>
/// Interaction logic for StandardMessages.xaml
/// </summary>
public partial class StandardMessagesView : Window
{
    /// <summary>
    /// The Messages combo box exists only after InitializeComponent loads the XAML.
    /// </summary>
    public StandardMessagesView()
    {
        InitializeComponent();
    }
}

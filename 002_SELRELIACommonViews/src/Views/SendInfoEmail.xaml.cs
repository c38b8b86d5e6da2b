using System.Windows;

namespace SELRELIA.CommonViews.Views;

/// <summary>
/// Interaction logic for SendInfoEmail.xaml
/// </summary>
public partial class SendInfoEmailView : Window
{
    /// <summary>
    /// The Text box accepts returns, so the text may hold line breaks.
    /// </summary>
    public SendInfoEmailView()
    {
        InitializeComponent();
    }
}

using System.Windows;

namespace SELRELIA.CommonViews.Views;

/// <summary>
/// Interaction logic for ShortInfo.xaml
/// </summary>
public partial class ShortInfoView : Window
{
    /// <summary>
    /// The XAML holds only an empty Grid, so this window has no controls.
    /// </summary>
    public ShortInfoView()
    {
        InitializeComponent();
    }
}

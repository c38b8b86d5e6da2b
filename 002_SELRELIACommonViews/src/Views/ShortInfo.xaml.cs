using System.Windows;

namespace SELRELIA.CommonViews.Views;

/// <summary>
/// Interaction logic for ShortInfo.xaml
/// </summary>
public partial class ShortInfoView : Window
{
    public ShortInfoView()
    {
        InitializeComponent();
    }
}

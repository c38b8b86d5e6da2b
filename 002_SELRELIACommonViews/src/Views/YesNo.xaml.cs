using System.Windows;

namespace SELRELIA.CommonViews.Views;

public partial class YesNoView : Window
{
    /// <summary>
    /// The XAML holds only an empty Grid, so this window has no controls.
    /// </summary>
    public YesNoView()
    {
        InitializeComponent();
    }
}

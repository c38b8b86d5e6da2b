/*
 * Code-behind for a WPF window whose constructor only loads its XAML layout.
 */
using System.Windows;

namespace SELRELIA.CommonViews.Views;

public partial class YesNoView : Window
{
    public YesNoView()
    {
        InitializeComponent();
    }
}

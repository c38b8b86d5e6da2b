/*
 * Code-behind for a WPF window whose constructor only loads its XAML layout.
 */
using System.Windows;
using System.Windows.Controls;

namespace SELRELIA.CommonViews.Views;

public partial class SelectTeethView : Window
{
    public SelectTeethView()
    {
        InitializeComponent();
    }
}

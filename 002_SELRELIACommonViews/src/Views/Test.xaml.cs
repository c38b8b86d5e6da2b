/*
 * Code-behind for a WPF window whose constructor only loads the layout defined in its XAML.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;

namespace SELRELIA.CommonViews.Views;

/// <summary>
/// Interaction logic for Test.xaml
/// </summary>
public partial class TestView : Window
{
    public TestView()
    {
        // Builds the controls from the paired markup; named elements are null until it runs.
        InitializeComponent();
    }
}

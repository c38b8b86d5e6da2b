/*
 * Code-behind for a WPF window, declared in a block-scoped namespace, whose constructor only loads
 * its XAML layout.
 */
using System.Windows;
using System.Windows.Controls;

namespace SELRELIA.CommonViews.Views
{
    /// <summary>
    /// Логика взаимодействия для TemporaryForTesting.xaml
    /// </summary>
    public partial class TemporaryForTestingView : Window
    {
        public TemporaryForTestingView()
        {
            // Builds the controls from the paired markup before the window is shown.
            InitializeComponent();
        }
    }
}

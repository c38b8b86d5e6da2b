/*
 * Code-behind for a WPF window; everything shown is declared in the paired XAML markup.
 */
using System.Windows;
using System.Windows.Controls;
using SELRELIA.CommonViews.ViewModels;

namespace SELRELIA.CommonViews.Views
{
    /// <summary>
    /// Interaction logic for PrinterSettingsView.xaml
    /// </summary>
    public partial class PrinterSettingsView : Window
    {
        public PrinterSettingsView()
        {
            // Creates the window's element tree from XAML.
            InitializeComponent();
        }
    }
}

/*
 * WPF window whose layout is defined in XAML and created when the window is constructed.
 */
using System.Windows.Controls;
using System.Windows;
using SELRELIA.CommonViews.ViewModels;

namespace SELRELIA.CommonViews.Views
{
    /// <summary>
    /// Interaction logic for PrintWeeklyPlanView.xaml
    /// </summary>
    public partial class PrintWeeklyPlanView : Window
    {
        public PrintWeeklyPlanView()
        {
            // Loads the markup that supplies the window's content.
            InitializeComponent();
        }
    }
}

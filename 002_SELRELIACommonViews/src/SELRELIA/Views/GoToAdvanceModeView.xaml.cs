/*
 * Code-behind for the advance-mode login window; it only loads the XAML layout.
 */
using SELRELIA.CommonViews.ViewModels;
using System.Windows;

namespace SELRELIA.Views
{
    public partial class GoToAdvanceModeView : Window
    {
        public GoToAdvanceModeView()
        {
            InitializeComponent();
        }
    }
}

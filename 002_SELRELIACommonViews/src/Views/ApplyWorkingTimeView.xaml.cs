/*
 * Window code-behind whose constructor only builds the window from its XAML markup and adds no
 * logic of its own.
 */
using System.Windows;
using System.Windows.Controls;

namespace SELRELIA.CommonViews.Views {
    /// <summary>
    /// Interaction logic for ApplyWorkingTimeView.xaml
    /// </summary>
    public partial class ApplyWorkingTimeView : Window {

        public ApplyWorkingTimeView() {
            // InitializeComponent creates the elements declared in XAML, so named elements exist
            // only after this call.
            InitializeComponent();
        }
    }
}

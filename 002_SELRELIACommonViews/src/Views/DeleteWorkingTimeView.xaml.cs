/*
 * Window code-behind that builds itself from XAML in the constructor and declares a button click
 * handler.
 */
using System.Windows;

namespace SELRELIA.CommonViews.Views {

    /// <summary>
    /// Interaction logic for DeleteWorkingTimeView.xaml
    /// </summary>
    public partial class DeleteWorkingTimeView : Window {

        /// <summary>
        /// The body is empty, so a click routed here has no code-behind effect.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e) {
        }

        public DeleteWorkingTimeView() {

            InitializeComponent();

        }
    }
}

/*
 * Window code-behind that builds itself from XAML in the constructor and declares a button click
 * handler.
 */
using System.Windows;

namespace SELRELIA.CommonViews.Views
{

    /// <summary>
    /// Interaction logic for ConfigureCustomMainGroupsView.xaml
    /// </summary>
    public partial class ConfigureCustomMainGroupsView : Window {

        /// <summary>
        /// The body is empty, so a click routed here changes nothing.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e) {

        }

        public ConfigureCustomMainGroupsView() {

            InitializeComponent();
        }
    }
}

using System.Windows;
using System.Windows.Controls;

namespace SELRELIA.CommonViews.Views {

    /// <summary>
    /// Interaction logic for EmailSettingsView.xaml
    /// </summary>
    public partial class EmailSettingsView : Window {

        public EmailSettingsView() {

            // The e-mail boxes skip email4, so each box's name must match its own setting exactly.
            InitializeComponent();
        }
    }
}

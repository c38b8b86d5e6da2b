using System.Windows;

namespace SELRELIA.CommonViews.Views {

    /// <summary>
    /// Interaction logic for DigitalSettingsView.xaml
    /// </summary>
    public partial class DigitalSettingsView : Window {

        public DigitalSettingsView() {

            // The VDDS check box is matched by name, so a rename detaches its setting.
            InitializeComponent();
        }
    }
}

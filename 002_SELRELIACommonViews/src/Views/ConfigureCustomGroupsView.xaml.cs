using System.Windows;

namespace SELRELIA.CommonViews.Views {

    /// <summary>
    /// Interaction logic for ConfigureCustomGroupsView.xaml
    /// </summary>
    public partial class ConfigureCustomGroupsView : Window {

        public ConfigureCustomGroupsView() {

            // lvSelectStatus, SetCustomMainGroup and SelectGroup are matched by name, so renames
            // detach them.
            InitializeComponent();
        }
    }
}

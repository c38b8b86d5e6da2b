using System.Windows;

namespace SELRELIA.CommonViews.Views {

    /// <summary>
    /// Interaction logic for ClinicMHCategoryView.xaml
    /// </summary>
    public partial class ClinicMHCategoryView : Window {

        public ClinicMHCategoryView() {

            InitializeComponent();
        }
    }
}

using System.Windows;

namespace SELRELIA.CommonViews.Views {

    /// <summary>
    /// Interaction logic for ClinicRemarkTypeView.xaml
    /// </summary>
    public partial class ClinicRemarkTypeView : Window {

        public ClinicRemarkTypeView() {

            InitializeComponent();
        }
    }
}

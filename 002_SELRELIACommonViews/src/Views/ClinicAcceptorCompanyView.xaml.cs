using System.Windows;

namespace SELRELIA.CommonViews.Views {

    /// <summary>
    /// Interaction logic for ClinicAcceptorCompanyView.xaml
    /// </summary>
    public partial class ClinicAcceptorCompanyView : Window {

        public ClinicAcceptorCompanyView() {

            // LabDataGrid is bound by its x:Name, so a rename detaches it from its data.
            InitializeComponent();
        }
    }
}

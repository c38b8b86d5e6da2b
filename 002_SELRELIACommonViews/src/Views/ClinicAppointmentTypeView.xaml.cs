using System.Windows;

namespace SELRELIA.CommonViews.Views {

    /// <summary>
    /// Interaction logic for ClinicAppointmentTypeView.xaml
    /// </summary>
    public partial class ClinicAppointmentTypeView : Window {

        public ClinicAppointmentTypeView() {

            InitializeComponent();
        }
    }
}

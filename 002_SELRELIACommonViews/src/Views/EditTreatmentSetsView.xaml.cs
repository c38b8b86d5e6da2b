using System.Windows;

namespace SELRELIA.CommonViews.Views {

    /// <summary>
    /// Interaction logic for EditTreatmentSetsView.xaml
    /// </summary>
    public partial class EditTreatmentSetsView : Window{

        public EditTreatmentSetsView() {

            InitializeComponent();

        }
    }
}

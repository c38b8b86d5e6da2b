using System.Windows;

namespace SELRELIA.CommonViews.Views {

    /// <summary>
    /// Interaction logic for ClinicNoteTypeView.xaml
    /// </summary>
    public partial class ClinicNoteTypeView : Window {

        public ClinicNoteTypeView() {

            InitializeComponent();
        }
    }
}

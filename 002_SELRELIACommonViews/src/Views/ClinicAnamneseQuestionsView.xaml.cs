/*
 * Window code-behind that builds itself from XAML in the constructor and declares a selection
 * handler for its anamnese grid.
 */
using System.Windows;
using System.Windows.Controls;

namespace SELRELIA.CommonViews.Views {
    /// <summary>
    /// Interaction logic for ClinicAnamneseQuestionsView.xaml
    /// </summary>
    public partial class ClinicAnamneseQuestionsView : Window {

        public ClinicAnamneseQuestionsView() {

            InitializeComponent();
        }

        /// <summary>
        /// The body is empty, so a selection change has no code-behind effect.
        /// </summary>
        private void AnamneseDataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }
    }
}

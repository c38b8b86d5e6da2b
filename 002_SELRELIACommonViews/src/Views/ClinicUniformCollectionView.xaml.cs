/*
 * Window code-behind that builds itself from XAML in the constructor and declares a selection
 * handler for its treatment title grid.
 */
using System.Windows;
using System.Windows.Controls;

namespace SELRELIA.CommonViews.Views {

    /// <summary>
    /// Interaction logic for ClinicUniformCollectionView.xaml
    /// </summary>
    public partial class ClinicUniformCollectionView : Window {

        public ClinicUniformCollectionView() {

            InitializeComponent();
        }

        /// <summary>
        /// The body is empty, so changing the selected row runs no code here.
        /// </summary>
        private void TreatmentTitleDataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }
    }
}

using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using MaterialDesignThemes.Wpf;

namespace SELRELIA.Treatments.Views
{
    /// <summary>
    /// Interaktionslogik für AddTreatmentView.xaml
    /// </summary>
    public partial class AddTreatmentView : UserControl
    {
        public AddTreatmentView()
        {
            // WPF bindings format numbers and dates as en-US unless Language is set, so this makes
            // amounts and dates follow the user's current culture.
            base.Language =
    System.Windows.Markup.XmlLanguage.GetLanguage(CultureInfo.CurrentCulture.Name);
            // Language is set first so the elements built here inherit it as they are created.
            InitializeComponent();
        }

        /// <summary>
        /// The lines selected in the treatment or cost-estimate grid are the view model's
        /// SelectedPositions or SelectedCEPositions, which editing, deleting and putting the
        /// selected lines on the invoice act on.
        /// </summary>
        private void TreatmentLinesSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var lines = ((DataGrid)sender).SelectedItems.OfType<PelleZo.ApiResponse.TreatmentLine>().ToList();
            if (DataContext is ViewModels.AddTreatmentViewModel viewModel)
            {
                if (sender == TreatmentLinesCE)
                    viewModel.SelectedCEPositions = lines;
                else
                    viewModel.SelectedPositions = lines;
            }
        }
    }
}

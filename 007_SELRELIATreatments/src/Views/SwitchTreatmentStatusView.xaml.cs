/*
 * Code-behind for a WPF window whose part here only loads its markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace SELRELIA.Treatments.Views
{
    /// <summary>
    /// Interaktionslogik für SwitchTreatmentStatusView.xaml
    /// </summary>
    public partial class SwitchTreatmentStatusView : Window
    {
        public SwitchTreatmentStatusView()
        {
            // Loads the XAML tree and assigns named fields.
            InitializeComponent();
        }
    }
}

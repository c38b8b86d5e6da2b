/*
 * Code-behind for a separate WPF window that only loads its markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace SELRELIA.Treatments.Views
{
    /// <summary>
    /// Interaktionslogik für ChangeTreatmentStatusView.xaml
    /// </summary>
    public partial class ChangeTreatmentStatusView : Window
    {
        public ChangeTreatmentStatusView()
        {
            // Named XAML elements stay null until this call returns.
            InitializeComponent();
        }
    }
}

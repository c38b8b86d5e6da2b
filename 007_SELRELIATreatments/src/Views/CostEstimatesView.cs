/*
 * Code-behind for an embeddable WPF user control; this part only loads its XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace SELRELIA.Treatments.Views
{
    /// <summary>
    /// Interaktionslogik für CostEstimatesView.xaml
    /// </summary>
    public partial class CostEstimatesView : UserControl
    {
        public CostEstimatesView()
        {
            InitializeComponent();
        }
    }
}

/*
 * Code-behind for the treatments view, which only loads its XAML layout.
 */
using System.Windows.Controls;

namespace SELRELIA.Treatments.Views
{
    public partial class TreatmentsView : UserControl
    {
        public TreatmentsView()
        {
            InitializeComponent();
        }
    }
}

/*
 * Code-behind for a WPF user control meant to sit inside a larger view; this part only loads its
 * XAML.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;

namespace SELRELIA.Treatments.Views
{
    /// <summary>
    /// Interaktionslogik für TreatmentsToolBoxView.xaml
    /// </summary>
    public partial class TreatmentsToolBoxView : UserControl
    {
        public TreatmentsToolBoxView()
        {
            InitializeComponent();
        }
    }
}

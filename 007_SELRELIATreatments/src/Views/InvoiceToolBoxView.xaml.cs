/*
 * Code-behind for an embeddable WPF user control that only loads its markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace SELRELIA.Treatments.Views
{
    /// <summary>
    /// Interaction logic for InvoiceToolBoxView.xaml
    /// </summary>
    public partial class InvoiceToolBoxView : UserControl
    {

        public InvoiceToolBoxView()
        {
            // Builds the element tree declared in XAML and wires named fields.
            InitializeComponent();
        }
    }
}

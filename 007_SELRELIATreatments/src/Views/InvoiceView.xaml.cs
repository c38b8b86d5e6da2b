/*
 * Code-behind for a WPF window; this part only loads its markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace SELRELIA.Treatments.Views
{
    /// <summary>
    /// Interaktionslogik für InvoiceView.xaml
    /// </summary>
    public partial class InvoiceView : Window
    {
        public InvoiceView()
        {
            InitializeComponent();
        }
    }
}

/*
 * Code-behind for a WPF window that only loads its markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace SELRELIA.Treatments.Views
{
    /// <summary>
    /// Interaktionslogik für NewInvoiceOptionsView.xaml
    /// </summary>
    public partial class NewInvoiceOptionsView : Window
    {
        public NewInvoiceOptionsView()
        {
            // Named XAML elements are assigned while this call runs.
            InitializeComponent();
        }
    }
}

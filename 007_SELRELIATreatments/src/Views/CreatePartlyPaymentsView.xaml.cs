/*
 * Code-behind for a WPF window that builds its content from markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace SELRELIA.Treatments.Views
{
    /// <summary>
    /// Interaktionslogik für CreatePartlyPaymentsView.xaml
    /// </summary>
    public partial class CreatePartlyPaymentsView : Window
    {
        public CreatePartlyPaymentsView()
        {
            // Any named element touched before this call would still be null.
            InitializeComponent();
        }
    }
}

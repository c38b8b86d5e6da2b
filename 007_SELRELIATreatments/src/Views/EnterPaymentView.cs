/*
 * Code-behind for a WPF window whose part here only loads its XAML markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace SELRELIA.Treatments.Views
{
    /// <summary>
    /// Interaktionslogik für EnterPaymentView.xaml
    /// </summary>
    public partial class EnterPaymentView : Window
    {
        public EnterPaymentView()
        {
            InitializeComponent();
        }
    }
}

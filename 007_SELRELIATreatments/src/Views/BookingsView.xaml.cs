/*
 * Code-behind for a top-level WPF window whose part here does nothing but load its XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace SELRELIA.Treatments.Views
{
    /// <summary>
    /// Interaktionslogik für BookingsView.xaml
    /// </summary>
    public partial class BookingsView : Window
    {
        public BookingsView()
        {
            InitializeComponent();
        }
    }
}

/*
 * WPF window defined by its XAML markup; the constructor's only job is to load it.
 */
using System.Windows;
using System.Windows.Controls;

namespace SELRELIA.CommonViews.Views
{
    /// <summary>
    /// Interaction logic for OAAvailabilityView.xaml
    /// </summary>
    public partial class OAAvailabilityView : Window
    {
        public OAAvailabilityView()
        {
            // Without this, none of the declared controls exist.
            InitializeComponent();
        }
    }
}

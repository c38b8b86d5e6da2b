/*
 * Partial WPF window class; its controls and bindings all come from the matching markup.
 */
using System.Windows;
using System.Windows.Controls;
namespace SELRELIA.CommonViews.Views
{
    /// <summary>
    /// Interaction logic for AddEditClinicRemarkTypeView.xaml
    /// </summary>
    public partial class AddEditClinicRemarkTypeView : Window
    {
        public AddEditClinicRemarkTypeView()
        {
            // Creates the controls from XAML, so code touching them must run after this call.
            InitializeComponent();
        }
    }
}

/*
 * Partial WPF window class; its visible content is declared entirely in the matching XAML file.
 */
using System.Windows;
using System.Windows.Controls;
namespace SELRELIA.CommonViews.Views
{
    /// <summary>
    /// Interaction logic for AddEditClinicAppTypeView.xaml
    /// </summary>
    public partial class AddEditClinicAppTypeView : Window
    {
        public AddEditClinicAppTypeView()
        {
            // Builds the element tree from markup, so any later setup must follow this call.
            InitializeComponent();
        }
    }
}

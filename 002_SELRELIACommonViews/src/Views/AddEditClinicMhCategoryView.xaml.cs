/*
 * WPF window code-behind that only builds its user interface from the accompanying XAML.
 */
using System.Windows;
using System.Windows.Controls;
namespace SELRELIA.CommonViews.Views
{
    /// <summary>
    /// Interaction logic for AddEditClinicMhCategoryView.xaml
    /// </summary>
    public partial class AddEditClinicMhCategoryView : Window
    {
        public AddEditClinicMhCategoryView()
        {
            // Parses the markup and assigns named-element fields; those fields stay null until
            // this returns.
            InitializeComponent();
        }
    }
}

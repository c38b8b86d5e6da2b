/*
 * WPF window code-behind; all visible structure comes from the paired XAML file.
 */
using System.Windows;
using System.Windows.Controls;
namespace SELRELIA.CommonViews.Views
{
    /// <summary>
    /// Interaction logic for AddEditLaboratoryView.xaml
    /// </summary>
    public partial class AddEditLaboratoryView : Window
    {
        public AddEditLaboratoryView()
        {
            // Reads the markup and sets named-element fields, which stay null before this call.
            InitializeComponent();
        }
    }
}

/*
 * Window class whose constructor only turns the paired XAML into live controls.
 */
using System.Windows;
using System.Windows.Controls;
namespace SELRELIA.CommonViews.Views
{
    /// <summary>
    /// Interaction logic for AddNewPatientView.xaml
    /// </summary>
    public partial class AddNewPatientView : Window
    {
        public AddNewPatientView()
        {
            // Builds the markup-defined elements; without it the window shows no content.
            InitializeComponent();
        }
    }
}

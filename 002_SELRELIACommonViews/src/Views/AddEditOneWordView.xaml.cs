/*
 * Window class whose constructor simply loads its user interface from the matching XAML.
 */
using System.Windows;
using System.Windows.Controls;
namespace SELRELIA.CommonViews.Views
{
    /// <summary>
    /// Interaction logic for AddEditOneWordView.xaml
    /// </summary>
    public partial class AddEditOneWordView : Window
    {
        public AddEditOneWordView()
        {
            // Builds the controls from markup, so any added logic belongs after this line.
            InitializeComponent();
        }
    }
}
